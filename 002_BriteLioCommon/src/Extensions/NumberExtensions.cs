/*
 * Turns a prefix length into a dotted subnet mask.
 */
namespace BriteLio.Common.Extensions
{
    static public class NumberExtensions
    {
        static public string ConvertToSubnetMask(this byte bits) {
            var mbits = bits % 8;
            var dbits = bits - mbits;
            var map = new []{ "0", "128", "192", "224", "240", "248", "252", "254", "255" };
            
            switch(dbits / 8) {
                case 0: return $"{map[mbits]}.0.0.0";
                case 1: return $"255.{map[mbits]}.0.0";
                case 2: return $"255.255.{map[mbits]}.0";
                case 3: return $"255.255.255.{map[mbits]}";
                default: return $"255.255.255.255"; 
            }
        }
    }
}
