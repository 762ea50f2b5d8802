#region using

using System;
using System.Collections.Generic;
using System.Linq;
using DalroTo.BriteLio.Common.Hosting;
using DalroTo.BriteLio.Transport.Models;
using DalroTo.BriteLio.Transport.Models.Common;
using DalroTo.BriteLio.Transport.Models.Device;
using DalroTo.BriteLio.Transport.Models.Maintenance;
using DalroTo.BriteLio.Transport.Models.Network;
using DalroTo.BriteLio.Transport.Models.SNMP;
using DalroTo.BriteLio.Transport.Models.Strato;
using static DalroTo.BriteLio.Config.Hosting.Host;

#endregion

namespace DalroTo.BriteLio.Config.Hosting
{
    /// <summary>
    /// The member order sets the integer values, from Start = 0 to Restart = 4, so reordering
    /// changes any cast or stored value.
    /// </summary>
    public enum DebianServiceAction
    {
        Start,
        Stop,
        Status,
        TryRestart,
        Restart
    }

    /// <summary>
    /// Exposes FileSystem and Shell alongside the host operations, so callers reach the host
    /// through this interface.
    /// </summary>
    public interface IHost
    {
        IFileSystem FileSystem { get; }

        IShell Shell { get; }

        void ChangeHostname(string newHostname);

        string GetHostname();

        string GetEth0MAC();

        ConfigIpV4 GetIpV4Addr();

        string GetIpV4Gateway();

        ConfigIpV6 GetIpV6Addr();

        string GetIpV6Gateway();

        string GetBonjourPrinter(bool useCache);

        /// <summary>
        /// Both this and GetModelFromAttributeDump parse the same attribute dump text, so pass the
        /// full dump to each.
        /// </summary>
        string GetManufacturerFromAttributeDump(string dump);

        string GetModelFromAttributeDump(string dump);

        /// <summary>
        ///     Returns the full output of udevadm info --query=path --name=/dev/{device}
        /// </summary>
        /// <param name="deviceName"></param>
        /// <returns></returns>
        string GetDevicePropertiesByName(string deviceName);

        /// <summary>
        /// This is the path-based counterpart of GetDevicePropertiesByName.
        /// </summary>
        string GetDevicePropertiesByPath(string path);

        IEnumerable<string> GetPrinterDevices();

        void Reboot();

        void RestartNetwork();

        /// <summary>
        /// Applies one DebianServiceAction to a named service. Status is also an action here, but
        /// this method returns nothing.
        /// </summary>
        void ServiceAction(DebianService.Names name, DebianServiceAction action);

        /// <summary>
        ///     Tries to set the system time to the specified data and time via ntpdate -b (for one time synchronization)
        ///     This method will return either after setting the time or when it timeout (after XX seconds).
        /// </summary>
        /// <param name="dateTime"></param>
        void SetTime(DateTime dateTime);

        /// <summary>
        ///     Tries to update the firmware
        /// </summary>
        /// <param name="imagePath"></param>
        void UpdateFirmware(string imagePath);

        /// <summary>
        ///     Tries to execute factory reset  script  if present!
        ///     Does not work if Stratodesk is the parent OS
        /// </summary>
        void FactoryReset();

        void RestartStratodeskService();

        /// <summary>
        ///     Extracts the vendor/product and serial/port information for each device
        /// </summary>
        /// <param name="devIds"></param>
        /// <returns></returns>
        IEnumerable<USbInfo> ExtractUsbInfo(IEnumerable<int> devIds);

        /// <summary>
        ///     Extracts port information from the dmesg output
        ///     Usually somewhere in the backup/dmesg file.
        /// </summary>
        /// <param name="vendors"></param>
        /// <returns></returns>
        IEnumerable<int> ExtractUsbDeviceId(string[] vendors);

        /// <summary>
        /// host is passed by ref, so the call may overwrite the caller's variable; pass a copy if
        /// the original must stay unchanged.
        /// </summary>
        bool Ping(ref string host);

        bool CheckStratodesk(StratoConfig config, NetworkConfig ipconf, SystemStatus status);

        void AcknowledgeStratodesk(int ack);

        bool IsPortAvailable(string ip, int port);

        /// <summary>
        ///     Return true when HIGH, else false
        /// </summary>
        /// <param name="pin"></param>
        bool ReadPin(int pin);
    }
}
