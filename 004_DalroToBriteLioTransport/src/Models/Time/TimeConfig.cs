using DalroTo.BriteLio.Common.Attribute.Validation;

namespace DalroTo.BriteLio.Transport.Models.Time
{
    /// <summary>
    /// Both parts are required and validated as nested objects.
    /// </summary>
    public class TimeConfig : ModelBase
    {
        [ExtRequired]
        [ValidateObject] // no grouping in angular (form_ng_template.ts) yet -> validate object
        public TimeNtpConfig Ntp { get; set; }

        [ExtRequired]
        [ValidateObject] // no grouping in angular (form_ng_template.ts) yet -> validate object
        public TimeSysConfig Sys { get; set; }
    }
}
