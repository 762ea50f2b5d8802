/*
 * Data manager for SecurityConfig whose password changes take the caller's IDataManagerAction, as
 * handed to an Action block, and use either ChangePasswordData or a plain password string.
 */
namespace DalroTo.BriteLio.Config.Data.Manager.Interfaces
{
    #region using

    using DalroTo.BriteLio.Transport.Models.Authentication;

    #endregion

    public interface ISecurityDataManager : IDataManager<SecurityConfig>
    {
        void ChangePassword(IDataManagerAction<SecurityConfig> action, ChangePasswordData data);
        void ChangePassword(IDataManagerAction<SecurityConfig> action, string password);
    }
}
