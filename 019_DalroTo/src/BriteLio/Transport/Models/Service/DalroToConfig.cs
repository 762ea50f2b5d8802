using Newtonsoft.Json.Converters;

using BriteLio.Common.Attribute.Validation;

namespace BriteLio.Transport.Models.Service
{
    /// <summary>
    /// Transporklasse zum konfigurieren des DalroTo Dienstes
    /// </summary>
    internal class DalroToConfig : ModelBase
    {
        /// <summary>
        /// Konfiguration für die Abfrage
        /// </summary>
        [ValidateObject(ErrorMessage = "ERROR_DALROTO_DEF_CONFIG_INVALID")]
        public DalroToDefConfig Def{ get; set; } = new DalroToDefConfig();

        /// <summary>
        /// Konfiguration für den DalroTo Connect Server
        /// </summary>
        [ValidateObject(ErrorMessage = "ERROR_DALROTO_CON_CONFIG_INVALID")]
        public DalroToConConfig Con { get; set; } = new DalroToConConfig();
        
        /// <summary>
        /// Log Level
        /// </summary>
        [ValidateObject(ErrorMessage = "ERROR_DALROTO_LOG_CONFIG_INVALID")]
        public SyslogLevel LogLevel { get; set; }              
    }
}
