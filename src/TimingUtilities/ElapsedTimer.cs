/*
 * Measures wall-clock time between MarkStart and MarkStop using DateTime.Now; the getters only
 * subtract the two stored times, so they are meaningful after both marks.
 */
using System;
using System.Runtime.CompilerServices;

namespace TimingUtilities
{
    public class ElapsedTimer
    {
        DateTime startTime;
        DateTime stopTime;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MarkStart() => startTime = DateTime.Now;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MarkStop() => stopTime = DateTime.Now;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetElapsedSeconds() => (stopTime - startTime).TotalSeconds;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetElapsedMilliseconds() => (stopTime - startTime).TotalMilliseconds;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ElapsedTimer()
        {
            // Both marks start equal, so reading before any mark gives zero.
            startTime = new DateTime(2000, 1, 1);
            stopTime = new DateTime(2000, 1, 1);
        }
    }
}
