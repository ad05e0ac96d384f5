/// <summary>
/// Named bus sharing AbstractMessenger&lt;CustomizationMessages&gt;'s static handler table; adds
/// nothing.
/// </summary>
public class CustomizationMessenger : AbstractMessenger<CustomizationMessages>
{
}
