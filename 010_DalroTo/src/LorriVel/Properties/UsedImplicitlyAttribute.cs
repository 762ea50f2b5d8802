using System;

namespace DalroTo.LorriVel.Properties
{
    /// <summary>
    /// Marks a type that is used without being named in code, here created by the container.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class UsedImplicitlyAttribute : Attribute
    {
    }
}
