using System;

namespace SAML;

internal static class StringUtils
{
    internal static string FirstLine(this string str)
    {
        // Text with no line break is its own first line; only empty text returns "<empty>".
        int i = str.IndexOfAny(new[] {'\r', '\n'});
        if (i < 0)
        {
            return str.Length == 0 ? "<empty>" : str;
        }
        else return str[..i];
    }

    internal static readonly string[] crlf = ["\r\n", "\n"];

    /// <summary>
    /// <para>A mutable zero-alloc line splitter that will:</para>
    /// <list type="bullet"><item>Eat up the next CRLF/LF;</item><item>Return a slice to the line exclusive of the line break.</item></list>
    /// </summary>
    /// <param name="data"></param>
    /// <param name="line"></param>
    /// <returns>Whether a line terminator has been encountered (i.e., not to say this is the last line).</returns>
    internal static bool PartitionLine(this ref ReadOnlySpan<char> data, out ReadOnlySpan<char> line)
    {
        // Accepts both LF and CRLF line endings. Trailing text with no newline is not returned,
        // and data is left unchanged.
        if (data.IndexOf('\n') is int i and >= 0)
        {
            line = data[..i];
            if (i > 0 && data[i - 1] == '\r') line = line[..(i - 1)];
            data = data[(i + 1)..];
            return true;
        }
        line = null;
        return false;
    }
}
