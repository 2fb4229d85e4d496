using System.Web;
using System;

namespace SAML
{
    static class ResponseExtension
    {
        // Determine whether LSV response indiciates successful operation
        internal static bool IsSuccessful(this string response) => response.StartsWith("***OK***", StringComparison.Ordinal);
    }
}
