/*
 * A lazily created single logger. Each message gets the UTC time and the caller's file, member and
 * line, is written to the console and is appended to a file.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace dalralia.login.win.ui
{
    public class TemporaryDebug
    {
        public static TemporaryDebug Instance => _instance ?? (_instance = new TemporaryDebug());
        private static string _debugFileName;

        private static TemporaryDebug _instance;

        private TemporaryDebug()
        {
        }

        public void Log(string message, [CallerFilePath] string filePath = null, [CallerMemberName] string function = null, [CallerLineNumber] int line = 0)
        {
            // Until SetLogFileName gives a non-blank name, messages go nowhere, not even to the
            // console.
            if (!string.IsNullOrWhiteSpace(_debugFileName))
            {
                message = $"{DateTime.UtcNow} [{filePath}:{function}:{line}] {message}";
                Console.WriteLine(message);
                Console.Out.Flush();

                // The file is opened, created if missing, and closed again for each message.
                using (StreamWriter w = File.AppendText(_debugFileName))
                {
                    w.WriteLine(message);
                }
            }
        }

        public void SetLogFileName(string logFileName)
        {
            _debugFileName = logFileName;
        }
    }
}
