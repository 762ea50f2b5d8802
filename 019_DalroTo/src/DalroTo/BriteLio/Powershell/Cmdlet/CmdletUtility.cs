/*
 * Applies the proxy setting to an HttpClientHandler, and throws a validation exception when a
 * lookup comes back empty. An empty proxy argument falls back to Settings.Default.Proxy. The text
 * "none" leaves the handler alone, "system" and "default" pick the WebRequest proxies, and any
 * other text is used as a WebProxy address.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Net;
using System.Net.Http;
using BriteLio.Powershell.Properties;
using DalroTo.BriteLio.Powershell.Exceptions;

namespace DalroTo.BriteLio.Powershell.Cmdlet
{
  public static class CmdletUtility
  {
    public static void SetProxy(HttpClientHandler config, string proxyString)
    {
      if (string.IsNullOrEmpty(proxyString))
      {
        proxyString = Settings.Default.Proxy;
      }

      // The check runs after the fallback, so an empty setting or "none" leaves UseProxy and Proxy
      // as the handler already had them.
      if (!string.IsNullOrEmpty(proxyString) && proxyString != "none")
      {
        config.UseProxy = true;
        config.Proxy = GetProxy(proxyString);
      }
    }

    private static IWebProxy GetProxy(string proxy)
    {
      if (proxy == "system")
      {
        return WebRequest.GetSystemWebProxy();
      }
      else if (proxy == "default")
      {
        return WebRequest.DefaultWebProxy;
      }
      return new WebProxy(proxy);
    }

    /// <summary>
    /// The context string serves as both the message and the single member name of the
    /// ValidationResult.
    /// </summary>
    public static void ThrowIfNotFound<T>(T item, string context = "")
    {
      if (item == null)
      {
        throw new PsValidationException(new ValidationResult(context, Enumerable.Repeat(context, 1)), null, context, typeof(T).Name);
      }
    }

    public static void ThrowIfNotFound<T>(IEnumerable<T> item, string context = "")
    {
      // Null and empty sequences both count as not found. Here typeof(T).Name is the element type,
      // not the sequence type.
      if (item == null || !item.Any())
      {
        throw new PsValidationException(new ValidationResult(context, Enumerable.Repeat(context, 1)), null, context, typeof(T).Name);
      }
    }
  }
}
