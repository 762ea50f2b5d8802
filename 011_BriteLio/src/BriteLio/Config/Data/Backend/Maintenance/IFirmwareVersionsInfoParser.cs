/*
 * Picks the one firmware entry that applies to the given firmware, hardware and persistence size
 * from JSON text listing all versions.
 */
using BriteLio.Transport.Models.Maintenance;

namespace BriteLio.Config.Data.Backend.Maintenance
{
    public interface IFirmwareVersionsInfoParser
    {
        FirmwareVersionEntry PickApplicableFirmwareVersionsInfo(string allVersionsJson, string firmwareVersion, string hwVersion, long persistenceSizeBytes);
    }
}
