using System.Linq;
using System.Reflection;
using BriteLio.Config.Data.Commands.Discover;
using BriteLio.Config.Data.Manager.AutoAddPrinter;
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Transport.Models;
using BriteLio.Transport.Models.DiscoverPrinter;
using Microsoft.AspNetCore.Mvc;

namespace BriteLio.Config.Controllers
{
    /// <summary>
    /// The printers the hub finds (browse and USB), less those already set up; the hidden ones are
    /// the stored blacklist. The settings switch finding and the auto-add loop.
    /// </summary>
    public class FindPrinterController : ApiControllerBase
    {
        private readonly IFindPrinterManager _findPrinter;
        private readonly IAutoAddService _autoAdd;

        public FindPrinterController(IFindPrinterManager findPrinter, IAutoAddService autoAdd)
        {
            _findPrinter = findPrinter;
            _autoAdd = autoAdd;
        }

        [HttpGet]
        public DiscoverConfig GetSettings() => _findPrinter.GetSettingsOnly();

        /// <summary>
        /// Saves the two switches (the auto-add id counter stays) and starts the auto-add loop anew,
        /// which ends itself when auto-add is off.
        /// </summary>
        [HttpPost]
        public DiscoverConfig Post([FromBody] DiscoverConfig config)
        {
            Validated(config);
            _findPrinter.Action(a =>
            {
                a.Data.IsActive = config.IsActive;
                a.Data.AutoAddServiceSettings.IsActive = config.AutoAddServiceSettings.IsActive;
            });
            _autoAdd.Start();
            return _findPrinter.GetSettingsOnly();
        }

        /// <summary>
        /// Hidden printers only with ShowHidden; Search as DiscoveredPrinter.Contains; sorted by the
        /// property SortBy names (unsorted for an unknown name); then the page Index, Count.
        /// </summary>
        [HttpGet]
        public DiscoverConfig Get([FromQuery] DiscoverFilter filter)
        {
            var config = _findPrinter.GetData();
            var shown = config.Printers.Where(p => filter.ShowHidden || !p.Hide)
                .Where(p => string.IsNullOrEmpty(filter.Search) || p.Contains(filter.Search));
            var key = typeof(DiscoveredPrinter).GetProperty(filter.SortBy ?? "", BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance);
            if (key != null)
                shown = filter.Ascend ? shown.OrderBy(key.GetValue) : shown.OrderByDescending(key.GetValue);
            config.Printers = shown.Skip(filter.Index).Take(filter.Count).ToList();
            config.Filter = filter;
            return config;
        }

        /// <summary>
        /// Takes Hide of each posted printer (by IP) over; hidden ones are kept as the blacklist.
        /// </summary>
        [HttpPost]
        public ResultDictionary Update([FromBody] DiscoveredPrinter[] printers)
        {
            new ModifyDiscoverdCommand(_findPrinter, printers).Execute(HttpContext.RequestAborted);
            return new ResultDictionary();
        }
    }
}
