using System;

namespace BaseNumbering
{
    /// <summary>
    /// Writes and reads numbers where digit value 0 is always "0" and value k is the k-th character
    /// of the alphabet, so the radix is the alphabet length plus one.
    /// </summary>
    public class BaseNConverter
    {
        private String digits;
        private int radix;

        public BaseNConverter()
        {
            digits = "";
            digits = "123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            // 35 characters give radix 36.
            radix = digits.Length + 1;
        }

        public BaseNConverter(bool s)
        {
            digits = "";
            if (s)
            {
                digits = "123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
            }
            else
            {
                this.digits = "123456789abcdefghijklmnopqrstuvwxyz";
            }
            // The mixed-case alphabet has 61 characters (radix 62); the lower-case one has 35
            // (radix 36).
            radix = digits.Length + 1;
        }

        public BaseNConverter(string s)
        {
            digits = "";
            if (s.Length < 1)
            {
                // An empty alphabet is replaced by "1", giving radix 2.
                s = "1";
            }
            digits = s;
            radix = digits.Length + 1;
        }

        public int Radix
        {
            get { return radix; }
        }

        private String DigitAt(int s)
        {
            String ad = digits;
            if (s == 0)
                return "0";
            // A value at or beyond the radix has no digit and is shown as "!".
            if (s >= radix)
                return "!";
            return ad.Substring(s - 1, 1);
        }

        private string DigitValue(String s)
        {
            string ad = null;
            // Characters not in the alphabet, including "0", map to value 0.
            int ae = (digits.IndexOf(s) + 1);
            if (ae != 0)
            {
                ad = ae.ToString();
            }
            else
            {
                ad = "0";
            }
            return ad;
        }

        public long ParseValue(string s)
        {
            string ad = null;
            int ae = 0;
            string af = null;
            double ag = 0;
            s = s.Trim();
            ad = "";
            ae = 0;
            if (s == "")
            {
                af = "0";
            }
            else
            {
                // Walks from the rightmost character, weighting each by radix to the power of its
                // position. With radix 36, "A1" gives 10*36 + 1 = 361.
                for (int ah = 0, loopTo1 = s.Length - 1; ah <= loopTo1; ah++)
                {
                    ad = (s).Substring(s.Length - (ah + 1), 1);
                    ae = Convert.ToInt32(DigitValue(ad));
                    // Sums in double, so very large values can lose precision before the final
                    // conversion to long.
                    ag = (ag + ae * Power(radix, ah));
                }
                af = ag.ToString("0");
            }
            return Convert.ToInt64(af);
        }

        public String FormatValue(long s)
        {
            long ad = s, ae = 0;
            string af = "";
            int ag = 0;
            // Finds the highest position whose quotient is below the radix; that is the number of
            // digits minus one.
            for (int ah = 0; ah <= 100; ah++)
            {
                ae = (long)(ad / Power(radix, ah));
                if (ae < radix)
                {
                    ag = ah;
                    break;
                }
            }
            for (int ai = ag; ai > 0; ai--)
            {
                ae = (int)(ad / Power(radix, ai));
                if (ae != 0)
                {
                    af = af + DigitAt(ToInt32Value(ae));
                    ad = (ad - (ae * ToInt64FromDouble(Power(radix, ai))));
                }
                else
                {
                    af = af + "0";
                }
            }
            // Whatever remains after the higher positions is the lowest digit.
            af = af + DigitAt(ToInt32Value(ad));
            return af;
        }

        static double Power(double s, double ad)
        {
            return Math.Pow(s, ad);
        }

        static int ToInt32Value(long s)
        {
            return Convert.ToInt32(s);
        }

        static long ToInt64FromDouble(double s)
        {
            return Convert.ToInt64(s);
        }

    }
}
