/*
 * Tests single logout on the shared deployment fixture. Each test gets signed-in cookies for one
 * profile, then walks the redirect chain by hand, reading each Location and issuing the next GET.
 * A profile without an IdP logout endpoint ends on the logon page at once, while the redir profile
 * makes a signed round trip through the IdP. The IdP-initiated test checks that the old cookies
 * stop working. The refusal test sends malformed, unsigned, mis-signed, expired and unsolicited
 * messages to the SP's logout URL and expects 400 for each.
 */
using System.Net;
using System.Security.Cryptography;
using System.Text;
using IdP;

namespace SAML.Tests;

/// <summary>SP logout and the IdP's logout messages, after a real sign-on.</summary>
[Collection("deployment")]
public class LogoutTests(Deployment d)
{
    /// <summary>
    /// The redir profile's SP logout endpoint, which accepts IdP messages both in the query and as
    /// a POST form.
    /// </summary>
    string SloUrl => d.Service.Url + "/sp/redir/logout";

    [Fact]
    public void SpLogoutWithoutSloEndsOnTheLogonPage()
    {
        // With the post profile the logout is handled locally: the cookies are reset and the user
        // goes straight to the logon page with the success message.
        var logout = d.Get("/saml/broker/logout", d.SignedInCookies("post", "eve@lists.example"));
        Deployment.AssertReset(logout);
        Assert.Equal(Deployment.Logon + "&msg=Logout+successfully.", Deployment.Location(logout));

        // Without any session cookies the reset still happens, but the logon URL carries no
        // message.
        var anonymous = d.Get("/saml/broker/logout");
        Deployment.AssertReset(anonymous);
        Assert.Equal(Deployment.Logon, Deployment.Location(anonymous));
    }

    [Fact]
    public void SpLogoutWithSloGoesThroughTheIdpAndBack()
    {
        var logout = d.Get("/saml/broker/logout", d.SignedInCookies("redir", "fay@lists.example"));
        Deployment.AssertReset(logout);
        var toIdp = Deployment.Location(logout);
        // The redir profile sends a Redirect-binding LogoutRequest to the IdP's /slo, signed in
        // the query rather than in the XML.
        Assert.StartsWith(d.RedirectIdp.Options.Url + "/slo?SAMLRequest=", toIdp);
        Assert.Contains("&Signature=", toIdp);
        // The IdP stand-in answers 400 unless the query's signature verifies with the SP's metadata.
        var back = Deployment.Location(d.Get(toIdp));
        // The IdP answers with a LogoutResponse addressed to the SP's logout URL, and only
        // following that one reaches the logon page with the message.
        Assert.StartsWith(SloUrl + "?SAMLResponse=", back);
        Assert.Equal(Deployment.Logon + "&msg=Logout+successfully.", Deployment.Location(d.Get(back)));
    }

    [Fact]
    public void IdpStartedLogoutEndsTheBrokerSession()
    {
        // The cookies are taken before the IdP starts the logout, so they can be replayed
        // afterwards.
        var cookies = d.SignedInCookies("redir", "gus@lists.example");
        // Asking the IdP to log gus out yields a redirect that carries a LogoutRequest to the SP,
        // and following it makes the SP answer back to the IdP's /slo.
        var toSp = Deployment.Location(d.Get(d.RedirectIdp.Options.Url + "/logout?email=gus@lists.example"));
        var answer = Deployment.Location(d.Get(toSp));
        Assert.StartsWith(d.RedirectIdp.Options.Url + "/slo?SAMLResponse=", answer);
        Assert.Equal(HttpStatusCode.OK, d.Get(answer).StatusCode);
        // The IdP records the status of the last LogoutResponse it received, and it must be
        // Success.
        Assert.Equal(Saml.Success, d.RedirectIdp.LastLogoutStatus);

        // Replaying the old cookies against the API, with a URL-encoded ref, now gets a reset and
        // a body pointing at the logon page.
        var api = d.Get("/saml/broker/api?ref=http%3A%2F%2Flists.example%2Fscripts%2Fwa.exe%3FA0%3DLIST1", cookies);
        Deployment.AssertReset(api);
        Assert.Contains(Deployment.Logon, api.Content.ReadAsStringAsync().Result);
    }

    /// <summary>
    /// The POST binding carries the XML base64-encoded but, unlike the Redirect binding, not
    /// deflated.
    /// </summary>
    static string Base64(string xml) => Convert.ToBase64String(Encoding.UTF8.GetBytes(xml));

    [Fact]
    public void PostBindingLogoutRequestIsSignedInTheXml()
    {
        // The request is signed inside the XML and has no query signature, and the SP accepts it
        // over POST.
        var request = d.RedirectIdp.SignXml(d.RedirectIdp.LogoutRequest("hal@lists.example"));
        var answer = Deployment.Location(d.Post(SloUrl, [new("SAMLRequest", Base64(request))]));
        Assert.StartsWith(d.RedirectIdp.Options.Url + "/slo?SAMLResponse=", answer);
    }

    [Fact]
    public void BadLogoutMessagesAreRefused()
    {
        var idp = d.RedirectIdp;
        void Refused(HttpResponseMessage response) => Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        var request = idp.LogoutRequest("ivy@lists.example");

        // The query signature is made with a freshly created key that the SP has never seen.
        Refused(d.Get(idp.Redirect(SloUrl, "SAMLRequest", request, RSA.Create(2048))));
        // Splitting at &SigAlg= drops SigAlg and the Signature that follows it, which leaves an
        // unsigned request.
        Refused(d.Get(idp.Redirect(SloUrl, "SAMLRequest", request).Split("&SigAlg=")[0]));
        // The request is correctly signed but names an issuer other than the IdP's entity ID.
        Refused(d.Get(idp.Redirect(SloUrl, "SAMLRequest", idp.LogoutRequest("ivy@lists.example", issuer: "http://other/idp"))));
        // The request carries a time one minute in the past.
        Refused(d.Get(idp.Redirect(SloUrl, "SAMLRequest", idp.LogoutRequest("ivy@lists.example", DateTime.UtcNow.AddMinutes(-1)))));
        // This is a LogoutResponse to an ID the SP never sent; the ID starts with a letter because
        // an XML ID cannot start with a digit.
        Refused(d.Get(idp.Redirect(SloUrl, "SAMLResponse", idp.LogoutResponse("b" + Guid.NewGuid().ToString("N")))));
        // Over the POST binding, the XML signature comes from an unknown key.
        Refused(d.Post(SloUrl, [new("SAMLRequest", Base64(idp.SignXml(request, key: RSA.Create(2048))))]));
        // The POST carries neither SAMLRequest nor SAMLResponse.
        Refused(d.Post(SloUrl, [new("RelayState", "x")]));
    }

    [Fact]
    public void AnIdpWithoutRedirectLogoutGetsNoLogoutRoute()
    {
        // The redir profile's logout URL is published, but no /sp/simple/logout appears in the
        // metadata or the setup page, and requesting it gives 404.
        var metadata = d.Service.Get("/saml/metadata");
        Assert.Contains(SloUrl, metadata);
        Assert.DoesNotContain("/sp/simple/logout", metadata);
        Assert.DoesNotContain("/sp/simple/logout", d.Service.Get("/setup"));
        Assert.Equal(HttpStatusCode.NotFound, d.Get("/sp/simple/logout").StatusCode);
    }
}
