using System;

namespace DalroTo.Selrolia.Finder.Properties
{
	/// <summary>
	/// Specify what is considered to be used implicitly when marking
	/// </summary>
	[Flags]
	public enum ImplicitUseTargetFlags
	{
		/// <summary>
		/// Default equals Itself (1), and WithMembers is 1 | 2 = 3. Enum members may refer to ones
		/// declared later.
		/// </summary>
		Default = Itself,
		/// <summary>
		/// Members of entity marked with attribute are considered used
		/// </summary>
		Members = 2,
		/// <summary>
		/// Entity marked with attribute and all its members considered used
		/// </summary>
		WithMembers = Itself | Members,
		/// <summary>
		/// Entity marked with attribute is considered used
		/// </summary>
		Itself = 1,
	}
}
