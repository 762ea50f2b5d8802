/*
 * A migration with a single entry point, Run.
 */
namespace BriteLio.Config.Data.Manager.Interfaces
{
    public interface IUsbPortMigration
    {
        void Run();
    }
}
