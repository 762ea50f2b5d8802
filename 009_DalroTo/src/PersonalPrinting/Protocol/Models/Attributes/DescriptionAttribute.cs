/*
 * Holds a text that GetDescription returns; the request classes use it for command, header and
 * parameter names.
 */
using System;

namespace DalroTo.PersonalPrinting.Protocol.Models.Attributes {
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Enum | AttributeTargets.Field | AttributeTargets.Property)]
    public class DescriptionAttribute : Attribute {
        public DescriptionAttribute(string description) {
            Description = description;
        }

        public string Description { get; private set; }
    }
}
