/*
 * Strato connection settings, defaulting to active, server "tcmgr" and interval 60; the server
 * check (http or https, non-empty, at most 255 characters) and the interval check are given
 * IsActive.
 */
using System.ComponentModel.DataAnnotations;
using DalroTo.BriteLio.Transport.ValidationRules.Strato;
using DalroTo.BriteLio.Common.Attribute.Validation;

namespace DalroTo.BriteLio.Transport.Models.Strato
{
    public class StratoConfig : ModelBase
    {
        public bool IsActive { get; set; } = true;
        [StratoServerAtribute(Schemes = new[] { "http", "https" }, AllowEmpty = false), StringLength(255)]
        public string Server { get; set; } = "tcmgr";
        [ValidateRangeIfActive(nameof(IsActive), 1, ulong.MaxValue, "STRATO_ERROR_INTERVALL")]
        public uint Interval { get; set; } = 60;
    }
}
