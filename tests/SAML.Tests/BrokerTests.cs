using System.Net;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Web;
using IdP;
using Tcpgui;

namespace SAML.Tests;

/// <summary>The session check and the broker, with a cookie from a real sign-on.</summary>
[Collection("deployment")]
public class BrokerTests(Deployment d)
{
    /// <summary>
    /// The broker should replace X and Y in this page URL and keep A0. As asserted below, X=old
    /// becomes the user's token and Y=someone becomes bob%40lists.example.
    /// </summary>
    const string Page = "http://lists.example/scripts/wa.exe?A0=LIST1&X=old&Y=someone";

    /// <summary>
    /// This blocks on .Result, matching the fixture's synchronous Get and Post.
    /// </summary>
    static JsonElement Json(HttpResponseMessage response)
    {
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return JsonDocument.Parse(response.Content.ReadAsStringAsync().Result).RootElement;
    }

    /// <summary>
    /// The page is URL-encoded so its own &amp; and = stay inside the ref value instead of
    /// splitting the broker's query.
    /// </summary>
    static string Api(string page) => "/saml/broker/api?ref=" + HttpUtility.UrlEncode(page);

    [Fact]
    public void LogckRenewsOnlyWhenTheTokenOrTheConnectionChanged()
    {
        // The names the JS-SSO script that the setup job wrote reads from logck's answer.
        var script = string.Join("\n", d.Lsv.SiteTemplates["WWW:JS-SSO"]);
        // These regexes take the property names from the script text itself, so the test follows
        // whatever names the setup job wrote. If the script's shape changes, Groups[1].Value is
        // empty and the assertions below fail.
        var flag = Regex.Match(script, @"if \(body\['(\w+)'\]\)").Groups[1].Value;
        var token = Regex.Match(script, @"form\.X\.value = body\['(\w+)'\]").Groups[1].Value;

        var cookies = d.SignedInCookies("post", "ann@lists.example");
        var plain = d.Get("/saml/broker/logck", cookies);
        Assert.True(Json(plain).GetProperty("valid").GetBoolean());
        Assert.False(Json(plain).TryGetProperty(flag, out _));
        Assert.False(Deployment.Cookies(plain).ContainsKey("SAMLTOKEN"));

        // The stand-in lets the token lapse: STRICT asks it and renews.
        d.Lsv.TokenLifetime = TimeSpan.Zero;
        var cookies2 = d.SignedInCookies("post", "ann@lists.example");
        d.Lsv.TokenLifetime = TimeSpan.FromMinutes(14);
        // Without STRICT the expired token goes unnoticed: the answer has no renewal flag.
        Assert.False(Json(d.Get("/saml/broker/logck", cookies2)).TryGetProperty(flag, out _));
        var strict = d.Get("/saml/broker/logck?STRICT", cookies2);
        var renewed = Json(strict);
        Assert.True(renewed.GetProperty(flag).GetBoolean());
        Assert.Equal("ann@lists.example", d.Lsv.Tokens[renewed.GetProperty(token).GetString()!].User);
        Assert.NotEmpty(Deployment.Cookies(strict)["SAMLTOKEN"]);
        Assert.True(Deployment.Cookies(strict).ContainsKey("SSORENEW"));

        // A new connection to the list server: a token from the old one is renewed without STRICT.
        d.Lsv.Restart();
        // Restart clears every token and drops the service's connection. The first cookies' token
        // dates from the old connection, so even a plain check renews it. The same old cookie is
        // sent both times, so the second check renews again.
        Assert.True(Json(d.Get("/saml/broker/logck?STRICT", cookies)).GetProperty(flag).GetBoolean());
        Assert.True(Json(d.Get("/saml/broker/logck", cookies)).GetProperty(flag).GetBoolean());
    }

    [Fact]
    public void ApiRedirectsToThePageWithAValidToken()
    {
        var cookies = d.SignedInCookies("redir", "bob@lists.example");
        // Single fails if bob has no token or more than one, so this relies on no other test
        // signing bob on.
        var token = d.Lsv.Tokens.Single(t => t.Value.User == "bob@lists.example").Key;
        Assert.Equal($"http://lists.example/scripts/wa.exe?A0=LIST1&X={token}&Y=bob%40lists.example",
            Json(d.Get(Api(Page), cookies)).GetProperty("redirect").GetString());
        // A relative page URL is read against WaUrl.
        Assert.Equal($"http://lists.example/scripts/wa.exe?A0=LIST1&X={token}&Y=bob%40lists.example",
            Json(d.Get(Api("?A0=LIST1&X=old"), cookies)).GetProperty("redirect").GetString());

        d.Lsv.Tokens.Clear();
        var renewal = d.Get(Api(Page), cookies);
        var redirect = Json(renewal).GetProperty("redirect").GetString()!;
        // The new token is read from the X value of the redirect, the place the broker writes it.
        var newToken = Deployment.Query(redirect, "X");
        Assert.Equal("bob@lists.example", d.Lsv.Tokens[newToken].User);
        Assert.Equal("1", Deployment.Cookies(renewal)["SSOLOGIN"]);
        Assert.NotEmpty(Deployment.Cookies(renewal)["SAMLTOKEN"]);
    }

    [Fact]
    public void ErrorAnswers()
    {
        // A broker answer that ends the session: a 200 whose JSON redirects to the logon page,
        // with the cookies reset.
        void Reset(HttpResponseMessage response)
        {
            Assert.Equal(Deployment.Logon, Json(response).GetProperty("redirect").GetString());
            Deployment.AssertReset(response);
        }
        // No cookie, or the RESET value, is unauthorized, while an unreadable cookie is a bad
        // request.
        Assert.Equal(HttpStatusCode.Unauthorized, d.Get("/saml/broker/logck").StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, d.Get("/saml/broker/logck", "SAMLTOKEN=RESET").StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, d.Get("/saml/broker/logck", "SAMLTOKEN=garbage").StatusCode);
        Reset(d.Get(Api(Page)));
        Reset(d.Get(Api(Page), "SAMLTOKEN=RESET"));
        var cookies = d.SignedInCookies("post", "cat@lists.example");
        // The api without a ref parameter is a bad request, even with a valid session.
        Assert.Equal(HttpStatusCode.BadRequest, d.Get("/saml/broker/api", cookies).StatusCode);

        // The session ends at the IdP's NotOnOrAfter.
        var until = DateTime.UtcNow.AddSeconds(3);
        // This posts a Response straight to the ACS, made by the POST IdP, with its own request ID
        // and a NotOnOrAfter three seconds ahead.
        var brief = d.Post("/saml/post", [new("SAMLResponse", d.PostIdp.Response(new SignOn("b" + Guid.NewGuid().ToString("N"),
            d.Service.Url + "/saml/post", "cat@lists.example") { NotOnOrAfter = until }))]);
        Assert.StartsWith("http://lists.example/scripts/wa.exe?INDEX&X=", Deployment.Location(brief));
        // The test sleeps until half a second past NotOnOrAfter, so the session has ended before
        // the next call.
        Thread.Sleep(until - DateTime.UtcNow + TimeSpan.FromSeconds(0.5));
        Reset(d.Get(Api(Page), Deployment.CookieHeader(brief)));

        // A reply with a failure status drops the connection, so the next check is answered afresh.
        d.Lsv.NextStatus = 1;
        Assert.Equal(HttpStatusCode.ServiceUnavailable, d.Get("/saml/broker/logck?STRICT", cookies).StatusCode);
        Assert.True(Json(d.Get("/saml/broker/logck?STRICT", cookies)).GetProperty("valid").GetBoolean());

        var down = new TcpguiServer(0, Deployment.Postmaster, "secret", TimeSpan.FromMinutes(14));
        using var other = d.Another(down);
        var otherCookies = d.SignedInCookies("post", "cat@lists.example", other);
        down.Dispose();
        Assert.Equal(HttpStatusCode.ServiceUnavailable, d.Get(Api(Page), otherCookies, on: other).StatusCode);
        Assert.Equal(HttpStatusCode.ServiceUnavailable, d.Get("/saml/broker/logck?STRICT", otherCookies, on: other).StatusCode);
    }
}
