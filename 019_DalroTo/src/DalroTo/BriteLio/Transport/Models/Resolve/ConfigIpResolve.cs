/*
 * Holds two optional server addresses; each may be blank but otherwise must pass the IpAddress
 * check, and both properties are virtual.
 */
namespace DalroTo.BriteLio.Transport.Models.Resolve
{
	using Common.Attribute.Validation;

	internal class ConfigIpResolve : ModelBase
	{
		[IpAddress(AllowNullOrWhitespace = true)]
		public virtual string Server1 { get; set; }

		[IpAddress(AllowNullOrWhitespace = true)]
		public virtual string Server2 { get; set; }
	}
}
