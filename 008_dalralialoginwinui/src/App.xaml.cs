/*
 * Starts the login window from its command-line arguments: the first is tried as a pipe name to a
 * parent process, and the second, if present, is a log file path. A connected parent supplies the
 * WebView2 runtime folder and the URL. Without a connection, the first argument is used as the
 * URL. Url, Environment and LoginEndpoint must all be set before MainWindow is created, because
 * the window reads them from this App instance.
 */
using dalralia.login.win.ui.Ipc;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;

namespace dalralia.login.win.ui
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
		internal LoginHandlerEndpoint LoginEndpoint { get; private set; }

		public string Url { get; private set; }

		public CoreWebView2Environment Environment { get; private set; }

		protected override async void OnStartup(StartupEventArgs e)
		{
			{
				var serverPipeHandle = e.Args.FirstOrDefault();
				var logFile = e.Args.Skip(1).FirstOrDefault();
				// The log file is set first because TemporaryDebug drops every message until a
				// file name exists.
				if (!string.IsNullOrWhiteSpace(logFile))
				{
					TemporaryDebug.Instance.SetLogFileName(logFile);
					TemporaryDebug.Instance.Log("Changed Log file name to: " + logFile);
				}

				string runtimeLocation = null;

				if (!string.IsNullOrWhiteSpace(serverPipeHandle))
				{
					try
					{
						// The connect attempt is cancelled after 5 seconds. Any failure here
						// leaves the endpoint null and falls back to URL mode.
						LoginEndpoint = await LoginHandlerEndpoint.Connect(serverPipeHandle, TimeSpan.FromSeconds(5));
						runtimeLocation = LoginEndpoint.GetRuntimeLocation();
					}
					catch (Exception ex)
					{
						LoginEndpoint = null;
						runtimeLocation = null;
						TemporaryDebug.Instance.Log($"Could not connect to parent application: {ex}. Interpreting parameter(s) as URL, RTLoc...");
					}
				}

				// Without a parent connection the first argument is the URL itself, or null when
				// no arguments were given.
				if (LoginEndpoint == null)
				{
					Url = serverPipeHandle;
				}

				try
				{
					await PrepareWebViewEnvironment(runtimeLocation);
				}
				catch (WebView2RuntimeNotFoundException ex)
				{
					TemporaryDebug.Instance.Log($"WebView runtime is invalid or not found: {ex}. Trying to use default...");

					try
					{
						await PrepareWebViewEnvironment();
					}
					catch (Exception ex2)
					{
						TemporaryDebug.Instance.Log($"Default WebView runtime is invalid or not found: {ex2}... Exiting...");
						Application.Current.Shutdown(1);
						return;
					}
				}

				try
				{
					TemporaryDebug.Instance.Log("WebView runtime/browser version: " + Environment.BrowserVersionString);
				}
				catch (Exception ex)
				{
					TemporaryDebug.Instance.Log($"!CoreWebView2Environment.GetAvailableBrowserVersionString call failed: {ex}");
					Application.Current.Shutdown(1);
					return;
				}

				TemporaryDebug.Instance.Log("Arguments: " + string.Join(" ", e.Args));

				// Url is only taken from the arguments when there is no endpoint, so with a
				// connected parent the URL always comes from the parent.
				if (string.IsNullOrWhiteSpace(Url) && LoginEndpoint != null)
				{
					Url = LoginEndpoint.GetUrl();
				}
			}

			var window = new MainWindow();
			window.Show();
			ShutdownMode = ShutdownMode.OnLastWindowClose;
			base.OnStartup(e);
		}

		private async Task PrepareWebViewEnvironment(string browserExecutableFolder = null)
		{
			var userDataFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + @"\DalroTo\" + Assembly.GetAssembly(typeof(MainWindow)).GetName().Name;
			var options = new CoreWebView2EnvironmentOptions(null, null, null, false)
			{
				AllowSingleSignOnUsingOSPrimaryAccount = true
			};

			TemporaryDebug.Instance.Log($"Env directory: {userDataFolder}; Runtime directory: {browserExecutableFolder}");
			Environment = await CoreWebView2Environment.CreateAsync(browserExecutableFolder, userDataFolder, options);
		}
	}
}
