using System;

namespace IpAddressing
{
    public class Ipv4Converter
    {
        /// <summary>
        ///     IP address to Int64
        /// </summary>
        public Int64 ParseAddress(String s)
        {
            Int64 ad = -1;
            String[] ae = s.Split(".".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            Int64 af = default(Int64), ag = default(Int64), ah = default(Int64), ai = default(Int64);
            if (ae.Length == 4)
            {
                af = (Convert.ToInt64(ae[0]) * 256 * 256 * 256);
                ag = (Convert.ToInt64(ae[1]) * 256 * 256);
                ah = (Convert.ToInt64(ae[2]) * 256);
                ai = Convert.ToInt64(ae[3]);
                ad = af + ag + ah + ai;
            }
            return ad;
        }

        /// <summary>
        ///     Int64 to IP address
        /// </summary>
        public String FormatAddress(Int64 s)
        {
            Int64 ad = 0, ae = 0, af = 0, ag = 0;
            Int64 ah = 0;
            Int64 ai = s;
            ad = ai / 16777216;
            // A quotient of 256 is pulled down to 255, and the excess moves into the lower parts.
            if (ad == 256)
                ad--;
            ae = (ai - (ad * 256 * 256 * 256));
            af = ae / 65536;
            if (af == 256)
            {
                af--;
            }
            ag = (af * 256 * 256);
            ah = ((ae - ag)/256);
            if (ah == 256)
            {
                ah--;
            }
            // The last part takes whatever is left after the three higher parts are removed.
            Int64 aj = (ai - (ad * 256 * 256 * 256) - (af * 256 * 256) - (ah * 256));
            return ad + "." + af + "." + ah + "." + aj;
        }
    }
}
