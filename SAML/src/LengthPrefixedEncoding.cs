/*
 * Serializes a list of strings as concatenated "<length>_<text>" records and parses them back.
 * Lengths count UTF-16 chars, so underscores or digits inside a part need no escaping.
 */
using System.Collections.Generic;
using System.Text;

namespace SAML;

/// <summary>
/// <para>Length-prefixed concat list serialization.</para>
/// </summary>
internal static class LengthPrefixedEncoding
{
    /// <summary>
    /// Splits on CRLF or LF first, so "ab\r\ncd" encodes to "2_ab2_cd".
    /// </summary>
    internal static string Encode(string content) => Encode(content.Split(StringUtils.crlf, StringSplitOptions.None));

    internal static string Encode(string[] content)
    {
        var sb = new StringBuilder();
        foreach (var part in content)
        {
            sb.Append($"{part.Length}_{part}");
        }
        return sb.ToString();
    }

    internal static List<string> Decode(string content)
    {
        var res = new List<string>();
        for (int i = 0; i < content.Length;)
        {
            int sep = content.IndexOf('_', i);
            // Reads the number before the next '_' and then takes that many chars; empty input
            // gives an empty list.
            int len = int.Parse(content[i..sep]);
            res.Add(content.Substring(sep + 1, len));
            i = sep + 1 + len;
        }
        return res;
    }

    internal class Builder
    {
        private StringBuilder builder = new StringBuilder();

        internal Builder AppendLine(ReadOnlySpan<char> span)
        {
            builder.Append($"{span.Length}_{span}");
            return this;
        }

        public override string ToString()
        {
            return builder.ToString();
        }
    }
}
