/*
 * Storage for the access and refresh tokens, the times they were acquired and expire, and the user
 * profile; only the tokens and the acquisition time can be read back.
 */
using System;

namespace dalralia.login.common
{
    public interface ITokenCacheHelper
    {
        string GetAccessToken();
        string GetRefreshToken();
        DateTime GetAcquisitionTime();
        void PersistAccessToken(string accessToken);
        void PersistRefreshToken(string refreshToken);
        void PersistExpirationTime(DateTime expiresOn);
        void PersistAcquisitionTime(DateTime acquiredOn);
        void PersistMe(Me me);
    }
}
