/*
 * Holds the follow-me settings: seat configurations and service configurations, each list starting
 * with one default entry. A seat names the service config ids it uses and picks a multi-service
 * mode and a job handling mode. A service config carries the server address and certificate
 * checks, the PIN, print options and the values sent with each request.
 */
using System;
using System.Configuration;

namespace DalroTo.PersonalPrinting.FollowMe.Models
{
    public class FollowMeConfig
	{
        public SeatConfig[] SeatConfigs { get; set; } = new[]
        {
            new SeatConfig(),
        };

		public ServiceConfig[] ServiceConfigs { get; set; } = new[]
		{
			new ServiceConfig(),
		};
	}

	[Serializable, SettingsSerializeAs(SettingsSerializeAs.Xml)]
	public class ServiceConfig
	{
		/// <summary>
		/// Each new instance gets a fresh random GUID, so ids differ between instances unless one
		/// is assigned.
		/// </summary>
		public string ConfigId { get; set; } = Guid.NewGuid().ToString();

		public string ServerUri { get; set; } = "https://tp-pp-server/";

		public string ServerCertificateThumbprint { get; set; }

		public string Pin { get; set; } = "0000";

		public int CopiesToPrint { get; set; } = 1;

		public bool DeleteJobAfterPrinting { get; set; } = true;

		public string LangId { get; set; } = "en";

		public int MaxJobs { get; set; } = 10;

		public string PrinterId { get; set; } = "1";

		public bool RequireProgress { get; set; } = true;

		/// <summary>
		/// Defaults to the namespace name of this class, which DeleteJobHandler sends as the
		/// request's user agent.
		/// </summary>
		public string UserAgent { get; set; } = typeof(ServiceConfig).Namespace;

		public bool ValidateServerCertificate { get; set; } = true;
	}

	public class SeatConfig
	{
        public string SeatName { get; set; } = "?";
        public bool IsActive { get; set; } = true;
        public MultiServiceMode MultiServiceMode { get; set; }
        public JobHandlingMode JobHandlingMode { get; set; }

        public string[] ServiceConfigIds { get; set; } = new[]
        {
            "?",
        };
    }
}
