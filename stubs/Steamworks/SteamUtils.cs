// Stands in for Steamworks.NET's SteamUtils.GetAppID, AppId_t and CGameID.
namespace Steamworks
{
    public static class SteamUtils
    {
        /// <summary>The app id this stand-in runs as.</summary>
        const uint appId = 1;

        public static AppId_t GetAppID()
        {
            return new AppId_t(appId);
        }
    }

    public struct AppId_t
    {
        internal readonly uint id;

        internal AppId_t(uint id)
        {
            this.id = id;
        }
    }

    public struct CGameID
    {
        readonly ulong id;

        public CGameID(AppId_t appId)
        {
            id = appId.id;
        }

        public static explicit operator ulong(CGameID gameId)
        {
            return gameId.id;
        }
    }
}
