/*
 * Adds HasFlag for int, true when value and flagValue share any set bit, so a zero flag always
 * gives false.
 */
namespace Dorlevex.Utils
{
    public static class IntExtensions
    {
        /// <summary>
        /// проверяет флаг
        /// </summary>
        public static bool HasFlag(this int value, int flagValue)
        {
            return (value & flagValue) != 0;
        }
    }
}
