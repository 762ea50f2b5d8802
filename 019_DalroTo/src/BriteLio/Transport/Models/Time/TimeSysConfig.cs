using System;

namespace BriteLio.Transport.Models.Time
{
    /// <summary>
    /// Datenstruktur für Datum und Uhrzeit Einstellungen
    /// </summary>
    /// <updated>5.11.2018</updated>
    public class TimeSysConfig : ModelBase
    {
        /// <updated>5.11.2018</updated>
        public DateTime? Time { get; set; }
    }
}
