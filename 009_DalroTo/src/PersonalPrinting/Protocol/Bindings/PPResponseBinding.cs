/*
 * Fills a ServerResponse model from the Personal Printing Server's HTTP reply. SetResponse drives
 * the work in a fixed order. SetStatus marks success only for status 200, every header goes
 * through SetHeader to a per-name setter in _headerActions, and UseContent then hands the body to
 * the parser that matches the model's runtime type. Version, capabilities and job-list bodies are
 * read whole, only when Success is already true, and parsed from the text after a bracketed
 * caption. A print-job model instead gets a PrintJobResponseProgress that keeps the body stream,
 * and that is the one case where SetResponse leaves the HTTP response open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Mime;
using System.Text;
using System.Text.RegularExpressions;
using DalroTo.Common.Logging;
using DalroTo.PersonalPrinting.Protocol.Logging;
using DalroTo.PersonalPrinting.Protocol.Models.Enums;
using DalroTo.PersonalPrinting.Protocol.Models.Exceptions;
using DalroTo.PersonalPrinting.Protocol.Models.Requests;
using DalroTo.PersonalPrinting.Protocol.Models.Responses;
using DalroTo.PersonalPrinting.Protocol.Models.Structures;

namespace DalroTo.PersonalPrinting.Protocol.Bindings
{
	public class PPResponseBinding : IResponseBinding
	{
		protected const string CALLING_TYPE = "DalroTo.LibPersonalPrinting.Factory.ServerResponseFactory";

		protected const string CAPABILITIES_COMMANDS_CAPTION = "[Commands]";
		protected const string CAPABILITIES_SYSTEM_CAPTION = "[SYSTEM]";
		protected const string ERROR_MISSING_CAPTION = "The caption \"{0}\" was not send by the Personal Printing Server.";
		protected const string ERROR_NO_BODY = "The Personal Printing Server did not send a body.";
		protected const string JOBLIST_CAPTION = "[Jobs]";
		protected const string VERSION_CAPTION = "[FileVersions]";

		/// <summary>
		/// Matches one job line of eight colon-separated fields, the last two in double quotes;
		/// Multiline lets ^ anchor at each line, and leading whitespace is skipped. For example
		/// doc.prn:1024:100:200:32:7:"Doc":"Drv" gives name doc.prn, size 1024, creation 100,
		/// lastmod 200, attr 32, id 7, display Doc and driver Drv. Unquoted fields cannot hold a
		/// colon, and quoted ones cannot hold a double quote.
		/// </summary>
		private static readonly Regex JobRegex = new Regex(
			"^\\s*(?<name>[^:]+):" +
				"(?<size>[^:]+):" +
				"(?<creation>[^:]+):" +
				"(?<lastmod>[^:]+):" +
				"(?<attr>[^:]+):" +
				"(?<id>[^:]+):" +
				"\"(?<display>[^\"]+)\":" +
				"\"(?<driver>[^\"]+)\""
			, RegexOptions.Compiled |
				RegexOptions.ExplicitCapture | RegexOptions.Multiline);

		private readonly ConvenientLogger _log;
		/// <summary>
		/// Maps header names, taken from the Description attribute of each ExtHttpHeader value, to
		/// the setter for that header. Lookups use the default case-sensitive string comparison,
		/// and names not in the map are ignored. The print-job and job-list setters cast with as,
		/// so for any other model type they receive null and do nothing.
		/// </summary>
		private readonly Dictionary<string, Action<ServerResponse, string>> _headerActions;

		/// <summary>
		/// Enum.Parse matches member names ignoring case and also accepts numeric text, so both
		/// "authorizationerror" and "3" give AuthorizationError. Any parse failure is swallowed and
		/// replaced by an ErrorText message, which overwrites text set by an earlier X-FMP-ErrText
		/// header, so the header order decides which message remains.
		/// </summary>
		private void SetOsError(ServerResponse r, string v)
		{
			using (_log.Section("SetOsError"))
			{			
				try
				{
					r.OSError = (OSError)Enum.Parse(typeof(OSError), v, true);
				}
				catch
				{
					r.ErrorText = string.Format("The {0} Header of the response from the Personal Printing Server was empty, not set or invalid."
						, LibUtils.GetDescription(ExtHttpHeader.OsError));
				}
			}
		}
		/// <summary>
		/// A missing or non-integer value, such as an empty string or "abc", leaves Return
		/// unchanged and writes an ErrorText message instead of throwing.
		/// </summary>
		private void SetReturn(ServerResponse r, string v)
		{
			using (_log.Section("SetReturn"))
			{			
				try
				{
					r.Return = Int32.Parse(v);
				}
				catch
				{
					r.ErrorText = string.Format("The {0} Header of the response from the Personal Printing Server was empty, not set or invalid."
						, LibUtils.GetDescription(ExtHttpHeader.Return));
				}
			}
		}

		/// <summary>
		/// The header map is built once per instance, and its method-group entries are bound to
		/// this instance.
		/// </summary>
		public PPResponseBinding(ILog log)
		{
			_log = ConvenientLogger.CreateFor<PPResponseBinding>(log, this);

			_headerActions = new Dictionary<string, Action<ServerResponse, string>>
			{
				{LibUtils.GetDescription(ExtHttpHeader.Return), SetReturn},
				{LibUtils.GetDescription(ExtHttpHeader.ErrorText), (r, v) => { r.ErrorText = v; }},
				{LibUtils.GetDescription(ExtHttpHeader.OsError), SetOsError},
				{LibUtils.GetDescription(ExtHttpHeader.OsErrorText), (r, v) => { r.OSErrorText = v; }},
				{LibUtils.GetDescription(ExtHttpHeader.ProcId), (r, v) => { SetProcessId(r as PrintJobResponse, v); }},
				{LibUtils.GetDescription(ExtHttpHeader.ProgressType), (r, v) => { SetProgressType(r as PrintJobResponse, v); }},
				{LibUtils.GetDescription(ExtHttpHeader.Visible), (r, v) => { SetVisible(r as JobListResponse, v); }},
			};
		}

		/// <summary>
		/// Keeps only the exception message as ErrorText; Success is not changed, so a model
		/// already marked successful stays so.
		/// </summary>
		public virtual void SetError(ServerResponse Response, Exception x)
		{
			using (var l = _log.Section("SetError(e)"))
			{
				l.Write("exception", x);
				Response.ErrorText = x.Message;
			}
		}

		/// <summary>
		/// Public because PrintJobResponseProgress also calls it for name: value lines found inside
		/// the print-job body, so those lines reach the same setters as real headers.
		/// </summary>
		public virtual void SetHeader(ServerResponse Response, string name, string value)
		{
			using (var l = _log.Section("SetHeader(n,v)"))
			{
				l.Write("name", name);
				l.Write("value", value);
				Action<ServerResponse, string> action;
				if (_headerActions.TryGetValue(name, out action))
				{
					action(Response, value);
				}
			}
		}

		/// <summary>
		/// Only exactly 200 counts as success; any other code, including another 2xx code, leaves
		/// Success false. For example 404 with description Not Found yields "HTTP Error 404
		/// (NotFound): Not Found".
		/// </summary>
		public virtual void SetStatus(ServerResponse Response, HttpStatusCode httpStatusCode, string description)
		{
			using(var l = _log.Section("SetStatus(c,d)"))
			{
				l.Write("code",httpStatusCode);
				l.Write("description", description);
				if (httpStatusCode == HttpStatusCode.OK)
				{
					Response.Success = true;
				}
				else
				{
					Response.ErrorText = string.Format("HTTP Error {0} ({1}): {2}", (int) httpStatusCode,
						httpStatusCode, description);
				}
			}
		}

		/// <summary>
		/// Returns true only when the HTTP response must stay open for later reading. A missing or
		/// unreadable body throws before any parser runs, whatever the model type or status. The ||
		/// chain tries each parser in turn: each returns false when its as cast yields null, and
		/// the three whole-body parsers also return false after parsing, so only the print-job
		/// branch can produce true.
		/// </summary>
		public virtual bool UseContent(ServerResponse modelResponse, HttpWebResponse httpResponse)
		{
			using (var l = _log.Section("UseContent(s,e)"))
			{
				Encoding encoding = GetEncodingFromResponse(httpResponse);
				l.Write("encoding", encoding);

				Stream stream = httpResponse.GetResponseStream();
				if (stream == null || !stream.CanRead)
				{
					l.Write("UnreadableStream");
					throw new PrnProtocolException(ERROR_NO_BODY);
				}

				stream = new LoggingStream(stream, _log.Section("Stream"));

				return
					Process(modelResponse as CapabilitiesResponse, stream, encoding) ||
					Process(modelResponse as PrintJobResponse, httpResponse, this, stream, encoding) ||
					Process(modelResponse as VersionResponse, stream, encoding) ||
					Process(modelResponse as JobListResponse, stream, encoding);
			}
		}

		/// <summary>
		/// Uses the Content-Type charset when one is given; for example text/plain;
		/// charset=iso-8859-1 yields Latin-1. A blank header, or a type without a charset, falls
		/// back to UTF-8. A malformed Content-Type or an unknown charset name throws from the
		/// framework call.
		/// </summary>
		private static Encoding GetEncodingFromResponse(HttpWebResponse httpResponse)
		{
			if (!string.IsNullOrWhiteSpace(httpResponse.ContentType))
			{
				ContentType contentType = new ContentType(httpResponse.ContentType);
				if (!string.IsNullOrEmpty(contentType.CharSet))
					return Encoding.GetEncoding(contentType.CharSet);
			}

			return Encoding.UTF8;
		}

		/// <summary>
		/// Skipped for a failed status. Everything after the first [FileVersions] caption is
		/// scanned line by line for name=version pairs.
		/// </summary>
		protected static bool Process(VersionResponse response, Stream stream, Encoding encoding)
		{
			if (response == null || !response.Success) return false;

			string result = LibUtils.ReadToEnd(stream, encoding);
			if (string.IsNullOrEmpty(result))
				throw new PrnProtocolException(ERROR_NO_BODY);

			if (!result.Contains(VERSION_CAPTION))
				throw new PrnProtocolException(string.Format(ERROR_MISSING_CAPTION, VERSION_CAPTION));

			int startpos = result.IndexOf(VERSION_CAPTION, StringComparison.Ordinal) + VERSION_CAPTION.Length;
			string versions = result.Substring(startpos);

			// The filename class excludes =, ^, parentheses, CR and LF, so a line whose name holds
			// any of these is skipped. The greedy version part backtracks to the last digit, so
			// lib.dll=1.2.3 followed by a carriage return gives version 1.2.3 without the carriage
			// return.
			Regex versionRegex = new Regex(
				"^(?<filename>[^=^(\\r)^(\\n)]+)=(?<version>.*[0-9])",
				RegexOptions.Multiline);

			foreach (Match version in versionRegex.Matches(versions))
			{
				FileVersion fileVersion = new FileVersion { Filename = version.Groups["filename"].Value, Version = version.Groups["version"].Value };
				response.ComponentVersions.Add(fileVersion);
			}

			return false;
		}

		/// <summary>
		/// Runs regardless of Success and requires ProcessId, which SetHeader must already have set
		/// from the X-FMP-ProcId header; that is why SetResponse handles headers before content.
		/// Returning true hands the stream and the HTTP response to the progress object, which
		/// closes them on Dispose.
		/// </summary>
		protected bool Process(PrintJobResponse response, HttpWebResponse httpResponse, PPResponseBinding binding, Stream stream, Encoding encoding)
		{
			if (response == null) return false;

			if (!response.ProcessId.HasValue)
				throw new PrnProtocolException(string.Format("The {0} Header of the httpResponse from the Personal Printing Server was empty or not set."
					, LibUtils.GetDescription(ExtHttpHeader.ProcId)));

			response.Progress = new PrintJobResponseProgress(response, httpResponse, binding, stream, encoding, _log);
			return true;
		}

		/// <summary>
		/// Convert.ToInt64 throws on non-numeric text; the exception leaves SetHeader and reaches
		/// SetResponse, which closes the response and rethrows.
		/// </summary>
		protected static void SetProcessId(PrintJobResponse response, string value)
		{
			if (response == null) return;
			if (string.IsNullOrEmpty(value)) return;

			response.ProcessId = Convert.ToInt64(value);
		}

		/// <summary>
		/// Only the exact, case-sensitive text Pages selects Pages; any other non-empty value,
		/// including pages, gives Percentage. An empty value leaves the property unchanged.
		/// </summary>
		protected static void SetProgressType(PrintJobResponse response, string value)
		{
			if (response == null) return;
			if (string.IsNullOrEmpty(value)) return;

			response.ProgressType = string.Equals("Pages", value) ? ProgressType.Pages : ProgressType.Percentage;
		}

		/// <summary>
		/// Skipped for a failed status. Needs both captions and assumes [Commands] comes before
		/// [SYSTEM]; otherwise the computed length is negative and Substring throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		protected static bool Process(CapabilitiesResponse response, Stream stream, Encoding encoding)
		{
			if (response == null || !response.Success) return false;

			string result = LibUtils.ReadToEnd(stream, encoding);
			if (string.IsNullOrEmpty(result))
				throw new PrnProtocolException(ERROR_NO_BODY);

			if (!result.Contains(CAPABILITIES_COMMANDS_CAPTION) || !result.Contains(CAPABILITIES_SYSTEM_CAPTION))
				throw new PrnProtocolException(string.Format(ERROR_MISSING_CAPTION,
					"[Commands] or [SYSTEM]"));

			int commandsStartIndex = result.IndexOf(CAPABILITIES_COMMANDS_CAPTION, StringComparison.Ordinal) +
															 CAPABILITIES_COMMANDS_CAPTION.Length;
			int systemStartIndex = result.IndexOf(CAPABILITIES_SYSTEM_CAPTION, StringComparison.Ordinal);

			string commandsString = result.Substring(commandsStartIndex, systemStartIndex - commandsStartIndex);

			// Add Available Commands to Capabilities
			foreach (Type type in new[]
			{
			  typeof (VersionRequest),
			  typeof (CapabilitiesRequest),
			  typeof (JobListRequest),
			  typeof (DeleteJobRequest),
			  typeof (PrintJobRequest),
			  typeof (CancelPrintJobRequest)
			})
			{
				// A command counts as supported when its description, as returned by LibUtils for
				// the request type, appears right after an equals sign anywhere in the commands
				// section; this is a substring test, not a whole-line match.
				if (commandsString.Contains("=" + LibUtils.GetDescription(type)))
					response.Commands.Add(type);
			}

			// Add detected system to Capabilities
			string systemString = result.Substring(systemStartIndex + CAPABILITIES_SYSTEM_CAPTION.Length);

			// Takes the first Type = name entry after [SYSTEM]; for example Type = Server2 gives
			// Server2. The name stops at the first non-alphanumeric character, and when nothing
			// matches SystemType becomes an empty string.
			Regex nameRegex = new Regex(@"Type\s*=\s*(?<system>[A-Za-z0-9]*)");
			Match nameMatch = nameRegex.Match(systemString);

			response.SystemType = nameMatch.Groups["system"].Value;

			return false;
		}

		/// <summary>
		/// Skipped for a failed status. Each JobRegex match after [Jobs] becomes one Job. Numeric
		/// fields go through Convert, so a non-numeric size, timestamp or attribute throws
		/// FormatException partway through, and the jobs already added are kept.
		/// </summary>
		public bool Process(JobListResponse response, Stream stream, Encoding encoding)
		{
			if (response == null || !response.Success) return false;

			string result = LibUtils.ReadToEnd(stream, encoding);
			if (string.IsNullOrEmpty(result))
				throw new PrnProtocolException(ERROR_NO_BODY);

			if (!result.Contains(JOBLIST_CAPTION))
				throw new PrnProtocolException(string.Format(ERROR_MISSING_CAPTION, JOBLIST_CAPTION));
			int startpos = result.IndexOf(JOBLIST_CAPTION, StringComparison.Ordinal) + JOBLIST_CAPTION.Length;
			string jobs = result.Substring(startpos);

			foreach (Match job in JobRegex.Matches(jobs))
			{
				Job fileInfo = new Job
				{
					Filename = job.Groups["name"].Value,
					FileSize = Convert.ToInt64(job.Groups["size"].Value),
					CreationDate = LibUtils.FromUnixToDateTime(Convert.ToInt64(job.Groups["creation"].Value)),
					LastModifiedDate = LibUtils.FromUnixToDateTime(Convert.ToInt64(job.Groups["lastmod"].Value)),
					FileAttributes = Convert.ToInt32(job.Groups["attr"].Value),
					Id = job.Groups["id"].Value,
					DisplayName = job.Groups["display"].Value,
					DriverDisplayName = job.Groups["driver"].Value
				};

				response.Jobs.Add(fileInfo);
			}

			return false;
		}

		/// <summary>
		/// Only the exact text 1 gives true; 0, true, an empty value and a null value all give
		/// false. Unlike the other setters, an empty value still overwrites the property.
		/// </summary>
		protected static void SetVisible(JobListResponse response, string value)
		{
			if (response == null) return;

			response.Visible = string.Equals(value, "1");
		}

		/// <summary>
		/// Expects response to be an HttpWebResponse. Status is set before headers, and headers
		/// before content, because the body parsers check Success and the print-job path needs
		/// ProcessId.
		/// </summary>
		public void SetResponse(ServerResponse Response, WebResponse response)
		{
			using (var l = _log.Section("SetResponse(r)"))
			{
				l.Write("httpResponse.ContentLength", response.ContentLength);
				HttpWebResponse httpResponse = response as HttpWebResponse;

				// Stays false unless UseContent reports that the print-job progress object now
				// owns the response.
				bool keepResponse = false;
				try
				{
					SetStatus(Response, httpResponse.StatusCode, httpResponse.StatusDescription);

					// Names and values are read by the same index, which pairs each header name
					// with its value.
					for (int i = 0; i < httpResponse.Headers.Count; i++)
						SetHeader(Response, httpResponse.Headers.Keys[i], httpResponse.Headers[i]);

					keepResponse = UseContent(Response, httpResponse);
				}
				catch
				{
					l.Write("Error");
					keepResponse = false;
					throw;
				}
				finally
				{
					// The response is closed on every path except a successful print-job hand-off,
					// including when an exception is rethrown.
					if (keepResponse)
						l.Write("KeepingResponse");
					else
						using (httpResponse)
						{
							l.Write("DisposingResponse");
							httpResponse.Close();
						}
				}
			}
		}
	}
}
