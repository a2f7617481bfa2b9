using System;
using System.Runtime.CompilerServices;

namespace RandomCodes
{
    public partial class CodeGenerator
    {
        public Random RandomSource;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CodeGenerator() {
            RandomSource = new Random(Guid.NewGuid().GetHashCode());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string CreateStampedCode(int s) {
            //14位时间戳 - 20240112114342
            //使用14位时间戳作为流水号的前14位,其余位为随机数字字母
            if (s < 14) {
                s = 14;
            }
            var rq = GetNow();
            var sz = rq.ToString("yyyyMMddHHmmss");//年月日时分秒
            return sz + RandomAlphanumeric(s - 14);
        }

        /// <summary>
        /// 数字
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string RandomDigits(int s) => RandomFromAlphabet(s, "0123456789");

        /// <summary>
        /// 纯字母
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string RandomLetters(int s) => RandomFromAlphabet(s, "abcdefghijklmnopqrstuvwxyz");

        /// <summary>
        /// 数字+字母
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string RandomAlphanumeric(int s) => RandomFromAlphabet(s, "0123456789abcdefghijklmnopqrstuvwxyz");

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string RandomFromAlphabet(int s, string ad) {
            string ae = "";
            for (int af = 0; af < s; af++) {
                ae += GetCharAt(ad, NextRandom(RandomSource, 0, GetStringLength(ad))).ToString();
            }
            return ae;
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
