/*
 * SNMP v3 user settings. The passphrase attributes are given sibling property names as arguments:
 * the authentication check gets Username, and the encryption check gets PrivacyType and Username.
 */
using BriteLio.Transport.ValidationRules.SNMP;

namespace BriteLio.Transport.Models.SNMP.V3
{
	public class SnmpV3Config : ModelBase
	{
		[UsernameValidation]
		public string             Username                          { get; set; }
		public bool               WriteRight                        { get; set; }
		public AuthenticationType AuthenticationType                { get; set; }
		[AuthPassphraseValidation(nameof(Username))]
		public string             AuthenticationPassphrase          { get; set; }
		public Privacy            PrivacyType                       { get; set; }
		[PrivacyPassphraseValidation(nameof(PrivacyType), nameof(Username))]
		public string             EncryptionPassphrase              { get; set; }
	}
}
