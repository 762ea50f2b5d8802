namespace DalroTo.PersonalPrinting.Protocol.Models.Enums
{
	/// <summary>
	/// Extension header names. The Description text is the exact wire name used for the header map
	/// lookup.
	/// </summary>
	public enum ExtHttpHeader
	{
		[Attributes.Description("X-Lang-ID")]
		LangId,

		[Attributes.Description("X-FMP-User-Agent")]
		UserAgent,

		[Attributes.Description("X-FMP-Return")]
		Return,

		[Attributes.Description("X-FMP-Visible")]
		Visible,

		[Attributes.Description("X-FMP-ProgressType")]
		ProgressType,

		[Attributes.Description("X-FMP-OSErrText")]
		OsErrorText,

		[Attributes.Description("X-FMP-ErrText")]
		ErrorText,

		[Attributes.Description("X-FMP-OSError")]
		OsError,

		[Attributes.Description("X-FMP-ProcId")]
		ProcId
	}
}

namespace DalroTo.PersonalPrinting.Protocol.Models.Enums
{
	/// <summary>
	/// OS Error codes contain all failures which can occur on the Personal Printing Server, which are no HTTP errors.
	/// It describes an operation specific error, which is relevant for that specific operation, but should also give an
	/// appropriate information on the failing component’s scope (e.g. file-, network-, or security-relevant error).
	/// </summary>
	public enum OSError
	{
		/// <summary>
		/// 0 - "Success."
		/// </summary>
		[Attributes.Description("Success.")]
		Success,

		/// <summary>
		/// 1 - "OperatingSystemError."
		/// </summary>
		[Attributes.Description("An operating system error occurred on the server. For further details see ‘X-FMP-OSError’ and ‘X-FMP-OSErrText’.")]
		OperatingSystemError,

		/// <summary>
		/// 2 - "NotSupportedError."
		/// </summary>
		[Attributes.Description("The specified command is not supported by PPS.")]
		NotSupportedError,

		/// <summary>
		/// 3 - "AuthorizationError."
		/// </summary>
		[Attributes.Description("The specified user is not allowed to execute the specified command.")]
		AuthorizationError,

		/// <summary>
		/// 4 - "InvalidPrinterError."
		/// </summary>
		[Attributes.Description("Invalid printer was specified.")]
		InvalidPrinterError,

		/// <summary>
		/// 5 - "NotExistsError."
		/// </summary>
		[Attributes.Description("The specified job file does not exists.")]
		NotExistsError,

		/// <summary>
		/// 6 - "InvalidCopyCountError."
		/// </summary>
		[Attributes.Description("Invalid copy count value was specified.")]
		InvalidCopyCountError,

		/// <summary>
		/// 7 - "InvalidDeleteFlagError."
		/// </summary>
		[Attributes.Description("Invalid delete flag value was specified.")]
		InvalidDeleteFlagError,

		/// <summary>
		/// 8 - "InvalidProgressFlagError."
		/// </summary>
		[Attributes.Description("Invalid progress flag value was specified.")]
		InvalidProgressFlagError,

		/// <summary>
		/// 9 - "InvalidProcessIdError."
		/// </summary>
		[Attributes.Description("The specified printing process id is invalid.")]
		InvalidProcessIdError,

		/// <summary>
		/// 10 - "AlreadyCanceledError."
		/// </summary>
		[Attributes.Description("The print job was canceled (by CancelPrintJob command)")]
		AlreadyCanceledError
	}
}

namespace DalroTo.PersonalPrinting.Protocol.Models.Enums
{
	/// <summary>
	/// Disabled is the enum default. The header parser only ever sets Pages or Percentage.
	/// </summary>
	public enum ProgressType
	{
		Disabled,
		Pages,
		Percentage
	}
}
