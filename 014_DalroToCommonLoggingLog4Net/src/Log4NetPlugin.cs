/*
 * Sets up a log4net repository and registers a Log4NetLog with the app's ILog agency. Init
 * resolves the app services and registers three command-line options plus the plugin itself as
 * configurable; Configure then builds the repository and gives the log a callback to
 * GetRepository. Each option setter clears the cached repository, so the next GetRepository call
 * rebuilds it from the current options. Configuration tries a file first, then the app's config
 * source, then a built-in console setup, and reports each choice to an internal diagnostic logger.
 */
using System.IO;
using log4net;
using log4net.Config;
using log4net.Repository;
using DalroTo.Common.Config;
using DalroTo.Common.Execution;
using DalroTo.Common.Execution.Plugins;
using DalroTo.Common.Logging.Implementation.Logs;
using DalroTo.Common.Logging.Implementation.Serialization;

namespace DalroTo.Common.Logging.Log4Net;

public class Log4NetPlugin
    : Plugin
    , IConfigurable
{
    private const string DEF_FILENAME = "log4net.config";
    private const string DEF_CONFIGNAME = "log4net";
    private const string L4NMsgHeader = "Log4NetConfigurationMessage";
    /// <summary>
    /// Fallback XML used when neither the file nor the config source configures the repository: one
    /// console appender on the root logger at level ALL.
    /// </summary>
    private const string DefaultConfiguration = "<log4net>\r\n    <appender name='ConsoleAppender' type='log4net.Appender.ConsoleAppender'>\r\n      <layout type='log4net.Layout.PatternLayout'>\r\n        <param name='ConversionPattern' value='%d [%t] %-5p %c [%x] - %m%n' />\r\n      </layout>\r\n    </appender>\r\n    <root>\r\n      <level value='ALL' />\r\n      <appender-ref ref='ConsoleAppender' />\r\n    </root>\r\n</log4net>";

    private IAgency<ILog> _agency;
    private IConfigSource _cfg;
    private ILoggerRepository _repository;
    private string _repositoryName;
    private string _configName;
    private bool _configWatch;

    /// <summary>
    /// Returns the requested name while one is pending and the built repository's name afterwards,
    /// since GetRepository clears the requested name once it has built.
    /// </summary>
    public string RepositoryName
    {
        get => _repositoryName ?? _repository?.Name;
        private set
        {
            _repositoryName = value;
            _repository = null;
        }
    }

    public string ConfigName
    {
        get => _configName;
        private set
        {
            _configName = value;
            _repository = null;
        }
    }

    public bool ConfigWatch
    {
        get => _configWatch;
        private set
        {
            _configWatch = value;
            _repository = null;
        }
    }

    /// <summary>
    /// Rebuilds only after a setter cleared the cache; Log4NetLog calls this on every write, so a
    /// rebuild happens with the next logged event.
    /// </summary>
    public ILoggerRepository GetRepository()
    {
        if (_repository == null)
        {
            _repository = ConfigureRepository();
            _repositoryName = null;
        }
        return _repository;
    }

    protected override void Init(IApp app)
    {
        base.Init(app);

        _agency = app.Require<IAgency<ILog>>(false);
        _cfg = app.Require<IConfigSource>(true);

        // Each setter clears the cached repository; for the watch option any non-null value, an
        // empty one included, turns watching on.
        app.Require<IAgency<ArgumentOption>>(false).Register(
            new ArgumentOption(this, false, null, "l4n-repository-name", "Use a specific repository name. (Defaults to L4N default repository selection)", v => RepositoryName = v),
            new ArgumentOption(this, false, null, "l4n-config-name", "Use a specific log4net configuration file. (Defaults to log4net.config, if not available, L4N default configuration is used)", v => ConfigName = v),
            new ArgumentOption(this, true, null, "l4n-config-watch-file", "Watch the config file for changes. Only meaningful when l4n-config-name is set to existing file name. (Defaults to false)", v => ConfigWatch = v != null));

        app.Require<IAgency<IConfigurable>>(false).Register(this);
    }

    /// <summary>
    /// Needs Init to have run so _agency is set; the log receives GetRepository rather than this
    /// repository, so later rebuilds reach it.
    /// </summary>
    public void Configure()
    {
        _repository = ConfigureRepository();
        _agency.Register(new Log4NetLog(GetRepository, new SimpleFix()));
    }

    private ILoggerRepository ConfigureRepository()
    {
        using var section = _loglog.Section(nameof(ConfigureRepository));
        // With a name, an existing repository is reused or a new one created; without one,
        // log4net's repository for this plugin's assembly is used.
        var repo = !string.IsNullOrEmpty(RepositoryName)
            ? (log4net.Core.LoggerManager.RepositorySelector.ExistsRepository(RepositoryName)
                ? LogManager.GetRepository(RepositoryName)
                : LogManager.CreateRepository(RepositoryName))
            : LogManager.GetRepository(System.Reflection.Assembly.GetAssembly(GetType()));
        // A relative name is resolved against the current directory, e.g. with no option set this
        // looks for log4net.config there.
        var cfgFile = new FileInfo(ConfigName ?? DEF_FILENAME);
        if (cfgFile.Exists)
        {
            section.Write("Using.FileName", cfgFile.FullName);
            ConfigureRepositoryFromFile(repo, cfgFile, ConfigWatch);
        }
        else
        {
            // Asked only when the file is missing, using the same name or "log4net" by default;
            // with no config source the stream is null and this step is skipped.
            using var cfgStream = _cfg?.Read(ConfigName ?? DEF_CONFIGNAME);
            if (cfgStream != null)
            {
                section.Write("Using." + nameof(ConfigName), ConfigName ?? DEF_CONFIGNAME);
                ConfigureRepositoryFromStream(repo, cfgStream);
            }
        }
        // Also runs when a file or stream was applied but left Configured false, so the repository
        // ends up with at least console output.
        if (!repo.Configured)
        {
            section.Write("Using.Default");
            ConfigureRepositoryWithDefault(repo);
        }
        return repo;
    }

    private void ConfigureRepositoryWithDefault(ILoggerRepository repository)
    {
        using (_loglog.Section(nameof(ConfigureRepositoryWithDefault)))
        {
            var cfgStream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(DefaultConfiguration));
            ConfigureRepositoryFromStream(repository, cfgStream);
        }
    }

    private void ConfigureRepositoryFromStream(ILoggerRepository repository, Stream stream)
    {
        using var section = _loglog.Section(nameof(ConfigureRepositoryFromStream));
        // log4net returns its configuration messages, and each is written to the diagnostic
        // section under the fixed header.
        foreach (var message in XmlConfigurator.Configure(repository, stream))
        {
            section.Write(L4NMsgHeader, message);
        }
    }

    private void ConfigureRepositoryFromFile(ILoggerRepository repository, FileInfo fileInfo, bool configWatch)
    {
        using var section = _loglog.Section(nameof(ConfigureRepositoryFromFile));
        // With watching on, log4net reloads the repository whenever the file changes.
        foreach (var message in configWatch
                     ? XmlConfigurator.ConfigureAndWatch(repository, fileInfo)
                     : XmlConfigurator.Configure(repository, fileInfo))
        {
            section.Write(L4NMsgHeader, message);
        }
    }

    /// <summary>
    /// Configuration diagnostics go to QueueLog.Instance, not to the repository being configured;
    /// field initializers run before any constructor, so this logger is ready in every method.
    /// </summary>
    private readonly ConvenientLogger _loglog = ConvenientLogger.Create(QueueLog.Instance, typeof(Log4NetPlugin));
}
