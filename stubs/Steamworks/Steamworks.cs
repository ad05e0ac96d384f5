// Stand-in for Steamworks.NET (Valve's Steam client API; not rebuilt). The Steam client is never running here:
// every call reports failure and no callback is ever dispatched, so the game takes its own "no Steam" path.
namespace Steamworks
{
    public enum EResult
    {
        k_EResultOK = 1,
        k_EResultFail = 2,
        k_EResultInvalidParam = 8,
    }

    public struct AppId_t
    {
        public uint m_AppId;
        public AppId_t(uint value) { m_AppId = value; }
        public override string ToString() { return m_AppId.ToString(); }
    }

    public struct CSteamID
    {
        public ulong m_SteamID;
        public CSteamID(ulong id) { m_SteamID = id; }
        public override string ToString() { return m_SteamID.ToString(); }
    }

    public struct CGameID
    {
        public ulong m_GameID;
        public CGameID(AppId_t appId) { m_GameID = appId.m_AppId; }
        public static explicit operator ulong(CGameID id) { return id.m_GameID; }
    }

    public struct GameOverlayActivated_t
    {
        public byte m_bActive;
    }

    public struct UserAchievementStored_t
    {
        public string m_rgchAchievementName;
        public uint m_nCurProgress;
        public uint m_nMaxProgress;
    }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserStatsStored_t
    {
        public EResult m_eResult;
    }

    // Registers a handler for a Steam callback; with no client running nothing is ever dispatched.
    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        private readonly DispatchDelegate m_Func;

        private Callback(DispatchDelegate func) { m_Func = func; }

        public static Callback<T> Create(DispatchDelegate func) { return new Callback<T>(func); }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName() { return ""; }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID() { return new CSteamID(0); }
    }

    public static class SteamUtils
    {
        public static AppId_t GetAppID() { return new AppId_t(0); }
    }

    public static class SteamUserStats
    {
        public static bool GetStat(string pchName, out int pData) { pData = 0; return false; }
        public static bool SetStat(string pchName, int nData) { return false; }
        public static bool SetAchievement(string pchName) { return false; }
        public static bool StoreStats() { return false; }
        public static bool ResetAllStats(bool bAchievementsToo) { return false; }
    }
}
