/*
 * Replaceable clock: callers read Now(), which defaults to DateTime.Now.
 */
using System;

namespace System
{
    public static class SystemTime
    {
        public static Func<DateTime> Now = ()=>DateTime.Now;
    }
}
