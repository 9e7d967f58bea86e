/*
 * Null-safe emptiness checks: a null string counts as empty, but whitespace does not.
 */
namespace BrisaVo.App.Extensions
{
    public static class StringExtension
    {
        public static bool IsEmpty(this string str)
        {
            return string.IsNullOrEmpty(str);
        }

        public static bool IsNotEmpty(this string str)
        {
            return !string.IsNullOrEmpty(str);
        }
    }
}
