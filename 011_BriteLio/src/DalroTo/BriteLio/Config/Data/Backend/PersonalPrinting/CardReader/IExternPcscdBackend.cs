/*
 * Start, stop and restart control for the external pcscd backend.
 */
namespace DalroTo.BriteLio.Config.Data.Backend.PersonalPrinting.CardReader
{
    public interface IExternPcscdBackend
    {
        void Start();

        void Stop();

        void Restart();
    }
}
