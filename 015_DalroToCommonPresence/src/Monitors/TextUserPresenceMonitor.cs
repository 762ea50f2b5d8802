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
		/// Starts the one read loop; base.Init marks the monitor initialized, so a later Register
		/// starts no other.
		/// </summary>
		public override void Init()
		{
			base.Init();
			_taskrunner.Run(ReadLoop);
		}

		public override void Stop()
		{
			base.Stop();
			_reader.Close();
		}

		/// <summary>
		/// Each pass reads one line and then schedules the next pass on the runner, so the lines are
		/// handled one at a time and in order.
		/// </summary>
		protected void ReadLoop()
		{
			if (Read(_reader))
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
