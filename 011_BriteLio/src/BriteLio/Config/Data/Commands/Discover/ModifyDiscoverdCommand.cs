/*
 * Copies the Hide flag from a submitted array of discovered printers onto the stored discover
 * configuration, matching by IP address; stored printers keep every other field.
 */
using System.Linq;
using BriteLio.Config.Data.Commands;
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Transport.Models.DiscoverPrinter;

namespace BriteLio.Config.Data.Commands.Discover;

public class ModifyDiscoverdCommand : ManagerCommandBase<DiscoverConfig, DiscoveredPrinter[]>
{
    public ModifyDiscoverdCommand(IDataManager<DiscoverConfig> manager, DiscoveredPrinter[] input) : base(
        manager,
        input, true,
        TimeSpan.FromMilliseconds(10000))
    {
    }

    protected override void Change(IDataManagerAction<DiscoverConfig> action)
    {
        if (Input == null)
        {
            return;
        }

        action.Data.Printers = action.Data.Printers.Select(p =>
        {
            // The first input entry with an equal IP supplies Hide. Null entries or null IPs never
            // match, and with no match the stored Hide stays.
            p.Hide = Input.Where(printer => printer?.IP?.Equals(p.IP) == true).FirstOrDefault()?.Hide ?? p.Hide;
            return p;
        }).ToList();
    }
}
