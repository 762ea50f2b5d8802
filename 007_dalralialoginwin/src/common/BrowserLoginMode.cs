/*
 * How sign-in chooses its browser: automatically, integrated only or external only.
 */
namespace dalralia.login.common
{
    public enum BrowserLoginMode
    {
        Auto,
        ForceIntegrated,
        ForceExternal
    }
}
