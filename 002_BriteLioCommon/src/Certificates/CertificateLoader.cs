/*
 * Stages certificate uploads as temporary '<id>.tmpcert' files and moves them into a certificate
 * store, and writes stored certificates back out in a requested format. Import(bytes) saves the
 * bytes under an id computed by HashSha1 and then imports that file. Import(id, password) converts
 * the file into the inner format with key, then adds only the certificates the comparer does not
 * find in the store. Deploy finds a stored certificate by fingerprint, converts it if its format
 * or key presence differs, and can append its issuer chain before writing the file.
 */
using BriteLio.Common.Extensions;
using BriteLio.Common.Hosting;
using BriteLio.Common.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace BriteLio.Common.Certificates
{
  public class CertificateLoader : ICertificateLoader
  {
    private readonly IFileSystem _fs;
    private readonly ILogHandler _log;
    private readonly string _tempDir;
    private readonly CertificateFormat _innerFormat;
    public CertificateLoader(
      CertificateFormat innerFormat,
      string tempDir,
      IFileSystem fs,
      ICertificateConverter conv,
      ICertificateStore store,
      ICertificateComparer comparer,
      ILogService logsvc
    )
    {
      if (tempDir == null) throw new ArgumentNullException(nameof(tempDir));
      if (fs == null) throw new ArgumentNullException(nameof(fs));
      if (conv == null) throw new ArgumentNullException(nameof(conv));
      if (store == null) throw new ArgumentNullException(nameof(store));
      if (comparer == null) throw new ArgumentNullException(nameof(comparer));
      if (logsvc == null) throw new ArgumentNullException(nameof(logsvc));

      _fs = fs;
      _tempDir = tempDir;
      _innerFormat = innerFormat;
      _log = logsvc.GetHandler(this);

      Converter = conv;
      Comparer = comparer;
      Store = store;
    }

    public ICertificateStore Store { get; }
    public ICertificateConverter Converter { get; }
    public ICertificateComparer Comparer { get; }

    /// <summary>
    /// Identical bytes map to the same id and overwrite the same file. The import uses an empty
    /// password, so a protected upload reports Failed but stays staged for a retry with Import(id,
    /// password).
    /// </summary>
    public ICertificateImport Import(byte[] bytes)
    {
      _log.Information(new { L.Import, Length = bytes?.Length });
      string id = GetImportId(bytes);
      string importPath = GetImportPath(id);

      _fs.WriteAllBytes(importPath, bytes);
      return Import(id, string.Empty);
    }

    /// <summary>
    /// Exceptions from loading, converting or the store are logged and reported as Failed for this
    /// id instead of propagating.
    /// </summary>
    public ICertificateImport Import(string id, string password)
    {
      try
      {
        string importPath = GetImportPath(id);
        _log.Debug(new { L.Import_Start, id, importPath });

        byte[] importBytes = Load(importPath);
        if (importBytes == null)
        {
          _log.Debug(new { L.Import_NoData, importPath });
          return CertImport.Failed(id);
        }

        ICertificate[] convertedCerts = Convert(importBytes, password);
        if (convertedCerts == null || !convertedCerts.Any())
        {
          _log.Debug(new { L.Import_ConvertFailed, importPath });
          return CertImport.Failed(id);
        }

        ICertificate[] storedCerts = Store.List();

        // Matching uses the injected comparer, not references. Example: the file converts to A and
        // B and the store holds A, so dupes = [A] and new = [B].
        ICertificate[] dupeCerts = convertedCerts.Intersect(storedCerts, Comparer).ToArray();
        ICertificate[] newCerts = convertedCerts.Except(dupeCerts, Comparer).ToArray();
        _log.Debug(new { L.Import_Ready, importPath, Duplicates = dupeCerts.Length, New = newCerts.Length });

        if(newCerts.Any())
          Store.Add(newCerts);

        // A mixed import still adds its new certificates but reports Duplicate, so IsDuplicate
        // means at least one certificate was already stored.
        return dupeCerts.Any()
          ? CertImport.Duplicate(id)
          : CertImport.Success(id);
      }
      catch (Exception ex)
      {
        _log.Error(new { L.Import_Failed, ex });
        return CertImport.Failed(id);
      }
    }

    public void Delete(params string[] ids) => ids.ToList().ForEach(id => _fs.DeleteIfExists(GetImportPath(id)));

    public string[] ListUnconfirmed() => _fs.GetFiles(_tempDir, "*.tmpcert").Select(GetImportId).ToArray();

    public string Deploy(string fingerprint, string path, bool withKey, CertificateFormat format)
    {
      if (string.IsNullOrWhiteSpace(fingerprint)) throw new ArgumentNullException(nameof(fingerprint));
      if (string.IsNullOrWhiteSpace(path)) throw new ArgumentException(nameof(path));

      ICertificate[] existingCerts = Store?.List();
      ICertificate cert = existingCerts?.Where(c => c.Fingerprint == fingerprint).FirstOrDefault();
      if (cert == null)
        throw new KeyNotFoundException($"No such fingerprint {fingerprint}");

      // WithChain only drives the chain walk below, so it is cleared before the format comparison
      // and conversion.
      var certformat = format & ~CertificateFormat.WithChain;

      // Conversion uses an empty password and must yield exactly one certificate; otherwise
      // DataMisalignedException is thrown.
      if (cert.Format != certformat || (withKey != cert.HasPrivateKey))
      {
        var converted = Converter.TryConvert(cert.Bytes, string.Empty, withKey, certformat);
        if (converted == null)
          throw new DataMisalignedException("Conversion failed for cert " + fingerprint);

        if (converted.Length == 0)
          throw new DataMisalignedException("No certificates converted for cert " + fingerprint);

        if (converted.Length > 1)
          throw new DataMisalignedException("Too many certificates converted for cert " + fingerprint);


        cert = converted.Single();
      }
      byte[] ret = cert.Bytes;
      var subject = cert.Subject;

      while (
        format == (CertificateFormat.Pem | CertificateFormat.WithChain) && 
        cert != null && cert.IssuerHash != cert.Hash)
      {
        // Запихиваем цепочку сертификатов
        cert = existingCerts.SingleOrDefault(c => c.Hash == cert.IssuerHash && c.Subject == cert.Issuer);
        if (!cert.IsNullOrDefault())
        {
          if(cert?.Bytes != null)
            ret = ret.Concat(cert.Bytes).ToArray();
        }
      }

      // The returned subject is the leaf's, captured before the walk reassigned cert.
      _fs.WriteAllBytes(path, ret);
      return subject;
    }

    public X509Certificate2 DeployAndGetCertificate(string fingerprint, string path, bool withKey, CertificateFormat format)
    {
      Deploy(fingerprint, path, withKey, format);
      return new X509Certificate2(_fs.ReadAllBytes(path));
    }

    /// <summary>
    /// ListUnconfirmed depends on GetImportId(string) turning such a path back into the same id, so
    /// that Import and Delete find the file.
    /// </summary>
    protected virtual string GetImportPath(string id) => _fs.PathCombine(_tempDir, id + ".tmpcert");

    protected virtual string GetImportId(string path) => _fs.StripName(path);

    protected virtual string GetImportId(byte[] bytes) => bytes.HashSha1();

    protected virtual bool Save(string exportPath, ICertificate certOut)
    {
      _fs.WriteAllBytes(exportPath, certOut.Bytes);
      return true;
    }

    protected virtual byte[] Load(string importPath) => _fs.ReadAllBytes(importPath);

    protected virtual ICertificate[] Convert(byte[] inBytes, string inPassword) => Converter.TryConvert(inBytes, inPassword, true, _innerFormat);

    private enum L
    {
      ImportFailed,
      UnlockUnconfirmedCertificate,
      Import,
      Import_Start,
      Import_Ready,
      Import_ConvertFailed,
      Import_NoData,
      Import_Failed
    }

    private enum PemStringType
    {
      Certificate,
      RsaPrivateKey,
      PrivateKey
    }
  }

  internal class CertImport : ICertificateImport
  {
    /// <summary>
    /// Duplicate still counts as success, with IsDuplicate set; Failed clears both flags.
    /// </summary>
    public static ICertificateImport Duplicate(params string[] ids) => new CertImport(true, true, ids);

    public static ICertificateImport Failed(params string[] ids) => new CertImport(false, false, ids);

    public static ICertificateImport Success(params string[] ids) => new CertImport(true, false, ids);

    private CertImport(bool success, bool duplicate=false, params string[] ids)
    {
      IsSuccess = success;
      IsDuplicate = duplicate;
      Ids = ids;
    }

    public bool IsDuplicate { get; }

    public bool IsSuccess { get; }

    public string[] Ids { get; }
  }
}
