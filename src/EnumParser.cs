/*
 * Parses text into an enum member without regard to case, and falls back to a default supplied by
 * the caller instead of throwing when the text matches no member name.
 */
using System;
using System.Linq;

public static class EnumParser
{
    private static T? Parse<T>(string input)
        where T : struct
    {
        if (!typeof(T).IsEnum)
        {
            throw new ArgumentException("Generic Type 'T' must be an Enum");
        }
        if (!string.IsNullOrEmpty(input))
        {
            // Only member names are matched, after both sides are trimmed and upper-cased, so a
            // numeric string such as "1" gives null.
            if (Enum.GetNames(typeof(T)).Any(e => e.Trim().ToUpperInvariant() == input.Trim().ToUpperInvariant()))
            {
                return (T)Enum.Parse(typeof(T), input, true);
            }
        }
        return null;
    }
    public static T Parse<T>(this string input, T defaultvalue)
        where T : struct
    {
        T? returnvalue = Parse<T>(input);
        return returnvalue == null ? defaultvalue : returnvalue.Value;
    }
}
