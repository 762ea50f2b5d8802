/*
 * Updates only the Hide flag of printers that are already discovered, taking it from the first
 * input printer with the same IP. Printers missing from the input keep their flag, and input
 * entries with no matching IP add nothing.
 */
using System;
using DalroTo.BriteLio.Config.Data.Manager;
using System.Linq;
using DalroTo.BriteLio.Transport.Models.DiscoverPrinter;

namespace DalroTo.BriteLio.Config.Data.Commands.Discover
{
    public class ModifyDiscoverdCommand : ManagerCommandBase<DiscoverConfig, DiscoveredPrinter[]>
    {
        public ModifyDiscoverdCommand(IDataManager<DiscoverConfig> manager, DiscoveredPrinter[] input) 
            : base(manager, input, true, TimeSpan.FromMilliseconds(10000)) { }

        protected override void Change(IDataManagerAction<DiscoverConfig> action)
        {
            // A null input leaves the printer list untouched.
            if (this.Input == null)
            {
                return;
            }

            action.Data.Printers = action.Data.Printers
                .Select(p =>
                    {
                        p.Hide = this.Input.FirstOrDefault(printer => printer?.IP?.Equals(p.IP) == true)?.Hide ?? p.Hide;
                        return p;
                    })
                .ToArray();
        }
    }
}
