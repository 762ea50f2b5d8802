using System.Diagnostics.CodeAnalysis;

namespace DalroTo.BriteLio.Powershell.Models
{
    /// <summary>
    /// Field names mirror the remote JSON, so the naming inspection is suppressed.
    /// </summary>
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class EzeepConfigModel
    {
        public bool HasToken;
        public string Connector;
        public string TPUid;
        public string Organization;
    }
}
