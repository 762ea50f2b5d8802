/*
 * Groups the log level, default settings and connection settings, each validated in depth with its
 * own error key; both sub-configs start as new objects.
 */
namespace BriteLio.Transport.Models.Service
{
	using System.ComponentModel.DataAnnotations;
	using Common.Attribute.Validation;

	public class DalroToConfig : ModelBase
	{
		[ValidateObject(ErrorMessage = "ERROR_DALROTO_LOG_CONFIG_INVALID")]
		public SyslogLevel    LogLevel { get; set; }

		[ValidateObject( ErrorMessage = "ERROR_DALROTO_DEF_CONFIG_INVALID" )]
		public DalroToDefConfig Def      { get; set; } = new DalroToDefConfig();
		[ValidateObject( ErrorMessage = "ERROR_DALROTO_CON_CONFIG_INVALID" )]
		public DalroToConConfig Con      { get; set; } = new DalroToConConfig();
	}
}
