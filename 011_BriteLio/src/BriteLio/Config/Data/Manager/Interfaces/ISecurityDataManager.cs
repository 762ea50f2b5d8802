/*
 * Security data manager whose two password changes run inside a caller's data action. One takes
 * change data, the other a plain password.
 */
using BriteLio.Transport.Models.Authentication;

namespace BriteLio.Config.Data.Manager.Interfaces
{
    public interface ISecurityDataManager : IDataManager<SecurityConfig>
    {
        void ChangePassword(IDataManagerAction<SecurityConfig> action, ChangePasswordData data);

        void ChangePassword(IDataManagerAction<SecurityConfig> action,string password);
    }
}
