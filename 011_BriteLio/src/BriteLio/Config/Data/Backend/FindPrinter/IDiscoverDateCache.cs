/*
 * Backend for a map from string keys to dates. The map is updated from discovered printers and can
 * be cleaned.
 */
using BriteLio.Transport.Models.DiscoverPrinter;
using System;
using System.Collections.Generic;

namespace BriteLio.Config.Data.Backend.FindPrinter
{
    public interface IDiscoverDateCache : IExternalDataBackend<Dictionary<string, DateTime>>
    {
        void Clean();
        void Update(List<DiscoveredPrinter> printers);
    }
}
