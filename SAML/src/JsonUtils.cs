/*
 * Turns a System.Text.Json read error into a shorter logged message followed by a
 * SamlInitializationException. It also holds the shared serializer options: one for indented
 * output, and a lenient one for reading config files.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SAML;

internal static class JsonUtils
{
    internal static void Explain(this JsonException ex, string pathString)
    {
        string message = ex.Message;
        // Slice this part off.
        int p = message.IndexOf("| LineNumber:", StringComparison.Ordinal);
        // The library puts position details after "| LineNumber:"; they are cut here and added
        // back below as 1-based numbers.
        if (p > 0)
        {
            message = message[..p];
        }

        if (message.IndexOf("missing required properties", StringComparison.Ordinal) >= 0)
        {
            // Keeps everything from the first colon, so "...missing required properties...: a, b"
            // becomes "Missing required options: a, b!".
            message = string.Concat("Missing required options".AsSpan(), message.AsSpan(message.IndexOf(':',
                StringComparison.Ordinal)), "!".AsSpan());
        }
        else if (message.IndexOf("could not be converted to", StringComparison.Ordinal) >= 0)
        {
            message = $"The property at \"{ex.Path}\" has a value of an incorrect type!";
        }
        else if (message.IndexOf("The input does not contain any JSON tokens", StringComparison.Ordinal) >= 0)
        {
            message = "The JSON config file is empty!";
        }
        else if (message.IndexOf("'\"' is invalid after a value.", StringComparison.Ordinal) >= 0)
        {
            message += "\n\tDid you miss a trailing comma?";
        }

        if (p > 0)
            pathString += $" at line {ex.LineNumber?.Let(it => it + 1)}, col {ex.BytePositionInLine?.Let(it => it + 1)}";

        Log.Error("Error encountered when reading {filePath}:\n\t{ex}", pathString, message);
        // Explain ends by throwing, so a caller never continues past it.
        throw new SamlInitializationException(ex);
    }

    internal static readonly JsonSerializerOptions Indented = new JsonSerializerOptions { WriteIndented = true };

    /// <summary>
    /// Config reading options: trailing commas and comments are accepted, property names match
    /// case-insensitively, and enums may be written as names.
    /// </summary>
    public static readonly JsonSerializerOptions JsonSerializerOptions = new()
    {
        AllowTrailingCommas = true,
        PropertyNameCaseInsensitive = true,
        ReadCommentHandling = JsonCommentHandling.Skip,
        Converters = { new JsonStringEnumConverter() },
    };
}
