using System.ComponentModel.DataAnnotations;

using BriteLio.Common.Attribute.Validation;
using BriteLio.Transport.Models;
using BriteLio.Transport.ValidationRules.Strato;

namespace BriteLio.Transport.Models.Strato
{
    /// <summary>Datenstruktur von Strato</summary>
    internal class StratoConfig : ModelBase
    {
        /// <summary>Ob der Strato Dienst genutzt werden soll</summary>
        public bool IsActive { get; set; }

        /// <summary>Anfragehäufigkeit in Sekunden</summary>
        [ValidateRangeIfActive("IsActive", 1, ulong.MaxValue, "STRATO_ERROR_INTERVALL")]
        public uint Interval { get; set; } = 60;

        /// <summary>Strato Tarif Server Uri</summary>
        [StringLength(255)]
        [StratoServerAtribute(AllowEmpty = false,
            Schemes = new[] {"http", "https"})]
        public string Server { get; set; } = "tcmgr";
    }
}
