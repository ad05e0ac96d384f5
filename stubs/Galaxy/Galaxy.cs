// Stand-in for the GOG Galaxy SDK (Galaxy.Api; platform service, not rebuilt). The Galaxy client is never
// running here; stats calls do nothing.
namespace Galaxy.Api
{
    public class IStats
    {
        public void SetAchievement(string name) { }
        public void StoreStatsAndAchievements() { }
        public void ResetStatsAndAchievements() { }
    }

    public static class GalaxyInstance
    {
        public class Error : System.Exception
        {
            public Error(string message) : base(message) { }
        }

        private static readonly IStats stats = new IStats();

        public static IStats Stats() { return stats; }
    }
}
