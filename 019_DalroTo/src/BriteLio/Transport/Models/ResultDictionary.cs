using System.Collections.Generic;

namespace BriteLio.Transport.Models
{
    /// <summary>Dictionary zum speichern von key value paaren</summary>
    public class ResultDictionary : Dictionary<string, object>
    {

    }
}
