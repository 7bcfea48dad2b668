// Stands in for UnityEngine.SocialPlatforms.ILocalUser, the signed-in player of Social.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }

        void Authenticate(Action<bool> callback);
    }
}
