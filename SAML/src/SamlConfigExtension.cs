/*
 * Picks the value to pass on from a referring URL: the LOGON query parameter if it has one,
 * otherwise the whole query. Null comes back for a missing or unparsable referrer, a rejected
 * foreign host, an empty LOGON, or no query at all.
 */
using System;
using System.Web;
using Serilog.Events;

namespace SAML;

internal static class SamlConfigExtension
{
    public static string? ResolveReferrerQuery(this SamlConfig conf, string? rawReferrer)
    {
        if (rawReferrer != null &&
            Uri.TryCreate(rawReferrer, UriKind.RelativeOrAbsolute, out var referrer))
        {
            // Only absolute referrers carry a host, and a different host is rejected only while
            // EnforceRefererPolicy is on.
            if (referrer.IsAbsoluteUri && referrer.Host != conf.WaUri.Host && conf.EnforceRefererPolicy)
            {
                if (Log.IsEnabled(LogEventLevel.Information))
                {
                    Log.Information("RENEW-REJECTED: The request from {rhost} doesn't originate from the LISTSERV host {lhost}.",
                            referrer.Host, conf.WaUri.Host);
                }
                return null;
            }
            // A relative referrer has no Query of its own; it is read against WaUrl.
            if (!referrer.IsAbsoluteUri) referrer = new Uri(conf.WaUri, referrer);

            var refererQuery = HttpUtility.ParseQueryString(referrer.Query);
            string? logonValue = refererQuery["LOGON"];
            if (!string.IsNullOrEmpty(logonValue))
            {
                return logonValue;
            }
            // "LOGON=", "/?LOGON=" or "?LOGON=" pattern
            if ((logonValue == null && referrer.Query.StartsWith("?LOGON", StringComparison.Ordinal)) || 
                (logonValue is not null && logonValue.Length == 0))
            {
                return null;
            }

            // The portal accepts "?test" to redirect to "https://localhost:8889/?LOGON=test".
            if (!string.IsNullOrEmpty(referrer.Query))
            {
                // Drops the leading '?', so "?test" returns "test".
                return referrer.Query[1..];
            }
        }
        return null;
    }
}
