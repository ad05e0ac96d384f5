/// <summary>
/// Named bus sharing AbstractMessenger&lt;AudioMessages&gt;'s static handler table; adds nothing.
/// </summary>
public class AudioMessenger : AbstractMessenger<AudioMessages>
{
}
