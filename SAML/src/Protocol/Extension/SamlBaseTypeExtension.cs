/*
 * Encodes an identity-provider index as the first letter of a request ID, and reads it back from
 * returned IDs.
 */
using System;

namespace SAML.Protocol.Extension;

public static class SamlBaseTypeExtension
{
    internal static string GenId(int idpIndex)
    {
        char prefix = (char)('a' + idpIndex);
        return $"{prefix}{Guid.NewGuid().ToString("N")}";
    }

    internal static int? VerifyId(string id)
    {
        // A generated ID is one letter plus 32 hex digits, 33 characters; only the length is
        // checked, so index 2 gives "c…" and back 2.
        if (id.Length != 33) return null;
        return id[0] - 'a';
    }
}
