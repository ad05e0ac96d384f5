/// <summary>
/// Named bus sharing AbstractMessenger&lt;AchievementMessages&gt;'s static handler table; adds
/// nothing.
/// </summary>
public class AchievementsMessenger : AbstractMessenger<AchievementMessages>
{
}
