using System.Text;
using System.Web;

using Microsoft.AspNetCore.Http;

namespace SAML;

internal static class HttpContextExtension
{
    internal static void AddCacheControlHeaders(this HttpContext context)
    {
        context.Response.Headers.Append("Cache-Control", "no-cache, no-store");
        context.Response.Headers.Append("Pragma", "no-cache");
    }

    internal static void RedirectLogout(this HttpContext context, string logoutUrl, string? reason = null) {
        // With a null reason, the ?. yields null and the URL is used unchanged; otherwise "&msg="
        // and the UTF-8 URL-encoded reason are appended.
        context.Response.Redirect(logoutUrl + reason?.Let(it => "&msg=" + HttpUtility.UrlEncode(it, new UTF8Encoding())));
    }
}
