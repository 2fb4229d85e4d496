using System.Net;
using System.Text.RegularExpressions;
using System.Web;
using IdP;
using Tcpgui;

namespace SAML.Tests;

[CollectionDefinition("deployment")]
public class DeploymentCollection : ICollectionFixture<Deployment> { }

/// <summary>
/// The service in full mode (set up by an INIT merge file) against the TCPGUI stand-in and three
/// IdP stand-ins, one per profile: 0 "redir" (HTTP-Redirect, signed Assertion, SLO), 1 "post"
/// (HTTP-POST with the signature in the XML, no SLO on the profile), 2 "simple" (both bindings
/// offered, SimpleSign, SLO asked for but the IdP has no logout service).
/// </summary>
public sealed class Deployment : IDisposable
{
    public const string Postmaster = "postmaster@lists.example";
    public const string Logon = "http://lists.example/scripts/wa.exe?LOGON=INDEX";
    public readonly TcpguiServer Lsv = new(0, Postmaster, "secret", TimeSpan.FromMinutes(14));
    public readonly Service Service = new();
    public readonly IdpServer RedirectIdp, PostIdp, SimpleIdp;

    public Deployment()
    {
        RedirectIdp = Idp("Redirect", slo: true, signAssertion: true);
        PostIdp = Idp("POST", slo: true);
        SimpleIdp = Idp("Redirect,POST", slo: false);
        Service.WriteSettings($"\"TcpguiPort\": {Lsv.Port}, \"AutoRestartLsv\": false,", Profiles());
        File.WriteAllText(Path.Combine(Service.Dir, "saml.merge.json"), $$"""{ "Email": "{{Postmaster}}", "Password": "secret", "Action": "INIT" }""");
        Assert.True(Service.Start(), Service.Output.ToString());
    }

    public string Profiles() => $$"""
        { "Name": "Redirect IdP", "Id": "redir", "MetadataUrl": "{{RedirectIdp.Options.Url}}/metadata", "TrustMetadata": true, "SLO": true, "ForceAuthn": true },
        { "Name": "POST IdP", "Id": "post", "MetadataUrl": "{{PostIdp.Options.Url}}/metadata", "TrustMetadata": true },
        { "Name": "SimpleSign IdP", "Id": "simple", "MetadataUrl": "{{SimpleIdp.Options.Url}}/metadata", "TrustMetadata": true, "SLO": true, "UseSimpleSign": true }
        """;

    IdpServer Idp(string bindings, bool slo, bool signAssertion = false)
    {
        var url = $"http://127.0.0.1:{Service.FreePort()}";
        return IdpServer.Start(new IdpOptions
        {
            Url = url, EntityId = url + "/idp", Bindings = bindings.Split(','), WantSigned = true,
            SignAssertion = signAssertion, Slo = slo, SpSloUrl = Service.Url + "/sp/redir/logout",
        }).Result;
    }

    public HttpResponseMessage Get(string url, string? cookies = null, string? referer = null, Service? on = null)
    {
        var request = new HttpRequestMessage(HttpMethod.Get, At(url, on));
        if (cookies != null) request.Headers.Add("Cookie", cookies);
        if (referer != null) request.Headers.Referrer = new Uri(referer);
        return Service.Http.SendAsync(request).Result;
    }

    public HttpResponseMessage Post(string url, IEnumerable<KeyValuePair<string, string>> form, string? cookies = null, Service? on = null)
    {
        var request = new HttpRequestMessage(HttpMethod.Post, At(url, on)) { Content = new FormUrlEncodedContent(form) };
        if (cookies != null) request.Headers.Add("Cookie", cookies);
        return Service.Http.SendAsync(request).Result;
    }

    /// <summary>A path on the given service (the first by default), or an absolute URL as it is.</summary>
    string At(string url, Service? on) => url.StartsWith('/') ? (on ?? Service).Url + url : url;

    /// <summary>The broker session ended: its token cookie reset and the SSO login flag off.</summary>
    public static void AssertReset(HttpResponseMessage response)
    {
        Assert.Equal("RESET", Cookies(response)["SAMLTOKEN"]);
        Assert.Equal("0", Cookies(response)["SSOLOGIN"]);
    }

    public static string Location(HttpResponseMessage response)
    {
        Assert.Equal(HttpStatusCode.Found, response.StatusCode);
        return response.Headers.Location!.ToString();
    }

    /// <summary>The Set-Cookie values by name, the last of each name.</summary>
    public static Dictionary<string, string> Cookies(HttpResponseMessage response)
        => response.Headers.TryGetValues("Set-Cookie", out var values)
            ? values.Select(v => v.Split(';')[0].Split('=', 2)).GroupBy(p => p[0]).ToDictionary(g => g.Key, g => g.Last()[1])
            : [];

    public static Dictionary<string, string> Form(string html)
        => Regex.Matches(html, @"name=['""](\w+)['""] value=['""]([^'""]*)['""]").ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));

    public static string Action(string html) => WebUtility.HtmlDecode(Regex.Match(html, @"action=['""]([^'""]+)['""]").Groups[1].Value);

    /// <summary>
    /// A whole sign-on as a browser makes it: the SP's request to the IdP, the IdP's form with the
    /// e-mail, then the IdP's auto-posted Response to the ACS. Returns the ACS's answer.
    /// </summary>
    public HttpResponseMessage SignOn(string profile, string email, string? cookies = null, Service? on = null)
    {
        var start = Get($"/sp/{profile}", on: on);
        HttpResponseMessage signIn;
        if (start.StatusCode == HttpStatusCode.Found) signIn = Get(Location(start));
        else
        {
            var page = start.Content.ReadAsStringAsync().Result;
            signIn = Post(Action(page), Form(page));
        }
        Assert.Equal(HttpStatusCode.OK, signIn.StatusCode);
        var fields = Form(signIn.Content.ReadAsStringAsync().Result);
        fields["email"] = email;
        var autoPost = Post(signIn.RequestMessage!.RequestUri!.GetLeftPart(UriPartial.Authority) + "/login", fields)
            .Content.ReadAsStringAsync().Result;
        return Post(Action(autoPost), Form(autoPost), cookies, on);
    }

    /// <summary>The cookie header a browser sends back after a sign-on.</summary>
    public string SignedInCookies(string profile, string email, Service? on = null) => CookieHeader(SignOn(profile, email, on: on));

    /// <summary>The cookie header a browser sends back after this answer.</summary>
    public static string CookieHeader(HttpResponseMessage response)
        => string.Join("; ", Cookies(response).Where(c => c.Value != "").Select(c => $"{c.Key}={c.Value}"));

    /// <summary>
    /// Another service in full mode beside the first, with the same profiles, against its own
    /// TCPGUI stand-in and with its SSO user in the settings.
    /// </summary>
    public Service Another(TcpguiServer lsv)
    {
        lsv.Passwords["sso@lists.example"] = "sso-secret";
        lsv.Syscfg["LOGIN_AS_ALLOWED_USERS"] = "sso@lists.example";
        var service = new Service();
        service.WriteSettings($"\"TcpguiPort\": {lsv.Port}, \"SsoUser\": \"sso@lists.example\", \"SsoUserAuth\": \"sso-secret\",", Profiles());
        Assert.True(service.Start(), service.Output.ToString());
        return service;
    }

    public static string Query(string url, string name) => HttpUtility.ParseQueryString(new Uri(url).Query)[name]!;

    public void Dispose()
    {
        Service.Dispose();
        foreach (var idp in new[] { RedirectIdp, PostIdp, SimpleIdp }) idp.DisposeAsync().AsTask().Wait();
        Lsv.Dispose();
    }
}
