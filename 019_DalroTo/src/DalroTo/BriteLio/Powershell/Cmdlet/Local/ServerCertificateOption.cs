/*
 * Two certificate choices held in 16 bits: DeclineIfUntrusted 0, AcceptAlways 1.
 */
namespace DalroTo.BriteLio.Powershell.Cmdlet.Local;

public enum ServerCertificateOption : ushort {
    DeclineIfUntrusted,
    AcceptAlways
}
