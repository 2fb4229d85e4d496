using System;
using System.IO;

namespace SAML;

/// <summary>
/// Refuse to silently handle exceptions.
/// Re-throw as needed.
/// </summary>
internal static class FileUtils
{
    /// <summary>
    /// Wraps any read failure in FileException with the path so it is never swallowed.
    /// </summary>
    public static string ReadAllTextChecked(this string path)
    {
        try
        {
            return File.ReadAllText(path);
        }
        catch (Exception e)
        {
            throw new FileException(path, e);
        }
    }
}
