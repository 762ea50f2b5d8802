/*
 * Sign-in operations that report success as a bool, plus a call that fetches the signed-in user's
 * profile.
 */
using System.Threading.Tasks;

namespace dalralia.login.common
{
    public interface IIdentityHandler
    {
        Task<bool> Refresh();
        Task<bool> Login();
        Task<Me> WhoAmI();
        Task<bool> LoginViaIntegratedWindowsAuthentication();
        Task<bool> Logout();
    }
}
