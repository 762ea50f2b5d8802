/*
 * Converts a CIDR prefix length into a dotted IPv4 subnet mask string.
 */
namespace DalroTo.BriteLio.Common.Extensions
{
    internal static class NumberExtensions
    {
        public static string ConvertToSubnetMask(this byte bits)
        {
            var modulo = bits % 8;
            var integerDivision = bits - modulo;

            var subnet = new[] {"0", "128", "192", "224", "240", "248", "252", "254", "255"};

            // The quotient picks the octet that holds the partial mask, and the remainder picks
            // its value. For example, 20 bits gives 2 and 4, so the result is 255.255.240.0. Any
            // value of 32 or more returns 255.255.255.255.
            switch (integerDivision/8)
            {
                case 0:
                    return $"{subnet[modulo]}.0.0.0";
                case 1:
                    return $"255.{subnet[modulo]}.0.0";
                case 2:
                    return $"255.255.{subnet[modulo]}.0";
                case 3:
                    return $"255.255.255.{subnet[modulo]}";
            }

            return "255.255.255.255";
        }
    }
}
