/*
 * Converts and describes certificates by running the openssl command line on temporary files. The
 * input is written to a temp file and either converted to PEM or, for an Unknown target format,
 * first described as it stands. Conversion tries DER, then PEM, then PKCS#12, and may append the
 * private key; the resulting PEM is then described again. Describing runs openssl x509 for hashes,
 * fingerprint, names and dates, probes for an RSA or DSA key, and parses the output into a
 * CertInfo.
 */
using BriteLio.Common.Extensions;
using BriteLio.Common.Hosting;
using BriteLio.Common.Logging;
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace BriteLio.Common.Certificates
{
  public class OpenSslCertConverter : ICertificateConverter
  {
    public enum OpenSSLForm { DER, PEM }
    /// <summary>
    /// Names are passed verbatim as openssl subcommands, as OpenSSLForm names are for -inform.
    /// </summary>
    protected enum OpenSSLCommand { rsa, dsa }
    private enum L { ShellCommand, ConversionFailed, ParseOpenSslCertInfo, ParseOpenSslDate, UnsupportedFormat }

    private static readonly Regex RxPemBegin = new Regex(@"^-----BEGIN (?<section>[^-]+)-----\s*", RegexOptions.Multiline | RegexOptions.ExplicitCapture | RegexOptions.Compiled);
    private static readonly Regex RxPemEnd = new Regex(@"^-----END [^-]+-----\s*", RegexOptions.Multiline | RegexOptions.ExplicitCapture | RegexOptions.Compiled);
    /// <summary>
    /// The lazy key stops at the first ':' or '=', so 'subject=CN=x, O=y' yields key 'subject' and
    /// value 'CN=x, O=y'. Bare hash lines contain neither character and do not match.
    /// </summary>
    private static readonly Regex RxOpenSslInfos = new Regex(@"^\s*(?<key>[^:=\r\n]+?)\s*[:=]\s*(?<value>.*)$", RegexOptions.Multiline | RegexOptions.ExplicitCapture | RegexOptions.Compiled);

    private readonly IFileSystem _fs;
    private readonly ILogHandler _log;
    private readonly IShell _shell;

    public OpenSslCertConverter(IShell shell, IFileSystem fs, ILogService logsvc)
    {
      _log = logsvc.GetHandler(this);
      _fs = fs;
      _shell = shell;
    }

    /// <summary>
    /// ApplicationException propagates; any other exception is logged and becomes null, which
    /// callers treat as a failed conversion.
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
        _log.Error(new { exportFormat, e });
        return null;
      }
    }

    protected virtual ICertificate[] Convert(byte[] input, string inputPassword, bool withKey, CertificateFormat exportFormat)
    {
      using (var tempInput = _fs.MakeTempFile())
      {
        _fs.WriteAllBytes(tempInput.Path, input);
        // HasFlag also sends Pem|WithChain down the PEM branch. For Unknown, conversion runs only
        // if describing the file as PEM and as DER both fail. Any other format, such as Der,
        // returns null.
        if (exportFormat.HasFlag(CertificateFormat.Pem))
          return OpenSSLConvertToPem(tempInput.Path, inputPassword, withKey);
        else if (exportFormat == CertificateFormat.Unknown)
          return OpenSslDescribe(OpenSSLForm.PEM, tempInput.Path, inputPassword) ?? //pem
                 OpenSslDescribe(OpenSSLForm.DER, tempInput.Path, inputPassword) ?? //der
                 OpenSSLConvertToPem(tempInput.Path, inputPassword, withKey); //need to convert
        _log.Error($"UnsupportedFormat: {exportFormat}");
        return null;
      }
    }


    /// <summary>
    /// The result is described from the temp PEM output, so its Bytes hold PEM text, not the
    /// original input.
    /// </summary>
    protected virtual ICertificate[] OpenSSLConvertToPem(string importPath, string inputPassword, bool withKey)
    {
      using var tempOutput = _fs.MakeTempFile();
      var pem = OpenSSLConvertToPem(OpenSSLForm.DER, importPath, inputPassword, withKey) ?? // der
                OpenSSLConvertToPem(OpenSSLForm.PEM, importPath, inputPassword, withKey) ?? // pem
                OpenSSLConvertPfxToPem(importPath, inputPassword, withKey); // pfx
      if (pem == null)
        return null;

      _fs.WriteAllText(tempOutput.Path, pem);
      return OpenSslDescribe(OpenSSLForm.PEM, tempOutput.Path, string.Empty);
    }

    /// <summary>
    /// A missing private key is not an error: the certificate PEM is returned without it.
    /// </summary>
    protected virtual string OpenSSLConvertToPem(OpenSSLForm inform, string importPath, string inputPassword, bool withKey)
    {
      var pem = OpenSslGetCertPemString(inform, importPath, inputPassword);
      if (pem == null)
        return null;

      if (withKey)
      {
        var key = OpenSslGetPrivateKeyPemString(OpenSSLCommand.rsa, inform, importPath, inputPassword) ??
                  OpenSslGetPrivateKeyPemString(OpenSSLCommand.dsa, inform, importPath, inputPassword);
        if (key != null)
          pem += key;
      }
      return pem;
    }

    protected virtual string OpenSSLConvertPfxToPem(string importPath, string inputPassword, bool withKey)
    {
      string pem = OpenSslGetPfxPemString(importPath, inputPassword, withKey);

      return FixPemString(pem);
    }

    protected virtual string OpenSslGetPfxPemString(string importPath, string inputPassword, bool withKey)
    {
      // -nodes writes keys unencrypted and -nokeys omits them; -legacy lets OpenSSL 3 read PKCS#12
      // files that use older algorithms.
      string flag = withKey ? "-nodes" : "-nokeys";
      var result = RunWithPasswordFile(inputPassword, passin => _shell.RunCommand("openssl", "pkcs12", "-legacy", "-in", importPath, flag, "-passin", passin));
      if (!CheckResult(result))
        return null;
      return result.Output;
    }

    /// <summary>
    /// Hands the password to openssl through a temporary file ("-passin file:..."), so it does not
    /// show in the process list; the file is deleted once the command has run.
    /// </summary>
    private ShellResult RunWithPasswordFile(string password, Func<string, ShellResult> run)
    {
      using var passFile = _fs.MakeTempFile();
      _fs.WriteAllText(passFile.Path, password + "\n");
      return run($"file:{passFile.Path}");
    }

    protected virtual string OpenSslGetCertPemString(OpenSSLForm inform, string importPath, string inputPassword)
    {
      var result = RunWithPasswordFile(inputPassword, passin => _shell.RunCommand("openssl", "x509", "-inform", inform.ToString(), "-in", importPath, "-passin", passin));
      if (!CheckResult(result))
        return null;
      return result.Output;
    }
    protected virtual string OpenSslGetPrivateKeyPemString(OpenSSLCommand command, OpenSSLForm inform, string importPath, string inputPassword)
    {
      var result = RunWithPasswordFile(inputPassword, passin => _shell.RunCommand("openssl", command.ToString(), "-inform", inform.ToString(), "-in", importPath, "-passin", passin));
      if (!CheckResult(result))
        return null;
      return result.Output;
    }
    /// <summary>
    /// openssl x509 prints these fields in option order, so the output begins with the issuer hash
    /// line and then the subject hash line, which ParseOpenSslCertInfo reads by position.
    /// </summary>
    protected virtual string OpenSslGetCertInfo(OpenSSLForm inform, string infile, string inpassword)
    {
      var result = RunWithPasswordFile(inpassword, passin => _shell.RunCommand("openssl", "x509",
                                        "-inform", inform.ToString(),
                                        "-in", infile,
                                        "-passin", passin,
                                        "-noout",
                                        "-nameopt", "rfc2253,sep_comma_plus_space",
                                        "-issuer_hash",
                                        "-hash",
                                        "-fingerprint",
                                        "-subject",
                                        "-startdate",
                                        "-enddate",
                                        "-issuer"));
      if (!CheckResult(result))
        return null;
      return result.Output;
    }

    /// <summary>
    /// Moves every CERTIFICATE block to the front in its original order and puts the other blocks
    /// after it. Text outside BEGIN/END pairs, such as pkcs12 bag attributes, is dropped. Example:
    /// KEY, A, B → KEY appended; A inserted at caret 0; B inserted after A → A, B, KEY. A block
    /// with no END line runs to the end of the string.
    /// </summary>
    protected virtual string FixPemString(string pemstring)
    {
      if (pemstring == null)
        return null;
      StringBuilder sb = new StringBuilder();
      int caret = 0, nextCaret = 0;

      Match beginMatch;
      while ((beginMatch = RxPemBegin.Match(pemstring, startat: nextCaret)).Success)
      {
        Match endMatch = RxPemEnd.Match(pemstring, beginMatch.Index + beginMatch.Length);

        nextCaret = endMatch.Success
          ? endMatch.Index + endMatch.Length
          : pemstring.Length;

        string part = pemstring.Substring(beginMatch.Index, nextCaret - beginMatch.Index);

        if (beginMatch.Groups["section"].Value == "CERTIFICATE")
        {
          sb.Insert(caret, part);
          caret += part.Length;
        }
        else sb.Append(part);
      }

      return sb.ToString();
    }

    public virtual bool CheckResult(ShellResult result)
    {
      if (result.ExitCode != 0)
      {
        _log.Error(new { Message = "ShellCommandFailed", result, result.Errors });
        return false;
      }
      return true;
    }

    /// <summary>
    /// Returns null when x509 cannot read the file in this form, so callers can chain attempts with
    /// ??. The key probe only sets HasPrivateKey.
    /// </summary>
    public virtual ICertificate[] OpenSslDescribe(OpenSSLForm inform, string infile, string inpassword)
    {
      var certInfo = OpenSslGetCertInfo(inform, infile, inpassword);
      if (certInfo == null)
        return null;

      var pkeyInfo = OpenSslGetPrivateKeyPemString(OpenSSLCommand.rsa, inform, infile, inpassword) ??
                     OpenSslGetPrivateKeyPemString(OpenSSLCommand.dsa, inform, infile, inpassword);
      ICertificate cert = ParseOpenSslCertInfo(inform, _fs.ReadAllBytes(infile), certInfo, pkeyInfo);

      return new[] { cert };
    }


    public virtual ICertificate ParseOpenSslCertInfo(OpenSSLForm form, byte[] bytes, string info, string pkey)
    {
      _log.Information(new { L.ParseOpenSslCertInfo, form, Length = bytes?.Length, HasPrivateKey = pkey != null, info });

      var ret = new CertInfo
      {
        HasPrivateKey = pkey != null,
        Bytes = bytes
      };
      switch (form)
      {
        case OpenSSLForm.PEM:
          ret.Format = CertificateFormat.Pem;
          break;
        case OpenSSLForm.DER:
          ret.Format = CertificateFormat.Der;
          break;
      }
      ret.IssuerHash = "";
      ret.Hash = "";
      // rows[1] is empty for CRLF output, because splitting on both '\r' and '\n' leaves an empty
      // entry; 'X\r\nY' splits into 'X', '', 'Y', so Hash falls back to rows[2].
      var rows = info.Split(new[] { '\r', '\n' });

      if (rows.Length > 0) ret.IssuerHash = rows[0];
      if (rows.Length > 1 && !string.IsNullOrEmpty(rows[1])) ret.Hash = rows[1];
      else if (rows.Length > 2) ret.Hash = rows[2];

      foreach (Match match in RxOpenSslInfos.Matches(info))
      {
        var key = match.Groups["key"].Value;
        var val = match.Groups["value"].Value;

        // In multiline mode $ matches only before '\n', so a value can end with '\r'.
        var carriageReturnIndex = val.IndexOf('\r');
        if (carriageReturnIndex > 0)
          val = val.Remove(carriageReturnIndex, 1);

        switch (key)
        {
          case "SHA1 Fingerprint":
            // Example: 'ab:cd' becomes 'ABCD'; Deploy matches fingerprints in this exact form.
            ret.Fingerprint = val.Replace(":", "").ToUpper();
            break;
          case "subject":
            ret.Subject = val;
            break;
          case "issuer":
            ret.Issuer = val;
            break;
          case "notBefore":
            ret.ValidFrom = ParseOpenSslDate(val);
            break;
          case "notAfter":
            ret.ValidUntil = ParseOpenSslDate(val);
            break;
        }
      }
      ret.IsSelfSigned = ret.Issuer == ret.Subject && ret.Hash == ret.IssuerHash;
      return ret;
    }

    protected virtual DateTime ParseOpenSslDate(string value)
    {
      var format = "MMM d HH:mm:ss yyyy 'GMT'";
      _log.Information(new { L.ParseOpenSslDate, format, value });

      // openssl pads single-digit days with an extra space. A layout that ParseExact rejects
      // throws FormatException, which TryConvert turns into null.
      value = value.Replace("  ", " "); //double space to single for parser
      return DateTime.ParseExact(value, format, CultureInfo.InvariantCulture);
    }
  }
}
