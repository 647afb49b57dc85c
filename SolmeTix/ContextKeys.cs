/*
 * Hands out distinct keys as consecutive boxed integers. The counter must stay above the key
 * fields, since static initializers run in textual order.
 */
using SolmeTix;

namespace SolmeTix
{
    public static class ContextKeys
    {
        private static int _keyCounter = 895720356;

        private static object GetKey()
        {
            return _keyCounter++;
        }

        public static readonly object CommandManagerKey = GetKey();
        public static readonly object CurrentSessionKey = GetKey();

    }
}
