/*
 * Decides whether a browser's SAML session cookie still stands and answers with a redirect or JSON
 * for the web interface. OnLogCheck and OnBrokerApi are request handlers that read the cookie and
 * delegate to HandleLogCheck and HandleBrokerLogCheck. Those consult SsoTcpguiClient for token
 * validity and session extension, and SessionManager for recorded logouts. A stale, unreadable or
 * logged-out session gets reset cookies (SAMLTOKEN=RESET, SSOLOGIN=0) and the logon URL. A live
 * one gets a URL with X set to the token and Y to the URL-encoded email, after AppendWithoutXY
 * strips any earlier X and Y.
 */
using System.Text;
using System.Web;

using Microsoft.AspNetCore.Http;

using Serilog;

using SAML;

using System.Net;

using Cookie = SAML.Cookie;


class SessionBroker(
    SamlConfig conf,
    SsoTcpguiClient ssoClient,
    SessionManager sessionManager,
    LogoutService logoutService
) {
    internal static async Task OnLogCheck(HttpContext context, SessionBroker broker) {
        // Always false here, so HandleLogCheck always tests validity before it extends anything.
        bool debug = false;
        bool strict = context.Request.Query.ContainsKey("STRICT");
        IPAddress? ip = context.Connection.RemoteIpAddress;
        string? token = context.Request.Cookies["SAMLTOKEN"];
        // A missing cookie or the RESET marker written by AppendResetCookie means no session and
        // is answered 401 before any parsing; a cookie that fails to parse gets 400.
        if (string.IsNullOrEmpty(token) || token == "RESET") {
            context.Response.StatusCode = StatusCodes.Status401Unauthorized;
            return;
        }
        var cookie = SamlCookie.FromCookies(context.Request.Cookies);
        if (cookie == null) {
            context.Response.StatusCode = StatusCodes.Status400BadRequest;
            return;
        }
        Log.Information("LOGCK: {ip} {strict}", ip, strict ? "strict" : "");
        await broker.HandleLogCheck(context.Response, cookie, debug, strict);
    }

    internal async Task HandleLogCheck(
        HttpResponse response,
        SamlCookie samlCookie,
        bool debug,
        bool strict
    ) {
        var (token, email, idpIndex, _, validityDate, generation) = samlCookie;

        if (!debug) {
            bool valid = false;
            // Strict mode asks the SSO client about the token and answers 503 if that check cannot
            // be made. Otherwise the cookie alone decides: it must be before its validity date and
            // carry the client's current generation, so a generation change invalidates every
            // older cookie without a round trip.
            if (strict) {
                if (!ssoClient.TryCheckLoginToken(token, out valid)) {
                    response.StatusCode = StatusCodes.Status503ServiceUnavailable;
                    return;
                }
            } else {
                valid = DateTimeOffset.Now < validityDate && generation == ssoClient.Generation;
            }
            if (valid) {
                await response.WriteAsJsonAsync(new { valid = true });
                return;
            }
        }

        if (debug) {
            Log.Information("LOGCK: Debug new token: {now} ? {validity}", DateTimeOffset.Now, validityDate);
        } else {
            Log.Information("LOGCK: Token expired {now} > {validity}", DateTimeOffset.Now, validityDate);
        }

        // Logout is consulted only once the token is not valid; the logout is then completed, both
        // reset cookies are written and the status is 302.
        if (sessionManager.HasLoggedOut(email, idpIndex)) {
            Log.Information("Logged out {email}.", email);
            logoutService.FinishLogout(idpIndex, email);
            AppendResetCookie(response.Cookies);
            response.StatusCode = StatusCodes.Status302Found;
            return;
        }

        Log.Information("Extending session for {email}.", email);

        // Token expired. Extend session
        if (!samlCookie.TryExtendSession(ssoClient, out var newToken, out var ssoRenewDate)) {
            response.StatusCode = StatusCodes.Status503ServiceUnavailable;
            return;
        }

        // SSORENEW holds the renewal time in Unix seconds and expires at that same moment.
        var newSsoRenew = new Cookie("SSORENEW", ssoRenewDate.ToUnixTimeSeconds().ToString(),
            new CookieOptions { Expires = ssoRenewDate }
        );
        samlCookie.AppendInto(response.Cookies);
        newSsoRenew.AppendInto(response.Cookies);
        // x is the new login token and newCert is samlCookie.Value, read after TryExtendSession
        // has run.
        await response.WriteAsJsonAsync(new { x = newToken, newCert = samlCookie.Value, n = true });
    }
    /// <summary>
    /// Runs the broker logic in API mode. A null result is answered with the status it set (400
    /// without a ref query, 503 when the SSO client fails), and any exception with 500; otherwise
    /// the collected cookies are set and the redirect URL is returned as JSON.
    /// </summary>
    internal static async Task OnBrokerApi(HttpContext context, SessionBroker broker) {
        LogonInfo? info;
        int statusCode = StatusCodes.Status200OK;
        try {
            info = broker.HandleBrokerLogCheck(context, true, out statusCode);
        } catch (Exception ex) {
            Log.Error("An error encountered: {msg}", ex.Message);
            Log.Debug("{ex}", ex);
            context.Response.StatusCode = StatusCodes.Status500InternalServerError;
            return;
        }
        if (info == null) {
            context.Response.StatusCode = statusCode;
            return;
        }

        info.Cookies.ForEach(cookie => cookie.AppendInto(context.Response.Cookies));

        await context.Response.WriteAsJsonAsync(new { redirect = info.Url });
    }

    /// <summary>
    /// Computes where a logon request should go and which cookies to set, and every path includes
    /// SAML_REDIRECTED. Failures jump to RESET_COOKIE, which clears the session, or to
    /// SERVER_ERROR, which keeps it and only sends the logon URL. In API mode the caller's page
    /// comes from the ref query value, otherwise from the Referer header.
    /// </summary>
    internal LogonInfo? HandleBrokerLogCheck(HttpContext context, bool isApi, out int statusCode) {
        statusCode = StatusCodes.Status200OK;
        var cookie_in = context.Request.Cookies;
        List<Cookie> cookie_out = [];

        var token = cookie_in["SAMLTOKEN"];

        cookie_out.Add(new Cookie("SAML_REDIRECTED", "1",
            new CookieOptions {
                // Set Expire time for the "break loop" cookie.
                // Any login request below the period after the last login request
                // with no cookies set in-between will be treat as a new login request
                // instead of the LIST-SERVE's onediff redirection.
                Expires = DateTimeOffset.UtcNow.AddMilliseconds(1500),
            }
        ));

        Log.Information("BROKER-LOGCK: {remoteIP}", context.Connection.RemoteIpAddress);

        if (!string.IsNullOrEmpty(token) && token != "RESET") {
            SamlCookie samlCookie;
            try {
                // A null parse result is turned into InvalidCookieException so both kinds of parse
                // failure reach the same reset.
                samlCookie = SamlCookie.FromCookieUnchecked(token!) ?? throw new InvalidCookieException();
            } catch (InvalidCookieException) {
                Log.Information("BROKER-LOGCK-RESET: Invalid cookie");
                goto RESET_COOKIE;
            } catch (Exception ex) {
                Log.Information("BROKER-LOGCK-RESET: Bad cookie");
                Log.Information("{ex}", ex);
                goto RESET_COOKIE;
            }
            var (samlToken, email, idpIndex, validityDate, ssoRenewDate, cookieGeneration) = samlCookie;
            // Token expired
            if (DateTimeOffset.UtcNow > validityDate) {
                Log.Information("BROKER-LOGCK-RESET: Session expired");
                goto RESET_COOKIE;
            }

            // user has logged out
            if (sessionManager.HasLoggedOut(email, idpIndex)) {
                Log.Information("BROKER-LOGCK-RESET: User logout - {email}", email);
                logoutService.FinishLogout(idpIndex, email);
                goto RESET_COOKIE;
            }

            string? referrer;
            if (isApi) {
                var q = context.Request.QueryString.Value;
                if (string.IsNullOrEmpty(q) || HttpUtility.ParseQueryString(q)["ref"] is not { } r) {
                    statusCode = StatusCodes.Status400BadRequest;
                    return null;
                }
                referrer = r;
            } else {
                referrer = context.Request.Headers.Referer.FirstOrDefault();
            }


            // A referrer the configuration cannot resolve yields the plain logon URL with only the
            // loop-breaking cookie, leaving the session cookie untouched.
            var rest = conf.ResolveReferrerQuery(referrer);
            if (rest == null) {
                Log.Information("BROKER-LOGCK-NOOP: No referrer");
                return new LogonInfo(conf.WaLogonUrl, cookie_out);
            }

            var urlBuilder = new StringBuilder()
                .Append(conf.WaUri.ToString())
                .Append('?');
            AppendWithoutXY(urlBuilder, rest);

            // A failed check means the SSO client could not answer. In page mode statusCode still
            // reads 503, but the caller gets the logon URL through SERVER_ERROR.
            if (!ssoClient.TryCheckLoginToken(samlToken, out var isLoginTokenValid)) {
                statusCode = StatusCodes.Status503ServiceUnavailable;
                if (isApi) return null;
                else goto SERVER_ERROR;
            } else if (!isLoginTokenValid) {
                // Try Extend Session
                if (!samlCookie.TryExtendSession(ssoClient, out samlToken, out ssoRenewDate)) {
                    statusCode = StatusCodes.Status503ServiceUnavailable;
                    if (isApi) return null;
                    else goto SERVER_ERROR;
                }
                
                // refresh cookie
                cookie_out.Add(samlCookie);
                // After a successful extension, the refreshed SAMLTOKEN, SSOLOGIN=1 and a new
                // SSORENEW go out together.
                cookie_out.Add(new Cookie("SSOLOGIN", "1", null));
                cookie_out.Add(new Cookie("SSORENEW", ssoRenewDate.ToUnixTimeSeconds().ToString(),
                    new CookieOptions { Expires = ssoRenewDate }));
                Log.Information("BROKER-RENEWED: {email} - {token}", email, samlToken);
            } else {
                Log.Information("BROKER-APPROVED: {email} - {token}", email, samlToken);
            }

            urlBuilder
                .Append($"&X={samlToken}")
                .Append($"&Y={HttpUtility.UrlEncode(email)}")
                ;

            return new LogonInfo(urlBuilder.ToString(), cookie_out);
        }
        // Reached only when the token is empty or RESET.
        goto RESET_COOKIE;

    SERVER_ERROR:
        return new LogonInfo(conf.WaLogonUrl, cookie_out);

    RESET_COOKIE:
        cookie_out.Add(new Cookie("SAMLTOKEN", "RESET", null));
        cookie_out.Add(new Cookie("SSOLOGIN", "0", null));
        return new LogonInfo(conf.WaLogonUrl, cookie_out);
    }

    /// <summary>
    /// Copies rest into the builder, dropping each later segment that starts with X= or Y=. The
    /// segment before the first ampersand is always kept, even if it is X= or Y=. Example:
    /// A=1&amp;X=t&amp;B=2&amp;Y=e gives A=1&amp;B=2, and X=t on its own is copied unchanged.
    /// </summary>
    internal static void AppendWithoutXY(StringBuilder urlBuilder, string rest) {
        // Do not include X and Y in the redirect URL
        // Simply strip X and Y
        var firstAmpersand = rest.IndexOf('&', StringComparison.Ordinal);
        if (firstAmpersand < 0) {
            urlBuilder.Append(rest);
            return;
        }
        // Out: XXX?a=1(&)
        urlBuilder.Append(rest.AsSpan(0, firstAmpersand));

        var rest2 = rest[(firstAmpersand + 1)..];
        while (rest2.Length > 0) {
            // A segEnd of -1 marks the last segment, which is handled and then ends the loop.
            var segEnd = rest2.IndexOf('&', StringComparison.Ordinal);
            if (
                !rest2.StartsWith("X=", StringComparison.Ordinal) &&
                !rest2.StartsWith("Y=", StringComparison.Ordinal)
            ) {
                urlBuilder.Append('&');
                if (segEnd >= 0) {
                    urlBuilder.Append(rest2[..segEnd]);
                } else {
                    urlBuilder.Append(rest2);
                }
            }
            if (segEnd < 0) {
                break; // last
            }
            rest2 = rest2[(segEnd + 1)..];
        }
    }

    /// <summary>
    /// Example: wa?RESET-COOKIE&amp;X=1&amp;Y=a first becomes wa?LOGON=INDEX&amp;X=1&amp;Y=a and
    /// then wa?LOGON=INDEX.
    /// </summary>
    internal static string RemoveUrlXY(string url) {
        // The wa_logout web-api not exists by default
        url = url.Replace("RESET-COOKIE", "LOGON=INDEX", StringComparison.Ordinal);

        StringBuilder builder = new StringBuilder();
        AppendWithoutXY(builder, url);
        return builder.ToString();
    }

    /// <summary>
    /// Writes the same two cookies the RESET_COOKIE path adds, so a later OnLogCheck sees RESET and
    /// answers 401.
    /// </summary>
    internal static void AppendResetCookie(IResponseCookies cookies) {
        new Cookie("SAMLTOKEN", "RESET", null).AppendInto(cookies);
        new Cookie("SSOLOGIN", "0", null).AppendInto(cookies);
    }
}
