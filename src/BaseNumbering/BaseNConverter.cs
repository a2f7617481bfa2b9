/*
 * Converts between long values and strings in a positional numbering system. Zero is written as
 * "0", and the alphabet string supplies the digits from 1 upward, so the radix is the alphabet
 * length plus one. ParseValue reads the digits right to left and adds each value times a power of
 * the radix. FormatValue first finds the highest power it needs, then writes one digit for each
 * power down to the units.
 */
using System;

namespace BaseNumbering
{
    public class BaseNConverter
    {
        private String digits;
        private int radix;

        public BaseNConverter()
        {
            digits = "";
            // The default alphabet has 35 symbols, which gives radix 36 with "0" as the extra
            // digit.
            digits = "123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            radix = digits.Length + 1;
        }

        public BaseNConverter(bool mixedCase)
        {
            digits = "";
            if (mixedCase)
            {
                // Lowercase letters come first, so 'a' is 10 and 'A' is 36, and the radix is 62.
                digits = "123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
            }
            else
            {
                this.digits = "123456789abcdefghijklmnopqrstuvwxyz";
            }
            radix = digits.Length + 1;
        }

        public BaseNConverter(string alphabet)
        {
            digits = "";
            // An empty alphabet becomes "1", which gives radix 2 with the digits "0" and "1".
            if (alphabet.Length < 1)
            {
                alphabet = "1";
            }
            digits = alphabet;
            radix = digits.Length + 1;
        }

        public int Radix
        {
            get { return radix; }
        }

        private String DigitAt(int value)
        {
            if (value == 0)
                return "0";
            if (value >= radix)
                return "!";
            return digits.Substring(value - 1, 1);
        }

        private string DigitValue(String digit)
        {
            string result = null;
            // IndexOf gives -1 for a character outside the alphabet, so such characters, "0" among
            // them, count as zero.
            int value = (digits.IndexOf(digit) + 1);
            if (value != 0)
            {
                result = value.ToString();
            }
            else
            {
                result = "0";
            }
            return result;
        }

        public long ParseValue(string text)
        {
            string digit = null;
            int value = 0;
            string result = null;
            double sum = 0;
            text = text.Trim();
            digit = "";
            value = 0;
            if (text == "")
            {
                result = "0";
            }
            else
            {
                for (int position = 0, loopTo1 = text.Length - 1; position <= loopTo1; position++)
                {
                    digit = text.Substring(text.Length - (position + 1), 1);
                    value = Convert.ToInt32(DigitValue(digit));
                    // With the default alphabet, "1A" gives A=10 at position 0 and 1 at position
                    // 1, so the sum is 10 + 1*36 = 46.
                    sum = (sum + value * Power(radix, position));
                }
                // The sum builds up as a double and is rounded through the "0" format before the
                // conversion to long.
                result = sum.ToString("0");
            }
            return Convert.ToInt64(result);
        }

        public String FormatValue(long value)
        {
            long rest = value, quotient = 0;
            string result = "";
            int topPosition = 0;
            // The search stops at the first power whose quotient fits in one digit; for 46 in
            // radix 36 that is position 1, because 46/36 = 1.
            for (int position = 0; position <= 100; position++)
            {
                quotient = (long)(rest / Power(radix, position));
                if (quotient < radix)
                {
                    topPosition = position;
                    break;
                }
            }
            for (int position = topPosition; position > 0; position--)
            {
                quotient = (int)(rest / Power(radix, position));
                if (quotient != 0)
                {
                    result = result + DigitAt(ToInt32Value(quotient));
                    // This subtracts the share of the digit just written; 46 - 1*36 leaves 10,
                    // which the final DigitAt writes as "A", giving "1A".
                    rest = (rest - (quotient * ToInt64FromDouble(Power(radix, position))));
                }
                else
                {
                    result = result + "0";
                }
            }
            result = result + DigitAt(ToInt32Value(rest));
            return result;
        }

        static double Power(double x, double y)
        {
            return Math.Pow(x, y);
        }

        static int ToInt32Value(long value)
        {
            return Convert.ToInt32(value);
        }

        static long ToInt64FromDouble(double value)
        {
            return Convert.ToInt64(value);
        }

    }
}
