/*
 * Cuts a string to at most maxLength characters; for example, "abcdef" with 4 gives "abcd".
 */
namespace EasyStorage.Common.Infrastructure.Extensions;

public static class StringExtensions
{
    public static string TruncateIfLonger(this string value, int maxLength) =>
        value.Length > maxLength ? value[..maxLength] : value;
}
