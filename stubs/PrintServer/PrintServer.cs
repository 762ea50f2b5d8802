// Stand-in for the personal-printing server that the hub service prints from (the "TPFM" protocol:
// HTTP GET /TPFM/?Cmd=..., Basic authentication "user:PIN"). The real server can't be had here.
// It holds the jobs of each user given on its command line and one PIN for all users, answers
// GetJobList and PrintJob with the headers and bodies the hub's client reads, logs each job it
// prints on stdout and drops a printed job when the hub asks to delete it. GetVersion answers its
// version and how many users it holds jobs for.
//   mono PrintServer.exe PORT PIN USER=JOB[,JOB...] ...     (listens on http://127.0.0.1:PORT/TPFM/)
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace PrintServer
{
	public static class Program
	{
		static readonly Dictionary<string, List<string>> Jobs = new Dictionary<string, List<string>> ();
		static readonly long Started = DateTimeOffset.UtcNow.ToUnixTimeSeconds ();
		static int _processes;
		static string _pin;

		public static void Main (string [] args)
		{
			_pin = args [1];
			foreach (var arg in args.Skip (2)) {
				var userJobs = arg.Split (new [] { '=' }, 2);
				Jobs [userJobs [0]] = userJobs [1].Split (new [] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList ();
			}
			var listener = new HttpListener ();
			listener.Prefixes.Add ($"http://127.0.0.1:{args [0]}/TPFM/");
			listener.Start ();
			Console.WriteLine ($"Listening on http://127.0.0.1:{args [0]}/TPFM/");
			while (true) {
				var context = listener.GetContext ();
				try {
					Answer (context.Request, context.Response);
				} catch (Exception e) {
					Console.WriteLine ("Error " + e.Message);
				}
				context.Response.Close ();
			}
		}

		static void Answer (HttpListenerRequest request, HttpListenerResponse response)
		{
			var query = request.QueryString;
			if (query ["Cmd"] == "GetVersion") {
				// Asked without a user, as the configuration service checks a server.
				Console.WriteLine ("GetVersion");
				Reply (response, 0, null, null, $"[FileVersions]\r\nTPFMSISAPIEXTENSION.DLL={typeof (Program).Assembly.GetName ().Version}\r\nUsers={Jobs.Count}\r\n");
				return;
			}
			var auth = request.Headers ["Authorization"];
			var userPin = auth != null && auth.StartsWith ("Basic ")
				? Encoding.UTF8.GetString (Convert.FromBase64String (auth.Substring (6))).Split (new [] { ':' }, 2)
				: new string [0];
			if (userPin.Length < 2 || userPin [1] != _pin) {
				Console.WriteLine ($"{query ["Cmd"]} {userPin.FirstOrDefault ()}: wrong user or PIN");
				Reply (response, 3, "X-FMP-ErrText", "The user or PIN is wrong.", "");
				return;
			}
			var user = userPin [0];
			if (!Jobs.TryGetValue (user, out var jobs))
				Jobs [user] = jobs = new List<string> ();

			switch (query ["Cmd"]) {
			case "GetJobList":
				var max = int.TryParse (query ["MaxEntries"], out var m) ? m : jobs.Count;
				var lines = jobs.Take (max).Select ((job, i) => $"{job}:0:{Started}:{Started}:0:{i + 1}:\"{job}\":\"Stand-in printer driver\"\r\n");
				Console.WriteLine ($"GetJobList {user} printer {query ["Printer"]}: {string.Join (", ", jobs.Take (max))}");
				Reply (response, 0, "X-FMP-Visible", "1", "[Jobs]\r\n" + string.Concat (lines));
				break;
			case "PrintJob":
				var name = query ["Job"];
				if (!jobs.Contains (name)) {
					Console.WriteLine ($"PrintJob {user} {name}: no such job");
					Reply (response, 5, "X-FMP-ErrText", "The specified job file does not exists.", "");
					break;
				}
				var deleted = query ["Delete"] == "1" && jobs.Remove (name);
				Console.WriteLine ($"PrintJob {user} {name}: printed on printer {query ["Printer"]}, {query ["Copies"]} copies{(deleted ? ", deleted" : "")}");
				Reply (response, 0, "X-FMP-ProcId", (++_processes).ToString (), query ["Progress"] == "1" ? "100\r\nX-FMP-Return: 0\r\n" : "");
				break;
			default:
				Reply (response, 2, "X-FMP-ErrText", "The command is not supported.", "");
				break;
			}
		}

		static void Reply (HttpListenerResponse response, int result, string header, string value, string body)
		{
			response.Headers.Add ("X-FMP-Return", result.ToString ());
			if (header != null)
				response.Headers.Add (header, value);
			var bytes = Encoding.UTF8.GetBytes (body);
			response.ContentType = "text/plain; charset=utf-8";
			response.OutputStream.Write (bytes, 0, bytes.Length);
		}
	}
}
