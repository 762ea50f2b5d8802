/*
 * Imports a configuration backup in two stages: the static Prepare methods optionally parse JSON
 * text, run the caller's validator and call the version comparer against the current backup data,
 * then build the command. Execute later writes the whole backup as the manager's data and starts
 * the auto-add service.
 */
#region Using Directives

using System;
using System.ComponentModel.DataAnnotations;
using DalroTo.BriteLio.Common.Logging;
using DalroTo.BriteLio.Config.Data.Manager;
using DalroTo.BriteLio.Config.Hosting;
using DalroTo.BriteLio.Config.Properties;
using DalroTo.BriteLio.Transport.Models.Maintenance;
using VersionComparer = BriteLio.Config.VersionSupport.VersionComparer;

#endregion

namespace DalroTo.BriteLio.Config.Data.Commands.System
{
	public class BackupImportCommand : ManagerCommandBase<ConfigurationBackup, ConfigurationBackup>
	{
		private IAutoAddService _autoAddService;
		#region Public Methods

		/// <summary>
		/// Text overload: parses the JSON, then continues with the object overload so both paths
		/// share validation and the version check.
		/// </summary>
		public static ICommand Prepare(IBackupDataManager manager, IAutoAddService autoAddService, string input, Action<object> validator, ILogService log)
		{
			var ls = log.GetHandler(typeof(BackupImportCommand));
			var backup = Deserialize(input, ls);
			return Prepare(manager, autoAddService, backup, validator, log);
		}

		public static ICommand Prepare(IBackupDataManager manager, IAutoAddService autoAddService, ConfigurationBackup input, Action<object> validator, ILogService log)
		{
			var ls = log.GetHandler(typeof(BackupImportCommand));
			// An invalid backup fails here, before the version check reads the current data and
			// before any command exists.
			Validate(input, validator, ls);
			CheckVersion(manager, input);
			return new BackupImportCommand(manager, autoAddService, input);
		}
		#endregion

		#region Constructors

		/// <summary>
		/// Protected, so code outside derived types gets instances only through Prepare, which has
		/// already validated the input.
		/// </summary>
		protected BackupImportCommand(IBackupDataManager manager, IAutoAddService autoAddService, ConfigurationBackup input)
			: base(manager, input, true, TimeSpan.FromMilliseconds(10000))
		{
			_autoAddService = autoAddService;
		}

		public enum L
		{
			Import_DeserializationFailed,
			Import_ValidationFailed
		}
		#endregion

		public override void Execute(global::System.Threading.CancellationToken ct)
		{
			// The backup is written through the manager before the auto-add service starts; if the
			// write throws, Start is never called.
			base.Execute(ct);
			_autoAddService.Start();
		}

		protected override void Change(IDataManagerAction<ConfigurationBackup> action)
		{
			if(Input == null) throw new InvalidOperationException("Call Prepare() first");
			action.Data = Input;
		}

		private static ConfigurationBackup Deserialize(string input, ILogHandler ls)
		{
			try
			{
				return Newtonsoft.Json.JsonConvert.DeserializeObject<ConfigurationBackup>(input);
			}
			catch (Exception e)
			{
				ls.Write(L.Import_DeserializationFailed, e);
				// The message is the translation key's name, and the parse error is kept as the
				// inner exception.
				throw new ValidationException(Transport.Translation.TranslationKey.IMPORT_INCORRECT.ToString(), e);
			}
		}

		private static void Validate(ConfigurationBackup backup, Action<object> validator, ILogHandler ls)
		{
			try
			{
				// The validator reports failure by throwing; any exception type ends up as
				// IMPORT_INVALID.
				validator(backup);
			}
			catch (Exception e)
			{
				ls.Write(L.Import_ValidationFailed, e);
				throw new ValidationException(Transport.Translation.TranslationKey.IMPORT_INVALID.ToString(), e);
			}
		}

		private static void CheckVersion(IBackupDataManager manager, ConfigurationBackup import)
		{
			var current = manager.GetData();
			var comparison = VersionComparer.Compare(import, current);
		}
	}
}
