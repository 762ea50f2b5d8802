/*
 * Reads a GPIO input pin as a boolean through the sysfs-style value file under the configured base
 * path. If that file is absent, it first exports the pin by running the external gpio tool and
 * then reads the file again. Every step is logged through the handler obtained for this class.
 */
namespace BriteLio.Config.Hosting
{
    using System;
    using System.IO;
    using BriteLio.Common.Hosting;
    using BriteLio.Common.Logging;

    public class Gpio : IGpio
    {
        private readonly ILogHandler _logHandler;
        private readonly IShell _shell;
        private readonly ISettings _settings;
        private readonly IFileSystem _fileSystem;

        public Gpio(IShell shell, ILogService logservice, ISettings settings, IFileSystem fileSystem)
        {
            this._shell = shell;
            this._logHandler = logservice.GetHandler<Gpio>(this);
            this._settings = settings;
            this._fileSystem = fileSystem;
        }

        /// <summary>
        /// -1 means the value file was missing, so the pin is exported and the file is read a
        /// second time. The answer comes from that second read, not from the export command's
        /// output. If the file is still absent, -1 is not 1 and the result is false.
        /// </summary>
        public bool ReadPin(int pinNumber)
        {
            var result = this.TryReadGpioPin(pinNumber);
            if (-1 != result) return result == 1;

            this.ExportGpioPinAndRead(pinNumber);
            return this.TryReadGpioPin(pinNumber) == 1;
        }

        /// <summary>
        /// Returns a three-way short: -1 when the file does not exist, otherwise 1 or 0 from
        /// PinToBool.
        /// </summary>
        private short TryReadGpioPin(int pinNumber)
        {
            this._logHandler.Information($"read pin {pinNumber} -- init");
            var path = Path.Combine(this._settings.GpioBasePath, $"gpio{pinNumber}/value");
            if (!this._fileSystem.FileExists(path))
            {
                this._logHandler.Debug($"{path} does not exist.");
                return -1;
            }
            var result = this._fileSystem.ReadAllText(path);
            this._logHandler.Debug(new { Path = path, Result = result });

            return this.PinToBool(result);
        }

        /// <summary>
        /// Only text that is exactly "1" after trimming counts as high. "1\n" gives 1, while "0",
        /// "", "01" or "high" all give 0.
        /// </summary>
        private short PinToBool(string text)
        {
            if (!string.IsNullOrWhiteSpace(text) && "1".Equals(text.Trim()))
            {
                this._logHandler.Debug("read pin success #" + text + "#");

                return 1;
            }
            this._logHandler.Debug("read pin failed  #" + text + "#");
            return 0;
        }

        /// <summary>
        /// A non-zero exit code or any text on stderr counts as failure. Exceptions from the shell
        /// are logged and turned into false instead of being propagated.
        /// </summary>
        private bool ExportGpioPinAndRead(int pinNumber)
        {
            try
            {
                this._logHandler.Debug($"export pin {pinNumber} -- init");
                var result = this._shell.RunCommand("/usr/sbin/gpio", "-p", $"{pinNumber}", "-e", "-i", "-r");
                if (result.ExitCode != 0 || !string.IsNullOrWhiteSpace(result.Errors))
                {
                    this._logHandler.Debug($"Error exporting gpio pin '{pinNumber}'.");
                    return false;
                }

                this._logHandler.Debug($"Success exporting gpio pin '{pinNumber}'.");
                var r = this.PinToBool(result.Output)==1;
                this._logHandler.Debug($"result pin export {pinNumber} {r}");
                return r;
            }
            catch (Exception ex)
            {
                this._logHandler.Debug(ex.Message);
                return false;
            }
        }

        // ReSharper disable InconsistentNaming
        private enum CodePoint
        {
            Debug = 0,
        }
        // ReSharper restore InconsistentNaming
    }
}
