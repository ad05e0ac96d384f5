/// <summary>
/// Named bus sharing AbstractMessenger&lt;DialogueMessages&gt;'s static handler table; adds
/// nothing.
/// </summary>
public class DialogueMessenger : AbstractMessenger<DialogueMessages>
{
}
