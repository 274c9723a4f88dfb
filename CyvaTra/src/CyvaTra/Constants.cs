/*
 * Holds two size constants; the byte count is twice the char count.
 */
namespace CyvaTra
{
    internal static partial class Constants
    {
        public const int ERR_BYTES = 400;

        public const int ERR_CHARS = 200;
    }
}
