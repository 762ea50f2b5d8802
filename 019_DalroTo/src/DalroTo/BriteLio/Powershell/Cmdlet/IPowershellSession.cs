/*
 * Holds a session's token configuration and the service's base URI, both settable.
 */
namespace DalroTo.BriteLio.Powershell.Cmdlet;

using System;
using global::BriteLio.Transport.Models.Authentication;


public interface IPowershellSession
{
    
    public TokenConfig TokenConfig { get; set; }

    public String ServiceUriBase { get; set; }

}
