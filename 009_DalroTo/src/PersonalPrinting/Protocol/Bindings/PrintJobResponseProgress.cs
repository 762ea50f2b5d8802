/*
 * Reads the body of a running print job one line at a time and exposes the lines as progress
 * values. The class is its own enumerator and enumerable, so a foreach pulls lines lazily through
 * MoveNext. It can be walked only once, because GetEnumerator returns this and Reset throws. Lines
 * holding a colon are treated as late headers and passed to the binding's SetHeader, which updates
 * the shared PrintJobResponse; an empty line, the end of the stream or an IOException marks the
 * job Finished. Dispose closes the reader and the HTTP response.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using DalroTo.Common.Logging;
using DalroTo.PersonalPrinting.Protocol.Models.Exceptions;
using DalroTo.PersonalPrinting.Protocol.Models.Responses;

namespace DalroTo.PersonalPrinting.Protocol.Bindings
{
	public class PrintJobResponseProgress : IEnumerator<string>, IDisposable, System.Collections.IEnumerator, IEnumerable<string>, System.Collections.IEnumerable
	{
		private readonly ConvenientLogger _log;
		private readonly PPResponseBinding _binding;
		/// <summary>
		/// Dispose counter; Interlocked.Increment lets only the first caller reach the closing
		/// code.
		/// </summary>
		private int _dispose;
		private readonly StreamReader _reader;
		private readonly PrintJobResponse _response;
		private readonly HttpWebResponse _httpResponse;

		public PrintJobResponseProgress(PrintJobResponse response, HttpWebResponse httpResponse, PPResponseBinding binding, Stream stream, Encoding encoding, ILog log)
		{
			if (response == null) throw new ArgumentNullException("response");
			if (httpResponse == null) throw new ArgumentNullException("httpResponse");
			if(binding == null) throw new ArgumentNullException("binding");
			if (stream == null) throw new ArgumentNullException("stream");

			_log = ConvenientLogger.CreateFor<PrintJobResponseProgress>(log, this);

			_response = response;
			_httpResponse = httpResponse;
			_binding = binding;
			_reader = new StreamReader(stream, encoding);
		}

		/// <summary>
		/// Returns false as soon as Finished is set, so MoveNext after the end reads nothing more.
		/// Other exceptions are recorded through SetError as a ClientRequestException and also end
		/// the enumeration.
		/// </summary>
		private bool Progress()
		{
			using (var f = _log.Section("AwaitProgressCallback"))
			{
				if (_response.Finished)
				{
					return false;
				}

				try
				{
					string progressLine;
					try
					{
						progressLine = _reader.EndOfStream ? null : _reader.ReadLine();
					}
					catch (IOException iox)
					{
						f.Write("IOException", iox);
						progressLine = null; // maybe finishing was the IOException --> Mono is strange!
					}

					if (string.IsNullOrEmpty(progressLine))
					{
						f.Write("Finished", progressLine);
						_response.Finished = true;
						return false;
					}
					// Check Progress Even if to print Filename
					if (progressLine.Contains(":"))
					{
						// This should be the FMP_PROGRESS trailer!
						f.Write("FakeTrailerHeader", progressLine);
						// For a line such as X-FMP-Return: 0, the value reaches SetReturn. Current
						// is not updated, yet MoveNext still returns true, so a consumer sees the
						// previous progress value again.
						HandleFakeTrailerHeader(progressLine);
					}
					else
					{
						f.Write("Progress", progressLine);
						Current = progressLine;
					}

					return true;
				}
				catch (Exception x)
				{
					f.Write("Exception", x);
					_binding.SetError(_response, new ClientRequestException("An exception was thrown while awaiting progress", x));
					_response.Finished = true;
					return false;
				}
			}
		}

		private void HandleFakeTrailerHeader(string progressLine)
		{
			using (var l = _log.Section("HandleFakeTrailerHeader"))
			{
				l.Write("progressLine", progressLine);

				// Splits at the first colon only, so the value may itself contain colons.
				int split = progressLine.IndexOf(':');
				string name = progressLine.Substring(0, split).Trim();
				string value = progressLine.Substring(split + 1).Trim();

				_binding.SetHeader(_response, name, value);
			}
		}

		public string Current { get; private set; }
		object System.Collections.IEnumerator.Current { get { return Current; } }
		public bool MoveNext() { return Progress(); }
		public void Reset() { throw new NotImplementedException(); }
		public IEnumerator<string> GetEnumerator() { return this; }
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
		public void Dispose() { Dispose(true); }

		protected virtual void Dispose(bool disposingcall)
		{
			using (var d = _log.Section("Dispose"))
			{
				if (disposingcall && 1 == Interlocked.Increment(ref _dispose))
				{
					try	
					{
						d.Write("Disposing");
						using (_httpResponse)
						using (_reader)
						{
							_reader.Close();
							_httpResponse.Close();
						}
						d.Write("Disposed");
					}
					catch
					{
						d.Write("Error");
					}
				}
			}
		}
	}
}
