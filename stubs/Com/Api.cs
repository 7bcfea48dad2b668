// Stands in for the Google Play services binding's Status, PendingResult<R> and GoogleApiClient (named by src/Com, used by nothing).
namespace Com.Google.Android.Gms.Common.Api
{
    public class Status
    {
    }

    /// <summary>No `where R : Result`: Result is declared in src/Com, which this library can't see.</summary>
    public class PendingResult<R>
    {
    }

    public class GoogleApiClient
    {
    }
}
