/*
 * Manager whose data is a raw firmware image held as a byte array.
 */
namespace BriteLio.Config.Data.Manager.Interfaces
{
    public interface IFirmwareUpdateManager : IDataManager<byte[]>
    {
    }
}
