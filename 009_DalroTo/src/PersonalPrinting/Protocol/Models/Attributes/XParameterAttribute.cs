/*
 * Marks a request property as a parameter, named by its Description.
 */
using System;

namespace DalroTo.PersonalPrinting.Protocol.Models.Attributes {
    [AttributeUsage(AttributeTargets.Property)]
    public class XParameterAttribute : Attribute { }
}
