/*
 * A string-keyed dictionary of arbitrary values under its own type name, adding no members.
 */
using System.Collections.Generic;

namespace BriteLio.Transport.Models;

public class ResultDictionary : Dictionary<string, object> {}
