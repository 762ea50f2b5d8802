using BriteLio.Transport.Models.Resolve;

namespace BriteLio.Config.File.Editor
{
    /// <summary>
    /// Adds no members to IEditor&lt;ResolveConfig&gt;. It only gives the resolv.conf editor its
    /// own type.
    /// </summary>
    public interface IDebianResolveEditor : IEditor<ResolveConfig>
    {
    }
}
