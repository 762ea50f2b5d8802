/*
 * Translates personal-printing settings between the stored PPRequestModel and the FollowMeConfig
 * held by IPersonalPrintingManager, filling the DataManagerBase hooks for loading, merging and
 * saving. Internal data is loaded from and saved to the internal backend unchanged, while external
 * data passes through ToPpRequestModel on read and ToFollowMeConfig on write. ToFollowMeConfig
 * picks a builder from the Selected type: one expands each reader across every configured server,
 * the other builds one pull-printing service per reader. Merging prefers the stored model, filling
 * a default server when needed and taking only IsActive from outside. Static helpers swap the
 * pull-printing password between plain and encrypted form for backup and restore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BriteLio.Common;
using BriteLio.Common.Extensions;
using BriteLio.Config.Data.Backend.PersonalPrinting.Service;
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Transport.Models;
using BriteLio.Transport.Models.PersonalPrinting;
using BriteLio.Transport.Models.PersonalPrinting.RequestModel;

namespace BriteLio.Config.Data.Manager
{
    public class PersonalPrintingMappingManager : DataManagerBase<PPRequestModel>,
        IPersonalPrintingMappingManager
    {
        /// <summary>
        /// Source and sink of the external FollowMeConfig; read in GetExternalData and written
        /// through its Action callback in SetExternalData.
        /// </summary>
        private readonly IPersonalPrintingManager _ppDataManager;
        /// <summary>
        /// Internal store of the PPRequestModel exactly as the merge and save hooks pass it.
        /// </summary>
        private readonly IInternalPersonalPrintingBackend _internalBackend;
        private readonly IMaintenanceDataManager _maintenanceDataManager;

        public PersonalPrintingMappingManager(IPersonalPrintingManager ppDataManager,
            IInternalPersonalPrintingBackend internalBackend, IMaintenanceDataManager maintenanceDataManager)
        {
            _ppDataManager = ppDataManager;
            _internalBackend = internalBackend;
            _maintenanceDataManager = maintenanceDataManager;
        }

        protected override PPRequestModel GetInternalData()
        {
            return _internalBackend.LoadData();
        }

        protected override PPRequestModel GetExternalData()
        {
            var followMeConfig = _ppDataManager.GetData();
            return ToPpRequestModel(followMeConfig);
        }

        protected override PPRequestModel GetMergedData(PPRequestModel dataIntern, PPRequestModel dataExtern)
        {
            // Internal data equal to a freshly built model means nothing usable is stored, so the
            // external view is returned as it is and no defaults are applied.
            if (dataIntern.Equals(new PPRequestModel()))
                return dataExtern;

            // Set Selected
            var isEzeepTheme = Global.THEME == Theme.Ezeep;
            // Under the Ezeep theme the selection is forced to EzeepPull whatever was stored;
            // other themes keep the stored choice.
            dataIntern.Selected = isEzeepTheme ? PersonalPrintingType.EzeepPull : dataIntern.Selected;
            
            // Add Default-Server and Password
            var isServerListEmpty = dataIntern?.PersonalPrinting?.Servers?.Any(server => string.IsNullOrEmpty(server.ServerUri)) ?? true;
            
            // The whole PersonalPrinting block is replaced, so existing settings are dropped along
            // with the server list.
            if (isServerListEmpty)
                dataIntern.PersonalPrinting = new PersonalPrintingConfig()
                {
                    Servers = new[] {new PPService() {ServerUri = "https://personal-printing-server.example"}},
                    Settings = new PPsettings() {Password = "change_me!"}
                };
                

            // Copy Active boolean because NotActive Page don't serve an Extern Value
            dataIntern.IsActive = dataExtern.IsActive;

            return dataIntern;
        }

        protected override void SetExternalData(PPRequestModel newData, PPRequestModel oldData)
        {
            // The new model is converted inside the callback and assigned to the save action's
            // Data.
            _ppDataManager.Action(saveAction =>
            {
                var act = ToFollowMeConfig(newData);
                return saveAction.Data = act;
            }, false);
        }

        protected override void SetInternalData(PPRequestModel newData, PPRequestModel oldData)
        {
            _internalBackend.SaveData(newData);
        }

        public PPRequestModel ToPpRequestModel(FollowMeConfig config)
        {
            // Ensures both arrays have at least one entry, which the First calls below rely on.
            NullCheck(config);
            var serversList = new List<PPService>();
            var readersList = new List<PPReader>();

            // In both branches the settings come from the first seat and the first service config,
            // so later entries do not affect PPsettings.
            var firstServiceConfigs = config.ServiceConfigs.First();
            var firstSeatConfig = config.SeatConfigs.First();
            PPsettings pPsettings;

            if (config.SeatConfigs.Length == 1)
            {
                // One PPService per ServerUri after Unique keyed on that URI.
                serversList = config.ServiceConfigs.Unique(c => c.ServerUri)
                    .Select(c => new PPService(c.ServerUri)).ToList();

                // The single reader is built from the first service config and always marked
                // active, ignoring the seat's own IsActive.
                readersList = new List<PPReader>{new PPReader(firstServiceConfigs, true, firstSeatConfig.SeatName)};
                   
                pPsettings = new PPsettings(firstSeatConfig, firstServiceConfigs);
            }
            else
            {
                foreach (var serverConfig in config.ServiceConfigs)
                {
                    bool isFirst = serversList.Count == 0;
                    // Keeps servers in first-seen order without repeats, e.g. URIs a, b, a give
                    // [a, b].
                    bool containsHost = serversList.Select(server => server.ServerUri)
                        .Contains(serverConfig.ServerUri);
                    if (isFirst || !containsHost)
                        serversList.Add(new PPService(serverConfig.ServerUri));
                }

                pPsettings = new PPsettings(firstSeatConfig, firstServiceConfigs);
                foreach (var seatC in config.SeatConfigs)
                {
                    // A seat's reader uses the first service config, in ServiceConfigs order,
                    // whose ConfigId is listed by that seat.
                    var seatConfigsFromSeat = GetServiceConfigsFromSeat(config, seatC);

                    if (seatConfigsFromSeat.Any())
                        readersList.Add(
                            new PPReader(seatConfigsFromSeat.First(), seatC.IsActive, seatC.SeatName));
                    else
                        throw new ArgumentException(
                            "Could not find a matching Serviceconfig to the seat");
                }
            }

            var result = new PPRequestModel()
            {
                IsActive = config.IsActive,
                Readers = readersList.ToArray(),
                PullPrinting = new PullPrintingConfig(),
                PersonalPrinting = new PersonalPrintingConfig()
                    {Servers = serversList.ToArray(), Settings = pPsettings}
            };

            return result;
        }

        private void NullCheck(FollowMeConfig config)
        {
            if (config == null)
            {
                // A null config raises ArgumentException, while empty arrays below raise
                // ArgumentNullException.
                throw new ArgumentException(nameof(config));
            }

            if (!config.SeatConfigs.Any())
            {
                throw new ArgumentNullException("SeatConfigs");
            }

            if (!config.ServiceConfigs.Any())
            {
                throw new ArgumentNullException("ServiceConfigs");
            }
        }

        private static ServiceConfig[] GetServiceConfigsFromSeat(FollowMeConfig config, SeatConfig seatC)
        {
            return config.ServiceConfigs.Where(c => seatC.ServiceConfigIds.Contains(c.ConfigId)).ToArray();
        }

        public FollowMeConfig ToFollowMeConfig(PPRequestModel config)
        {
            // Selected values other than the two handled cases yield an empty FollowMeConfig.
            switch (config.Selected)
            {
                case PersonalPrintingType.PersonalPrinting:
                {
                    return CreateFollowMeConfigDalroto(config);
                }
                case PersonalPrintingType.EzeepPull:
                {
                    return CreateFollowMeConfigEzeep(config);
                }
                default:
                    return new FollowMeConfig();
            }
        }

        private FollowMeConfig CreateFollowMeConfigDalroto(PPRequestModel config)
        {
            // With no readers or no servers an empty config is returned instead of seats without
            // services.
            if (!config.Readers.Any() || !config.PersonalPrinting.Servers.Any())
                return new FollowMeConfig();

            var seatList = new List<SeatConfig>();
            var serviceConfigList = new List<ServiceConfig>();
            var readers = config.Readers.ToList();

            // Each reader gets one service config per server, e.g. 2 readers and 3 servers give 6
            // service configs, each seat listing its own 3 ConfigIds.
            for (int readIndex = 0; readIndex < readers.Count(); readIndex++)
            {
                var item = readers[readIndex];
                List<ServiceConfig> serviceConfigs = ServerToServiceConfig(item,
                    config.PersonalPrinting.Settings, config.PersonalPrinting.Servers.Select(s => s.ServerUri).ToArray());

                serviceConfigList.AddRange(serviceConfigs);

                var seatConfig = ReaderToSeat(item, config.PersonalPrinting.Settings);
                // With exactly one reader, the seat's IDs and name are set to the literal "?"
                // instead of the generated IDs and reader name.
                seatConfig.ServiceConfigIds = readers.Count == 1 ? new[] { "?" } : serviceConfigs.Select(c => c.ConfigId).ToArray();
                seatConfig.SeatName = readers.Count == 1 ? "?" : GetReaderName(readIndex);
                seatList.Add(seatConfig);
            }

            return new FollowMeConfig()
            {
                IsActive = config.IsActive,
                ServiceConfigs = serviceConfigList.ToArray(),
                SeatConfigs = seatList.ToArray()
            };
        }

        private FollowMeConfig CreateFollowMeConfigEzeep(PPRequestModel config)
        {
            // Needs at least one reader and a non-blank pull-printing URI; otherwise an empty
            // config is returned.
            if (!config.Readers.Any() || string.IsNullOrWhiteSpace(config.PullPrinting?.Uri))
                return new FollowMeConfig();

            var serviceConfigList = new List<ServiceConfig>();
            var seatList = new List<SeatConfig>();

            bool singleReader = config.Readers.Count() == 1;
            for (int readIndex = 0; readIndex < config.Readers.Count(); readIndex++)
            {
                // One service config per reader, all sharing the pull-printing URI and password,
                // with certificate validation on and no thumbprint.
                var serviceConfigs = new[]
                {
                    new ServiceConfig
                    {
                        Comment = config.Readers[readIndex].Comment,
                        ServerUri = config.PullPrinting.Uri,
                        Pin = config.PullPrinting.Password,
                        PrinterId = config.Readers[readIndex].PrinterID,
                        ValidateServerCertificate = true,
                        ServerCertificateThumbprint = null
                    }
                };
                serviceConfigList.AddRange(serviceConfigs);
                
                var seatConfig = new SeatConfig
                {
                    SeatName = singleReader ? "?" : GetReaderName(readIndex),
                    IsActive = config.Readers[readIndex].IsActive,
                    MultiServiceMode = MultiServiceMode.None,
                    JobHandlingMode = config.PullPrinting.JobMode,
                    ServiceConfigIds = serviceConfigs.Select(s => s.ConfigId).ToArray()
                };
                seatList.Add(seatConfig);
            }

            return new FollowMeConfig()
            {
                IsActive = config.IsActive,
                ServiceConfigs = serviceConfigList.ToArray(),
                SeatConfigs = seatList.ToArray()
            };
        }

        /// <summary>
        /// SeatName and ServiceConfigIds are left unset here; the caller fills them after the
        /// service configs exist.
        /// </summary>
        private SeatConfig ReaderToSeat(PPReader reader, PPsettings settings)
        {
            return new SeatConfig()
            {
                IsActive = reader.IsActive,
                JobHandlingMode = settings.JobMode,
                MultiServiceMode = settings.HAMode
            };
        }

        /// <summary>
        /// Produces one ServiceConfig per server URI, copying the reader's comment and printer ID
        /// and the shared password and certificate settings into each.
        /// </summary>
        private List<ServiceConfig> ServerToServiceConfig(PPReader reader, PPsettings settings, params string[] servers)
        {
            return servers.Select(server => new ServiceConfig()
            {
                Comment = reader.Comment,
                Pin = settings.Password,
                PrinterId = reader.PrinterID,
                ServerUri = server,
                ServerCertificateThumbprint = settings.CertificateThumbprint,
                ValidateServerCertificate = settings.ValidateCertificate
            }).ToList();
        }

        /// <summary>
        /// A copy for the backup whose pull-printing password is only kept encrypted.
        /// </summary>
        public static PPRequestModel EncryptPasswordForBackup(PPRequestModel config)
        {
            var copy = (PPRequestModel)config.Clone();
            if (copy.PullPrinting != null)
            {
                copy.PullPrinting.PasswordEncrypted = BackupPassword.Encrypt(copy.PullPrinting.Password);
                // The plain password is cleared so the copy keeps only the encrypted form.
                copy.PullPrinting.Password = null;
            }
            return copy;
        }

        public static PPRequestModel DecryptPasswordForRestore(PPRequestModel config)
        {
            if (config.PullPrinting != null)
            {
                // Works on the passed instance; if decryption yields null the existing plain
                // password is kept, and the encrypted field is then cleared.
                config.PullPrinting.Password = BackupPassword.Decrypt(config.PullPrinting.PasswordEncrypted) ?? config.PullPrinting.Password;
                config.PullPrinting.PasswordEncrypted = null;
            }
            return config;
        }

        private static string GetReaderName(int index)
        {
            // The index is doubled before formatting with at least two digits, e.g. index 0 gives
            // "00", 1 gives "02", 3 gives "06", and 50 gives "100".
            index *= 2;
            return $"ACS ACR1252 1S CL Reader [ACR1252 Dual Reader PICC] {index:00} 00";
        }
    }
}
