/*
 * Immutable description of one command-line option: the owning object, a Boolean setting, short
 * and full names, help text, and the callback that receives the option's string value.
 */
using System;

namespace DalroTo.Common.Execution
{
    public sealed class ArgumentOption
    {
        public ArgumentOption(object owner, bool @boolean, string shortName, string fullName, string description, Action<string> action)
        {
            Owner = owner;
            Boolean = boolean;
            ShortName = shortName;
            FullName = fullName;
            Description = description;
            Action = action;
        }

        public object Owner { get; }
        public bool Boolean { get; }
        public string FullName { get; }
        public string ShortName { get; }
        public string Description { get; }
        public Action<string> Action { get; }
    }
}
