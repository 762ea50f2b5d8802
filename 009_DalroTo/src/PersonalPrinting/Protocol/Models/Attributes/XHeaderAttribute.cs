/*
 * Marks a request property as a header, named by its Description.
 */
using System;

namespace DalroTo.PersonalPrinting.Protocol.Models.Attributes {
    [AttributeUsage(AttributeTargets.Property)]
    public class XHeaderAttribute : Attribute { }
}
