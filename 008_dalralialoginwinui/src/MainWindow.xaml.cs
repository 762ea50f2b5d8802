/*
 * After initialization, the window sets up WebView2 in the App's shared environment, navigates to
 * App.Url and, when there is a parent, reports that URL back. A missing runtime exits the app with
 * code 1; other failures are only logged and the window stays open.
 */
using Microsoft.Web.WebView2.Core;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace dalralia.login.win.ui
{
	/// <summary>
	///     Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		private const string DefaultUserAgent = "Chrome/98.0.4758.80";

		public MainWindow()
		{
			InitializeComponent();
		}

		protected override async void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			// Registered before navigation so that the first request already carries the fixed
			// user agent.
			webView.NavigationStarting += (sender, args) =>
			{
				if (webView.CoreWebView2.Settings != null)
				{
					webView.CoreWebView2.Settings.UserAgent = DefaultUserAgent;
				}
				else
				{
					TemporaryDebug.Instance.Log("Error: WebView2 Settings are null. Can't set UserAgent!");
				}
			};
			try
			{
				App app = Application.Current as App;
				await BrowseToUrl(app.Environment, app.Url);

				if (app.LoginEndpoint != null)
				{
					var cts = new CancellationTokenSource(TimeSpan.FromSeconds(2));
					// Sends the URI just assigned to Source without waiting for the page to load,
					// cancelled after 2 seconds.
					await app.LoginEndpoint.FinalizeAsync(webView.Source?.ToString(), cts.Token);
				}
			}
			catch (WebView2RuntimeNotFoundException ex)
			{
				TemporaryDebug.Instance.Log($"!WebView2RuntimeNotFoundException: {ex}");
				Application.Current.Shutdown(1);
				return;
			}
			catch (Exception ex)
			{
				TemporaryDebug.Instance.Log($"Exception while using WebView2 or LoginEndpoint: {ex}");
			}
		}

		/// <summary>
		/// A null url loads about:blank. A string that is not an absolute URI makes the Uri
		/// constructor throw, and OnInitialized logs that exception.
		/// </summary>
		private async Task BrowseToUrl(CoreWebView2Environment environment, string url)
		{
			// Ensure the webview gets initialized
			await webView.EnsureCoreWebView2Async(environment);

			// Navigate to the actual URL
			webView.Source = new Uri(url ?? "about:blank");
			TemporaryDebug.Instance.Log($"Browsing to URL: {webView.Source}");
		}
	}
}
