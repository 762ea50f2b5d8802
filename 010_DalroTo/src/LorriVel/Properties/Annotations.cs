using System;

namespace DalroTo.LorriVel.Properties
{
    /// <summary>
    /// Default equals Itself, so only the marked entity counts as used.
    /// </summary>
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        Default = Itself,

        /// <summary>Only entity marked with attribute considered used</summary>
        Itself = 0x1,

        /// <summary>Indicates implicit assignment or usage of any member</summary>
        Members = 0x2,

        /// <summary>Indicates implicit usage for all members of marked enumerable</summary>
        WithMembers = 0x2 | 0x1, 
    }

    [Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Default combines Access, Assign and fixed-signature instantiation, value 0x7.
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,

        /// <summary>Referencing the type by name</summary>
        Access = 0x1,

        /// <summary>Calling or assigning type members, including properties</summary>
        Assign = 0x2,

        /// <summary>Instantiating using constructor with mandatory fixed arguments set</summary>
        InstantiatedWithFixedConstructorSignature = 0x4,

        /// <summary>Any kind of instantiation</summary>
        InstantiatedNoFixedConstructorSignature = 0x8,
    }
}
