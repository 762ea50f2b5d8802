/*
 * Adapts the program's log events to log4net. Write either forwards an event that already is a
 * log4net LoggingEvent to the logger it names, or lets the event copy its data into a Hashtable,
 * takes the Name, Level, LoggerType and Exception entries out of it, and logs the remaining
 * entries as the message. GetL4NLevel maps the last dot-separated part of the logger name to a
 * log4net level and trims that part off, and GetL4NLogger caches loggers per name. The repository
 * is fetched through the callback on every write, so a repository rebuilt by its owner is used
 * from the next event on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using log4net.Core;
using log4net.Repository;
using DalroTo.Common.Logging.Implementation.Events;
using DalroTo.Common.Logging.Implementation.Serialization;

namespace DalroTo.Common.Logging.Log4Net;

public class Log4NetLog : ILog
{
    /// <summary>
    /// Logger name used when an event gives no name, and when the name consists only of a level
    /// word.
    /// </summary>
    private const string RootName = "L4N";

    private readonly Func<ILoggerRepository> _getRepositoryCallback;
    private readonly IFix _fix;
    /// <summary>
    /// Cache of loggers keyed by final name, filled on first use and never cleared, so the
    /// repository is asked for each name once per instance.
    /// </summary>
    private readonly Dictionary<string, ILogger> _loggers = new Dictionary<string, ILogger>();


    public Log4NetLog(Func<ILoggerRepository> getRepositoryCallback, IFix fix)
    {
        if (getRepositoryCallback == null) throw new ArgumentNullException(nameof(getRepositoryCallback));
        if (fix == null) throw new ArgumentNullException(nameof(fix));

        _getRepositoryCallback = getRepositoryCallback;
        _fix = fix;
    }

    public void Write(ILogEvent logEvent)
    {
        var l4NLogEvent = logEvent as LoggingEvent;
        var repo = _getRepositoryCallback();
        if (l4NLogEvent == null)
        {
            // The event writes its fields into this table through LogData; the known keys are
            // removed below so only the other entries reach log4net as the message.
            var hashT = new Hashtable();
            var hci = new LogData(_fix, hashT);
            logEvent.Fix(hci);

            string name = null;
            string level = null;
            if (hashT.Contains("Name"))
            {
                name = Convert.ToString(hashT["Name"]);
                hashT.Remove("Name");
            }

            if (hashT.Contains("Level"))
            {
                level = Convert.ToString(hashT["Level"]);
                hashT.Remove("Level");
            }

            var loggerType = hashT.ContainsKey("LoggerType") ? hashT["LoggerType"] as Type : null;
            if (loggerType != null)
            {
                hashT.Remove("LoggerType");
            }

            var exception = hashT.ContainsKey("Exception") ? hashT["Exception"] as Exception : null;
            if (exception != null)
            {
                hashT.Remove("Exception");
            }

            // The level becomes the last name segment so GetL4NLevel can both pick the level from
            // it and strip it again, e.g. name "Orders.Save" with level "Warning" gives
            // "Orders.Save.Warning".
            if (!string.IsNullOrWhiteSpace(level))
            {
                name = name + "." + level;
            }

            name = name ?? RootName;
            // Passed by ref because GetL4NLevel replaces the name with what is left after removing
            // a recognized level word.
            var finalLevel = GetL4NLevel(repo, ref name, exception != null);
            var logger = GetL4NLogger(repo, name);

            if (logger.IsEnabledFor(finalLevel))
            {
                // The declaring type marks where log4net stops walking the caller's stack; an
                // empty table is passed as null so log4net gets no message object.
                logger.Log(loggerType ?? GetType(), finalLevel, hashT.Count == 0 ? null : hashT, exception);
            }
        }
        else
        {
            // Events that are already log4net events keep their own logger name and level and skip
            // all name parsing.
            var logger = GetL4NLogger(repo, l4NLogEvent.LoggerName);
            if (logger.IsEnabledFor(l4NLogEvent.Level))
            {
                logger.Log(l4NLogEvent);
            }
        }
    }

    /// <summary>
    /// Matching is case-insensitive through ToUpper, while the original spelling is kept in extract
    /// for the level name below.
    /// </summary>
    protected Level GetL4NLevel(ILoggerRepository repo, ref string what, bool hasException)
    {
        Level level = null;
        var extract = what.Split('.').LastOrDefault();
        switch (extract?.ToUpper())
        {
            case var l when l == "ENTER":
                level = Level.Trace;
                break;
            case var l when l == "EXIT":
                level = Level.Trace;
                break;
            case var l when l == "TRACE":
                level = Level.Trace;
                break;
            case var l when l == "INFO":
                level = Level.Info;
                break;
            case var l when l == "DEBUG":
                level = Level.Debug;
                break;
            case var l when l == "WARN":
                level = Level.Warn;
                break;
            case var l when l == "WARNING":
                level = Level.Warn;
                break;
            case var l when l == "ERROR":
                level = Level.Error;
                break;
            case var l when l == "EXCEPTION":
                level = Level.Error;
                break;
            case var l when l == "FATALERROR":
                level = Level.Fatal;
                break;
            case var l when l == "FATAL":
                level = Level.Fatal;
                break;
        }

        // Without a level word the name stays whole, e.g. "Orders.Save" logs at Info, or at Error
        // when the event carried an exception.
        if (level == null)
        {
            level = hasException ? Level.Error : Level.Info;
        }
        else
        {
            // Strips the level word and its dot from the name, so "Orders.Save.Warning" becomes
            // logger "Orders.Save". A name that is only the level word falls back to the root name.
            what = what.Length > extract.Length ? what.Substring(0, what.Length - extract.Length - 1) : RootName;
            // When the caller's word differs from log4net's name, e.g. "Enter" versus "TRACE", a
            // level with Trace's value but named "Enter" is looked up in the repository's level
            // map, or added to it, so output shows the caller's spelling.
            if (extract != level.Name)
            {
                level = repo.LevelMap.LookupWithDefault(new Level(level.Value, extract));
            }
        }
        return level;
    }
  
    protected ILogger GetL4NLogger(ILoggerRepository repo, string name)
    {
        // Only a cache miss asks the repository for the logger.
        if (!_loggers.TryGetValue(name, out var logger))
        {
            _loggers[name] = logger = repo.GetLogger(name);
        }
        return logger;
    }
}
