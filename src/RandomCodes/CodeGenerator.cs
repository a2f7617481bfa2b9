/*
 * Produces random codes from fixed alphabets through one shared Random, plus time-stamped serial
 * codes that put local date and time before random alphanumerics. Each alphabet method funnels
 * into RandomFromAlphabet, which draws one character per position.
 */
using System;
using System.Runtime.CompilerServices;

namespace RandomCodes
{
    public partial class CodeGenerator
    {
        /// <summary>
        /// Seeded from a new GUID's hash so instances created close together get different
        /// sequences; the field is public, so callers can replace the source.
        /// </summary>
        public Random RandomSource;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CodeGenerator() {
            RandomSource = new Random(Guid.NewGuid().GetHashCode());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string CreateStampedCode(int length) {
            //14位时间戳 - 20240112114342
            //使用14位时间戳作为流水号的前14位,其余位为随机数字字母
            if (length < 14) {
                // Raising short lengths keeps the random part from going negative: length 20
                // yields 14 stamp digits plus 6 random characters, and length 10 yields only the
                // stamp.
                length = 14;
            }
            var stamp = GetNow().ToString("yyyyMMddHHmmss");//年月日时分秒
            return stamp + RandomAlphanumeric(length - 14);
        }

        /// <summary>
        /// 数字
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string RandomDigits(int length) => RandomFromAlphabet(length, "0123456789");

        /// <summary>
        /// 纯字母
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string RandomLetters(int length) => RandomFromAlphabet(length, "abcdefghijklmnopqrstuvwxyz");

        /// <summary>
        /// 数字+字母
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string RandomAlphanumeric(int length) => RandomFromAlphabet(length, "0123456789abcdefghijklmnopqrstuvwxyz");

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string RandomFromAlphabet(int length, string alphabet) {
            string result = "";
            for (int i = 0; i < length; i++) {
                // Next excludes its upper bound, so indices run from 0 to alphabet length minus 1.
                // A length of zero or less returns an empty string, and an empty alphabet with
                // positive length throws when indexed.
                result += GetCharAt(alphabet, NextRandom(RandomSource, 0, GetStringLength(alphabet))).ToString();
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DateTime GetNow() {
            return DateTime.Now;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetStringLength(object s) => ((string)s).Length;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int NextRandom(object s, int ad, int ae) => ((Random)s).Next(ad, ae);

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static char GetCharAt(object s, int ad) => ((string)s)[ad];
    }
}
