/*
 * Client side of a named-pipe channel to the parent process: ILoginHandler calls are serialized
 * with NetJson and run on the parent. Instances are only obtained through Connect, so each one has
 * already connected.
 */
using dalralia.login.common;
using PipeMethodCalls;
using PipeMethodCalls.NetJson;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace dalralia.login.win.ui.Ipc
{
	internal class LoginHandlerEndpoint : ILoginHandler
	{
		private readonly PipeClient<ILoginHandler> _client;

		private LoginHandlerEndpoint(string serverName)
		{
			_client = new PipeClient<ILoginHandler>(new NetJsonPipeSerializer(), serverName);
			_client.SetLogger(m => TemporaryDebug.Instance.Log("PipeClient: " + m));
		}

		public static async Task<LoginHandlerEndpoint> Connect(string serverName, TimeSpan timeout)
		{
			// The token cancels the connect attempt once the timeout elapses, for example after 5
			// seconds when called from App.
			var cts = new CancellationTokenSource(timeout);
			var endpoint = new LoginHandlerEndpoint(serverName);
			await endpoint._client.ConnectAsync(cts.Token);
			return endpoint;
		}

		public string GetRuntimeLocation()
		{
			// Blocks the calling thread until the parent answers.
			return _client.InvokeAsync(e => e.GetRuntimeLocation()).GetAwaiter().GetResult();
		}

		public string GetUrl()
		{
			return _client.InvokeAsync(e => e.GetUrl()).GetAwaiter().GetResult();
		}

		public void Finalize(string url)
		{
			_client.InvokeAsync(e => e.Finalize(url)).GetAwaiter().GetResult();
		}

		public async Task FinalizeAsync(string url, CancellationToken cancellationToken = default )
		{
			// Task.Run moves the call off the caller's synchronization context, and one token
			// cancels both the scheduling and the pipe call.
			await Task.Run(
				async () => await _client.InvokeAsync(e => e.Finalize(url), cancellationToken),
				cancellationToken);
		}
	}
}
