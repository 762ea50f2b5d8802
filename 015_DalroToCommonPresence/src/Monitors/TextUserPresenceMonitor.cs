using System;
using System.IO;
using DalroTo.Common.Logging;
using DalroTo.Common.Tasks;

namespace DalroTo.Common.Presence.Monitors
{
	/// <summary>
	/// Reads lines from a TextReader on the task runner and feeds each line to SetIdentity.
	/// </summary>
	public class TextUserPresenceMonitor : StringUserPresenceMonitor
	{
		readonly TextReader _reader;
		readonly ITaskRunner _taskrunner;

		public TextUserPresenceMonitor(TextReader reader, string name, Parser.IPresenceParser parser,
			ITaskRunner taskrunner, ILog log)
			: base(name, parser, log)
		{
			if (reader == null)
			{
				throw new ArgumentNullException(nameof(reader));
			}

			if (taskrunner == null)
			{
				throw new ArgumentNullException(nameof(taskrunner));
			}
			_reader = reader;
			_taskrunner = taskrunner;
		}

		/// <summary>
		/// Reading does not call base.Init, so IsInitialized stays false and each later Register
		/// starts another read loop.
		/// </summary>
		public override void Init()
		{
			_taskrunner.Run(ReadLoop);
		}

		public override void Stop()
		{
			base.Stop();
			_reader.Close();
		}

		/// <summary>
		/// Each successful read also schedules another loop on the runner, so several loops may
		/// read the same reader at once.
		/// </summary>
		protected void ReadLoop()
		{
			while (Read(_reader))
			{
				_taskrunner.Run(ReadLoop);
			}
		}

		protected virtual bool Read(TextReader reader)
		{
			// A null line means end of input, and that ends the loop.
			var input = reader?.ReadLine();
			if (input == null)
			{
				return false;
			}

			SetIdentity(input);

			return true;
		}
	}
}
