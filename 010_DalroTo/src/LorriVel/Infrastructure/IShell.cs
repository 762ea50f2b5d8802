/*
 * Entry contract with one Run method that starts the shell.
 */
namespace DalroTo.LorriVel.Infrastructure
{
    public interface IShell
    {
        void Run();
    }
}
