/// <summary>
/// Named bus sharing AbstractMessenger&lt;SystemMessages&gt;'s static handler table; adds nothing.
/// </summary>
public class SystemMessenger : AbstractMessenger<SystemMessages>
{
}
