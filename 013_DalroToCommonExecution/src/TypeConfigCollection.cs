/*
 * An ordered string collection that adds nothing to Collection<string>.
 */
using System.Collections.ObjectModel;

namespace DalroTo.Common.Execution
{
    public class TypeConfigCollection : Collection<string>
    {
    }
}
