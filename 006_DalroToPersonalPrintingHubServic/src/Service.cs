/*
 * Entry point handing arguments to App's default-plugin command line.
 */
using System;
using DalroTo.Common.Execution;

namespace DalroTo.PersonalPrinting.HubService
{
	public class Service
	{
		public static int Main(String[] args)
		{
			// App is disposed after its result becomes the exit code.
			using (var app = new App())
				return app.RunCLIWithDefaultPlugins(args);
		}
	}
}
