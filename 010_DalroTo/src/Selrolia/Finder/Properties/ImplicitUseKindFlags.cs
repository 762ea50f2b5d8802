using System;

namespace DalroTo.Selrolia.Finder.Properties
{
	/// <summary>
	/// Specifies how a symbol is considered to be used implicitly.
	/// </summary>
	[Flags]
	public enum ImplicitUseKindFlags
	{
		/// <summary>
		/// Default is Access | Assign | InstantiatedWithFixedConstructorSignature, i.e. 1 | 2 | 4 =
		/// 7. InstantiatedNoFixedConstructorSignature (8) is not part of it.
		/// </summary>
		Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
		/// <summary>
		/// Indicates implicit access of the symbol
		/// </summary>
		Access = 1,
		/// <summary>
		/// Indicates implicit assignment to the symbol
		/// </summary>
		Assign = 2,
		/// <summary>
		/// Indicates implicit instantiation of a type
		/// </summary>
		InstantiatedNoFixedConstructorSignature = 8,
		/// <summary>
		/// Indicates implicit instantiation of a type with fixed constructor signature.
		/// That means any unused constructor parameters won't be reported as such.
		/// </summary>
		InstantiatedWithFixedConstructorSignature = 4,
	}
}
