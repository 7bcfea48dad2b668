// Stands in for the Google Play services binding's Stats_LoadPlayerStatsResultObject (named by src/Com, used by nothing).
namespace Com.Google.Android.Gms.Games.Stats
{
    public class Stats_LoadPlayerStatsResultObject
    {
    }
}
