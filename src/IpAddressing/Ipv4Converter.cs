/*
 * Converts dotted IPv4 text to a single number and back by treating the four parts as base-256
 * digits, most significant first.
 */
using System;

namespace IpAddressing
{
    public class Ipv4Converter
    {
        /// <summary>
        ///     IP address to Int64
        /// </summary>
        public Int64 ParseAddress(String address)
        {
            Int64 result = -1;
            // Empty entries are dropped, so doubled dots add no parts; any count other than four
            // returns -1, and a non-numeric part makes Convert.ToInt64 throw.
            String[] parts = address.Split(".".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            Int64 firstValue = default(Int64), secondValue = default(Int64), thirdValue = default(Int64), fourthValue = default(Int64);
            if (parts.Length == 4)
            {
                firstValue = (Convert.ToInt64(parts[0]) * 256 * 256 * 256);
                secondValue = (Convert.ToInt64(parts[1]) * 256 * 256);
                thirdValue = (Convert.ToInt64(parts[2]) * 256);
                fourthValue = Convert.ToInt64(parts[3]);
                result = firstValue + secondValue + thirdValue + fourthValue;
            }
            return result;
        }

        /// <summary>
        ///     Int64 to IP address
        /// </summary>
        public String FormatAddress(Int64 value)
        {
            Int64 first = 0, rest = 0, second = 0, secondValue = 0;
            Int64 third = 0;
            // 16777216 is 256 cubed; a quotient of exactly 256 is lowered to 255, and the excess
            // is left to the lower parts.
            first = value / 16777216;
            if (first == 256)
                first--;
            rest = (value - (first * 256 * 256 * 256));
            second = rest / 65536;
            if (second == 256)
            {
                second--;
            }
            secondValue = (second * 256 * 256);
            third = ((rest - secondValue)/256);
            if (third == 256)
            {
                third--;
            }
            // The last part is what remains after the three higher parts; 167772421 yields 10, 0,
            // 1 and 5.
            Int64 fourth = (value - (first * 256 * 256 * 256) - (second * 256 * 256) - (third * 256));
            return first + "." + second + "." + third + "." + fourth;
        }
    }
}
