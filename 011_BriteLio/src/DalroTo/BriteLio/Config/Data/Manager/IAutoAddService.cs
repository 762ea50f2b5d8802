/*
 * Service whose lifecycle is exposed only as Start and Stop.
 */
namespace DalroTo.BriteLio.Config.Data.Manager
{
    public interface IAutoAddService
    {
        void Start();

        void Stop();
    }
}
