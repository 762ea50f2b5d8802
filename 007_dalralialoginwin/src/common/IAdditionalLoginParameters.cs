/*
 * Extra input for a login, here just a user principal name.
 */
namespace dalralia.login.common
{
    public interface IAdditionalLoginParameters
    {
        string UserPrincipalName { get; }
    }
}
