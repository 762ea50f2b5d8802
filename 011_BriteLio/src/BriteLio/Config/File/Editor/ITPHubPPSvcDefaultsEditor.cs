using BriteLio.Transport.Models.PersonalPrinting;

namespace BriteLio.Config.File.Editor
{
    /// <summary>
    /// Adds no members to IEditor&lt;FollowMeConfig&gt;.
    /// </summary>
    public interface ITPHubPPSvcDefaultsEditor : IEditor<FollowMeConfig>
    {
    }
}
