// Stands in for UnityEngine.SocialPlatforms.ISocialPlatform, what Social.Active can be set to.
namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
    }
}
