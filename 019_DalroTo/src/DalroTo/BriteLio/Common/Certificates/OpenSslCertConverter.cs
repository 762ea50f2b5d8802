/*
 * Reads certificates by running the openssl command-line tool through the injected shell. Input
 * bytes go to a temp file. Convert either turns them into PEM (trying a DER certificate, a PEM
 * certificate, then PKCS#12) or, for CertificateFormat.Any, first tries to describe the file as it
 * is. Describing runs openssl x509 with -noout info options plus an rsa/dsa key probe, and
 * ParseOpenSslCertInfo builds a CertInfo from that text. A nonzero exit code makes a step return
 * null, so the next fallback runs.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http.Headers;
using System.Numerics;
using System.Text;
using System.Text.RegularExpressions;
using DalroTo.BriteLio.Common.Attribute.Security;
using DalroTo.BriteLio.Common.Extensions;
using DalroTo.BriteLio.Common.Hosting;
using DalroTo.BriteLio.Common.Logging;

namespace DalroTo.BriteLio.Common.Certificates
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
            UnsupportedFormat,
        }

        /// <summary>
        /// RxPemBegin captures the label of a BEGIN line and RxPemEnd matches any END line. Both
        /// also consume trailing whitespace, so a cut-out section keeps its line break.
        /// </summary>
        private static readonly Regex RxPemBegin = new Regex(@"^-----BEGIN (?<section>[^-]+)-----\s*", RegexOptions.Multiline | RegexOptions.ExplicitCapture | RegexOptions.Compiled);
        private static readonly Regex RxPemEnd = new Regex(@"^-----END [^-]+-----\s*", RegexOptions.Multiline | RegexOptions.ExplicitCapture | RegexOptions.Compiled);
        /// <summary>
        /// Matches key/value lines such as subject=... or notAfter=.... The key stops at the first
        /// ':' or '=', so 'subject=CN=x' gives the key 'subject' and the value 'CN=x'. Lines
        /// without a separator, such as the bare hash lines, don't match.
        /// </summary>
        private static readonly Regex RxOpenSslInfos = new Regex(@"^\s*(?<key>[^:=\r\n]+?)\s*[:=]\s*(?<value>.*)$", RegexOptions.Multiline | RegexOptions.ExplicitCapture | RegexOptions.Compiled);

        protected enum OpenSSLCommand { rsa, dsa}
        protected enum OpenSSLForm { DER, PEM}

        public OpenSslCertConverter(IShell shell, IFileSystem fs, ILogService logsvc)
        {
            _log = logsvc.GetHandler<OpenSslCertConverter>(this);
            _fs = fs;
            _shell = shell;
        }

        /// <summary>
        /// Never throws: any exception from conversion is logged with the format and turned into
        /// null, which the stores treat as no certificate.
        /// </summary>
        public ICertificate[] TryConvert(byte[] input, string inputPassword, bool exportWithKey, CertificateFormat exportFormat)
        {
            try
            {
                return Convert(input, inputPassword, exportWithKey, exportFormat);
            }
            catch(Exception ex)
            {
                _log.Write(L.ConversionFailed, new { format = exportFormat, ex = ex });
                return null;
            }
        }

        protected virtual ICertificate[] Convert(byte[] input, string inputPassword, bool withKey, CertificateFormat exportFormat)
        {
            using(ITempFile tfile = _fs.MakeTempFile())
            {
                _fs.WriteAllBytes(tfile.Path, input);
                // The Pem flag is checked before Any, and any other format is logged and gives
                // null. For Any, the file is described as PEM, then as DER, and only if both fail
                // is it converted to PEM first.
                if(exportFormat.HasFlag(CertificateFormat.Pem))
                {
                    return OpenSSLConvertToPem(tfile.Path, inputPassword, withKey);
                }
                else if(CertificateFormat.Any == exportFormat)
                {
                    return OpenSslDescribe(OpenSSLForm.PEM, tfile.Path, inputPassword) ?? OpenSslDescribe(OpenSSLForm.DER, tfile.Path, inputPassword) ?? OpenSSLConvertToPem(tfile.Path, inputPassword, withKey);
                }
                else
                {
                    _log.Write(L.UnsupportedFormat, exportFormat);
                    return null;
                }
            }
        }

        protected virtual ICertificate[] OpenSSLConvertToPem(string importPath, string inputPassword, bool withKey)
        {
            using(ITempFile tfile = _fs.MakeTempFile())
            {
                // Tries the input as a DER certificate, then a PEM certificate, then PKCS#12. The
                // resulting PEM goes to a second temp file and is described with an empty
                // password.
                string pem = OpenSSLConvertToPem(OpenSSLForm.DER, importPath, inputPassword, withKey) 
                    ?? OpenSSLConvertToPem(OpenSSLForm.PEM, importPath, inputPassword, withKey)
                    ?? OpenSSLConvertPfxToPem(importPath, inputPassword, withKey);
                if(pem == null)
                {
                    return null;
                }
                _fs.WriteAllText(tfile.Path, pem);
                return OpenSslDescribe(OpenSSLForm.PEM, tfile.Path, string.Empty);
            }
        }

        protected virtual string OpenSSLConvertToPem(OpenSSLForm inform, string importPath, string inputPassword, bool withKey)
        {
            string certPem = OpenSslGetCertPemString(inform, importPath, inputPassword);
            if(certPem == null)
            {
                return null;
            }
            // With withKey, an RSA key is tried first and a DSA key second. A key that is found is
            // appended after the certificate, and a missing key is not an error.
            if(withKey)
            {
                string pkeyPem = OpenSslGetPrivateKeyPemString(OpenSSLCommand.rsa, inform, importPath, inputPassword) ?? OpenSslGetPrivateKeyPemString(OpenSSLCommand.dsa, inform, importPath, inputPassword);
                if(pkeyPem != null)
                {
                    certPem += pkeyPem;
                }
            }
            return certPem;
        }

        /// <summary>
        /// FixPemString reorders the pkcs12 output so that certificate blocks come first.
        /// </summary>
        protected virtual string OpenSSLConvertPfxToPem(string importPath, string inputPassword, bool withKey)
        {
            string pkeyPem = OpenSslGetPfxPemString(importPath, inputPassword, withKey);
            return FixPemString(pkeyPem);
        }

        protected virtual string OpenSslGetPfxPemString(string importPath, string inputPassword, bool withKey)
        {
            // -nodes writes keys unencrypted; -nokeys leaves them out.
            string withkeys = withKey ? "-nodes" : "-nokeys";
            var result = RunWithPasswordFile(inputPassword, passin => _shell.RunCommand("openssl", "pkcs12", "-in", importPath, withkeys, "-passin", passin));
            if(!CheckResult(result))
            {
                return null;
            }
            return result.Output;
        }

        /// <summary>
        /// Hands the password to openssl through a temporary file ("-passin file:..."), so it does
        /// not show in the process list; the file is deleted once the command has run.
        /// </summary>
        private ShellResult RunWithPasswordFile(string password, Func<string, ShellResult> run)
        {
            using(ITempFile passFile = _fs.MakeTempFile())
            {
                // A null password becomes just the newline, because string concatenation treats
                // null as empty.
                _fs.WriteAllText(passFile.Path, password + "\n");
                return run($"file:{passFile.Path}");
            }
        }

        protected virtual string OpenSslGetCertPemString(OpenSSLForm inform, string importPath, string inputPassword)
        {
            var result = RunWithPasswordFile(inputPassword, passin => _shell.RunCommand("openssl", "x509", "-inform", inform.ToString(), "-in", importPath, "-passin", passin));
            if(!CheckResult(result))
            {
                return null;
            }
            return result.Output;
        }

        protected virtual string OpenSslGetPrivateKeyPemString(OpenSSLCommand command, OpenSSLForm inform, string importPath, string inputPassword)
        {
            var result = RunWithPasswordFile(inputPassword, passin => _shell.RunCommand("openssl", command.ToString(), "-inform", inform.ToString(), "-in", importPath, "-passin", passin));
            if(!CheckResult(result))
            {
                return null;
            }
            return result.Output;
        }

        protected virtual string OpenSslGetCertInfo(OpenSSLForm inform, string infile, string inpassword)
        {
            // -nameopt rfc2253 with comma-space separators fixes how subject and issuer are
            // printed, so the two strings can be compared for IsSelfSigned. ParseOpenSslCertInfo
            // reads the opening lines of this output as the hashes.
            var cmd = RunWithPasswordFile(inpassword, passin => _shell.RunCommand("openssl", "x509", "-inform", inform.ToString(), "-in", infile, "-passin", passin, "-noout", "-nameopt", "rfc2253,sep_comma_plus_space", "-issuer_hash", "-hash", "-fingerprint", "-subject", "-startdate", "-enddate", "-issuer"));
            if(!CheckResult(cmd))
            {
                return null;
            }
            return cmd.Output;
        }

        /// <summary>
        /// Rebuilds the text from its BEGIN/END sections. CERTIFICATE sections are inserted at the
        /// front in their original order, all other sections are appended after them, and text
        /// outside any section is dropped. Example: KEY, CERT A, CERT B becomes CERT A, CERT B,
        /// KEY. A BEGIN with no END takes the rest of the string.
        /// </summary>
        protected virtual string FixPemString(string pemstring)
        {
            if(pemstring == null)
            {
                return null;
            }
            var sb = new StringBuilder();
            int insertPos = 0;
            int inpos = 0;
            Match match;
            while(((match = RxPemBegin.Match(pemstring, inpos)).Success))
            {
                Match match2 = RxPemEnd.Match(pemstring, match.Index + match.Length);
                inpos = match2.Success ? match2.Index + match2.Length : pemstring.Length;
                string section = pemstring.Substring(match.Index, inpos - match.Index);
                if(match.Groups["section"].Value == "CERTIFICATE")
                {
                    sb.Insert(insertPos, section);
                    insertPos += section.Length;
                }
                else
                {
                    sb.Append(section);
                }
            }
            return sb.ToString();
        }

        [PublicAPI]
        public virtual bool CheckResult(ShellResult result)
        {
            // Any nonzero exit code is logged with the shell's error output and counts as failure;
            // the output text itself is not inspected.
            if(result.ExitCode != 0)
            {
                _log.Write(L.ShellCommand, new { result, err = result.Errors });
                return false;
            }
            return true;
        }

        protected virtual ICertificate[] OpenSslDescribe(OpenSSLForm inform, string infile, string inpassword)
        {
            string certInfo = OpenSslGetCertInfo(inform, infile, inpassword);
            if(certInfo == null)
            {
                return null;
            }

            // The key probe only sets HasPrivateKey; the key text is not stored, and Bytes holds
            // the whole input file.
            string pkey = OpenSslGetPrivateKeyPemString(OpenSSLCommand.rsa, inform, infile, inpassword) ?? OpenSslGetPrivateKeyPemString(OpenSSLCommand.dsa, inform, infile, inpassword);
            ICertificate cert = ParseOpenSslCertInfo(inform, _fs.ReadAllBytes(infile), certInfo, pkey);
            return new ICertificate[] { cert };
        }

        protected virtual ICertificate ParseOpenSslCertInfo(OpenSSLForm form, byte[] bytes, string info, string pkey)
        {
            _log.Write(L.ParseOpenSslCertInfo, new { form, bytes = bytes?.Length, hasKey = pkey != null, info });
            CertInfo ret = new CertInfo()
            {
                HasPrivateKey = pkey != null,
                Bytes = bytes,
                IssuerHash = "",
                Hash = "",
            };
            if(form == OpenSSLForm.DER)
            {
                ret.Format = CertificateFormat.Der;
            }
            else if(form == OpenSSLForm.PEM)
            {
                ret.Format = CertificateFormat.Pem;
            }
            // The first line is read as the issuer hash. Splitting on both CR and LF leaves an
            // empty entry between the two characters of CRLF. For LF output the hash is entry 1,
            // and when entry 1 is empty it is taken from entry 2; for example, 'X\r\nY' splits
            // into 'X', '', 'Y'.
            string[] hashes = info.Split(new[] { '\r', '\n' });
            if(hashes.Length > 0)
            {
                ret.IssuerHash = hashes[0];
            }
            if(hashes.Length > 1 && !string.IsNullOrEmpty(hashes[1]))
            {
                ret.Hash = hashes[1];
            }
            else if(hashes.Length > 2)
            {
                ret.Hash = hashes[2];
            }
            foreach(Match match in RxOpenSslInfos.Matches(info))
            {
                string key = match.Groups["key"].Value;
                string value = match.Groups["value"].Value;
                // With Multiline, '$' matches before LF, so a CRLF line leaves a trailing CR in
                // the value; the first CR found after position 0 is removed.
                int i = value.IndexOf('\r');
                if(i > 0)
                {
                    value = value.Remove(i, 1);
                }
                switch(key)
                {
                    case "SHA1 Fingerprint":
                        // Colons are removed and letters uppercased, so 'ab:cd' becomes 'ABCD',
                        // the form the flat directory store uses as a file name.
                        ret.Fingerprint = value.Replace(":", "").ToUpper();
                        break;
                    case "subject":
                        ret.Subject = value;
                        break;
                    case "issuer":
                        ret.Issuer = value;
                        break;
                    case "notBefore":
                        ret.ValidFrom = ParseOpenSslDate(value);
                        break;
                    case "notAfter":
                        ret.ValidUntil = ParseOpenSslDate(value);
                        break;
                }
            }
            // Self-signed requires the subject to equal the issuer and the subject hash to equal
            // the issuer hash.
            ret.IsSelfSigned = ret.Issuer == ret.Subject && ret.Hash == ret.IssuerHash;
            return ret;
        }

        protected virtual DateTime ParseOpenSslDate(string value)
        {
            const string format = "MMM d HH:mm:ss yyyy 'GMT'";
            _log.Write(L.ParseOpenSslDate, new { format, value });
            // Collapsing double spaces lets the single 'd' in the format match a one-digit day
            // printed with an extra pad space, as well as a two-digit day. Parsing uses the
            // invariant culture, and a value in any other shape throws, which TryConvert turns
            // into null.
            value = value.Replace("  ", " ");
            return DateTime.ParseExact(value, format, CultureInfo.InvariantCulture);
        }
    }

}
