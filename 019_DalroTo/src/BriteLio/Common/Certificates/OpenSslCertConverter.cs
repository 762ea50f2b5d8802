/*
 * Converts or describes certificate bytes by writing them to temp files, running the openssl
 * command line through IShell and parsing its text output into ICertificate objects. TryConvert is
 * the entry point. Convert picks a path from the requested format; the PEM path tries x509 as DER,
 * then x509 as PEM, then pkcs12, and describes the resulting PEM again to fill in hashes, names,
 * fingerprint and dates. A non-zero exit code turns each openssl step into null, so the next
 * fallback can run.
 */
using BriteLio.Common.Hosting;
using BriteLio.Common.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace BriteLio.Common.Certificates
{
	internal class OpenSslCertConverter : ICertificateConverter
	{
		private readonly IFileSystem _fs;
		private readonly ILogHandler _log;
		private readonly IShell _shell;

		private enum L
		{
			ShellCommand,
			ConversionFailed,
			ParseOpenSslCertInfo,
			ParseOpenSslDate,
			UnsupportedFormat
		}

		/// <summary>
		/// Captures the header label, for example CERTIFICATE from -----BEGIN CERTIFICATE-----; the
		/// trailing \s* also consumes the line break, so the sliced sections stay contiguous.
		/// </summary>
		private static readonly Regex RxPemBegin = new Regex(@"^-----BEGIN (?<section>[^-]+)-----\s*", RegexOptions.Compiled | RegexOptions.ExplicitCapture | RegexOptions.Multiline);
		private static readonly Regex RxPemEnd = new Regex(@"^-----END [^-]+-----\s*", RegexOptions.Compiled | RegexOptions.ExplicitCapture | RegexOptions.Multiline);
		/// <summary>
		/// Takes a trimmed key before the first ':' or '=' and the rest of the line as the value;
		/// '.' still matches '\r', so CRLF output leaves a trailing carriage return in the value.
		/// </summary>
		private static readonly Regex RxOpenSslInfos = new Regex(@"^\s*(?<key>[^:=\r\n]+?)\s*[:=]\s*(?<value>.*)$", RegexOptions.Compiled | RegexOptions.ExplicitCapture | RegexOptions.Multiline);

		public OpenSslCertConverter(IShell shell, IFileSystem fs, ILogService logsvc)
		{
			_log = logsvc.GetHandler<OpenSslCertConverter>(this);
			_fs = fs;
			_shell = shell;
		}

		/// <summary>
		/// Names are passed verbatim through ToString as openssl's -inform argument, so they must
		/// stay spelled DER and PEM.
		/// </summary>
		public enum OpenSSLForm
		{
			DER,
			PEM
		}

		/// <summary>
		/// Used verbatim as the openssl subcommand name, so the lower-case spelling matters.
		/// </summary>
		protected enum OpenSSLCommand
		{
			rsa,
			dsa
		}

		/// <summary>
		/// ApplicationException propagates to the caller; any other failure, including a date that
		/// fails to parse, is logged and yields null.
		/// </summary>
		public ICertificate[] TryConvert(byte[] input, string inputPassword, bool exportWithKey, CertificateFormat exportFormat)
		{
			try
			{
				return Convert(input, inputPassword, exportWithKey, exportFormat);
			}
			catch (ApplicationException)
			{
				throw;
			}
			catch (Exception e)
			{
				_log.Error(new { exportFormat, exception = e });
				return null;
			}
		}

		protected virtual ICertificate[] Convert(byte[] input, string inputPassword, bool withKey, CertificateFormat exportFormat)
		{
			using (var tempfile = _fs.MakeTempFile())
			{
				_fs.WriteAllBytes(tempfile.Path, input);
				// Any requested format that includes the Pem flag is converted to PEM.
				if (exportFormat.HasFlag(CertificateFormat.Pem))
				{
					return OpenSSLConvertToPem(tempfile.Path, inputPassword, withKey);
				}
				else if (exportFormat == 0)
				{
					// A zero format means the input is described as it is: first as PEM, then as
					// DER, and it is converted (for example from PFX) only if neither x509 read
					// succeeds.
					return OpenSslDescribe(OpenSSLForm.PEM, tempfile.Path, inputPassword)
						?? OpenSslDescribe(OpenSSLForm.DER, tempfile.Path, inputPassword)
						?? OpenSSLConvertToPem(tempfile.Path, inputPassword, withKey);
				}
				else
				{
					_log.Error($"UnsupportedFormat: {exportFormat}");
					return null;
				}
			}
		}

		#region OpenSSL functionality

		/// <summary>
		/// Returns null when no source form yields PEM. Otherwise the combined PEM is written to a
		/// second temp file and described as PEM, so the returned certificate's Bytes hold that PEM
		/// text, not the original input.
		/// </summary>
		protected virtual ICertificate[] OpenSSLConvertToPem(string importPath, string inputPassword, bool withKey)
		{
			using (var tempfile = _fs.MakeTempFile())
			{
				// can be DER or PEM: "openssl x509 [-inform DER] < '7E71E115-C0FC-11DF-985D-EF52DBD0C25C.DER' > '7E71E115-C0FC-11DF-985D-EF52DBD0C25C.cert'"					
				var pemstring = OpenSSLConvertToPem(OpenSSLForm.DER, importPath, inputPassword, withKey)
				?? OpenSSLConvertToPem(OpenSSLForm.PEM, importPath, inputPassword, withKey)
				?? OpenSSLConvertPfxToPem(importPath, inputPassword, withKey);

				if (pemstring == null)
					return null;

				_fs.WriteAllText(tempfile.Path, pemstring);
				return OpenSslDescribe(OpenSSLForm.PEM, tempfile.Path, string.Empty);
			}
		}

		/// <summary>
		/// Returns the x509 PEM output, with a private key block appended when withKey is set and
		/// either the rsa or the dsa read succeeds; a missing key does not fail the conversion.
		/// </summary>
		protected virtual string OpenSSLConvertToPem(OpenSSLForm inform, string importPath, string inputPassword, bool withKey)
		{
			var result = OpenSslGetCertPemString(inform, importPath, inputPassword);

			if (result == null)
				return null;

			// "openssl rsa [-inform DER|PEM] < '7E71E115-C0FC-11DF-985D-EF52DBD0C25C.DER' > '7E71E115-C0FC-11DF-985D-EF52DBD0C25C.key'"
			if (withKey)
			{
				var key = OpenSslGetPrivateKeyPemString(OpenSSLCommand.rsa, inform, importPath, inputPassword) ?? OpenSslGetPrivateKeyPemString(OpenSSLCommand.dsa, inform, importPath, inputPassword);
				if (key != null)
					result += key;
			}

			return result;
		}

		protected virtual string OpenSSLConvertPfxToPem(string importPath, string inputPassword, bool withKey)
		{
			// "openssl pkcs12 -in '7E71E115-C0FC-11DF-985D-EF52DBD0C25C.PFX' -nodes -nokeys -passin 'pass:PASSWORD'" > '7E71E115-C0FC-11DF-985D-EF52DBD0C25C.cert.pem'"
			var pem = OpenSslGetPfxPemString(importPath, inputPassword, withKey);
			// FixPemString moves the certificate blocks first and drops any text outside the
			// BEGIN/END blocks.
			return FixPemString(pem);
		}

		protected virtual string OpenSslGetPfxPemString(string importPath, string inputPassword, bool withKey)
		{
			var keyMode = withKey ? "-nodes" : "-nokeys";

			// -nodes outputs the private key unencrypted; -nokeys omits keys entirely. The
			// password is passed through a temporary file.
			var result = RunWithPasswordFile(inputPassword, passin => _shell.RunCommand("openssl", "pkcs12", "-legacy", "-in", importPath, keyMode, "-passin", passin));

			if (!CheckResult(result))
				return null;

			return result.Output;
		}

		/// <summary>
		/// Hands the password to openssl through a temporary file ("-passin file:..."), so it does
		/// not show in the process list; the file is deleted once the command has run.
		/// </summary>
		private ShellResult RunWithPasswordFile(string password, Func<string, ShellResult> run)
		{
			using (var passfile = _fs.MakeTempFile())
			{
				_fs.WriteAllText(passfile.Path, password + "\n");
				return run($"file:{passfile.Path}");
			}
		}

		protected virtual string OpenSslGetCertPemString(OpenSSLForm inform, string importPath, string inputPassword)
		{
			// "openssl x509 -inform DER -in 7E71E115-C0FC-11DF-985D-EF52DBD0C25C.DER"
			var result = RunWithPasswordFile(inputPassword, passin => _shell.RunCommand("openssl", "x509", "-inform", inform.ToString(), "-in", importPath, "-passin", passin));

			if (!CheckResult(result))
				return null;

			return result.Output;
		}

		protected virtual string OpenSslGetPrivateKeyPemString(OpenSSLCommand command, OpenSSLForm inform, string importPath, string inputPassword)
		{
			// "openssl rsa -inform DER -in 7E71E115-C0FC-11DF-985D-EF52DBD0C25C.DER"
			var result = RunWithPasswordFile(inputPassword, passin => _shell.RunCommand("openssl", command.ToString(), "-inform", inform.ToString(), "-in", importPath, "-passin", passin));

			if (!CheckResult(result))
				return null;

			return result.Output;
		}

		/// <summary>
		/// ParseOpenSslCertInfo reads the first output line as the issuer hash and the next one as
		/// the subject hash, so -issuer_hash and -hash must stay first; -nameopt fixes the name
		/// format that the self-signed check compares.
		/// </summary>
		protected virtual string OpenSslGetCertInfo(OpenSSLForm inform, string infile, string inpassword)
		{
			//issuer_hash=openssl x509 -noout -issuer_hash -inform DER -in infile
			//hash=openssl x509 -noout -hash -inform DER -in infile
			//fingerprint=openssl x509 -noout -fingerprint -inform DER -in infile
			//subject=openssl x509 -noout -subject -inform DER -in infile
			//startdate=openssl x509 -noout -startdate -inform DER -in infile
			//enddate=openssl x509 -noout -enddate -inform DER -in infile
			//issuer=openssl x509 -noout -issuer -inform DER -in infile

			var result = RunWithPasswordFile(inpassword, passin => _shell.RunCommand("openssl", "x509", "-inform", inform.ToString(), "-in", infile, "-passin", passin
				, "-noout", "-nameopt", "rfc2253,sep_comma_plus_space", "-issuer_hash", "-hash", "-fingerprint", "-subject", "-startdate", "-enddate", "-issuer"));

			if (!CheckResult(result))
				return null;

			return result.Output;
		}

		/// <summary>
		/// Rebuilds the text with every CERTIFICATE block first, in its original order, followed by
		/// the other blocks in theirs, and drops anything outside the blocks; for example KEY, CERT
		/// A, CERT B becomes CERT A, CERT B, KEY.
		/// </summary>
		protected virtual string FixPemString(string pemstring)
		{
			// insert "public certificate" sections at top
			if (pemstring == null) return null;
			var builder = new StringBuilder();
			int insertIndex = 0;
			int begin = 0;

			Match start;
			while ((start = RxPemBegin.Match(pemstring, begin)).Success)
			{
				var end = RxPemEnd.Match(pemstring, start.Index + start.Length);
				// Without a matching END, the section runs to the end of the text, and the next
				// BEGIN search from there fails, which ends the loop.
				begin = end.Success ? end.Index + end.Length : pemstring.Length;

				var section = pemstring.Substring(start.Index, begin - start.Index);

				if (start.Groups["section"].Value == "CERTIFICATE")
				{
					// insertIndex marks the end of the certificates placed so far, so each new
					// certificate lands after the earlier ones but before every other block.
					builder.Insert(insertIndex, section);
					insertIndex += section.Length;
				}
				else
					builder.Append(section);
			}
			return builder.ToString();
		}

		/// <summary>
		/// Only the exit code decides success; the failed result and its error output are logged.
		/// </summary>
		public virtual bool CheckResult(ShellResult result)
		{
			if (result.ExitCode != 0)
			{
				_log.Error(new { message = "ShellCommandFailed", result, errors = result.Errors });
				return false;
			}

			return true;
		}

		// http://stackoverflow.com/questions/14951378/how-to-parse-openssl-x509-enddate-output-in-c-sharp
		public virtual ICertificate[] OpenSslDescribe(OpenSSLForm inform, string infile, string inpassword)
		{
			// Returns null if openssl cannot read the file as a certificate in this form;
			// otherwise returns one certificate whose Bytes are the raw file, with HasPrivateKey
			// telling whether an rsa or dsa key read succeeded.
			var info = OpenSslGetCertInfo(inform, infile, inpassword);
			if (info == null)
				return null;

			var key = OpenSslGetPrivateKeyPemString(OpenSSLCommand.rsa, inform, infile, inpassword) ?? OpenSslGetPrivateKeyPemString(OpenSSLCommand.dsa, inform, infile, inpassword);

			var cert = ParseOpenSslCertInfo(inform, _fs.ReadAllBytes(infile), info, key);
			return new[] { cert };
		}

		public virtual ICertificate ParseOpenSslCertInfo(OpenSSLForm form, byte[] bytes, string info, string pkey)
		{
			_log.Information(new { L = L.ParseOpenSslCertInfo, form, length = bytes?.Length, hasPrivateKey = pkey != null, info });

			var cert = new CertInfo
			{
				HasPrivateKey = pkey != null,
				Bytes = bytes,
			};

			switch (form)
			{
				case OpenSSLForm.DER:
					cert.Format = CertificateFormat.Der;
					break;

				case OpenSSLForm.PEM:
					cert.Format = CertificateFormat.Pem;
					break;
			}

			cert.IssuerHash = "";
			cert.Hash = "";

			// Splitting on '\r' and '\n' separately turns CRLF into an empty entry: "h1\r\nh2"
			// gives [h1, "", h2], so the hash then comes from index 2, and from index 1 for
			// LF-only output.
			var parts = info.Split(new[] { '\r', '\n' });
			if (parts.Length > 0)
				cert.IssuerHash = parts[0];
			if (parts.Length > 1 && !string.IsNullOrEmpty(parts[1]))
				cert.Hash = parts[1];
			else if (parts.Length > 2)
				cert.Hash = parts[2];

			var infoMatches = RxOpenSslInfos.Matches(info);

			foreach (Match m in infoMatches)
			{
				var key = m.Groups["key"].Value;
				var value = m.Groups["value"].Value;
				var retidx = value.IndexOf('\r');
				if (retidx > 0)
					value = value.Remove(retidx, 1);

				switch (key)
				{
					case "SHA1 Fingerprint":
						// Colons are removed and letters upper-cased, so ab:cd:01 becomes ABCD01.
						cert.Fingerprint = value.Replace(":", "").ToUpper();
						break;
					case "subject":
						cert.Subject = value;
						break;
					case "issuer":
						cert.Issuer = value;
						break;
					case "notBefore":
						cert.ValidFrom = ParseOpenSslDate(value);
						break;
					case "notAfter":
						cert.ValidUntil = ParseOpenSslDate(value);
						break;
				}
			}

			// Counts as self-signed only when the issuer and subject strings match exactly and the
			// subject hash equals the issuer hash; if neither name was found, both are null and
			// compare equal.
			cert.IsSelfSigned = cert.Issuer == cert.Subject && cert.Hash == cert.IssuerHash;

			return cert;
		}

		/// <summary>
		/// Double spaces, such as those left by a space-padded single-digit day, are collapsed so
		/// the single d in the format matches. GMT is matched as literal text, so no time-zone
		/// conversion happens. A mismatch throws FormatException, which TryConvert logs.
		/// </summary>
		protected virtual DateTime ParseOpenSslDate(string value)
		{
			var format = "MMM d HH:mm:ss yyyy 'GMT'";
			_log.Information(new { L = L.ParseOpenSslDate, format, value });
			value = value.Replace("  ", " ");
			return DateTime.ParseExact(value, format, CultureInfo.InvariantCulture);
		}
		#endregion OpenSSL functionality
	}
}
