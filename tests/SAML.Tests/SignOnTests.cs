/*
 * Tests SP-initiated sign-on for the three IdP profiles of the shared deployment, and the
 * assertion consumer at /saml/post. The request tests decode what the SP sends: a deflated,
 * query-signed Redirect request, an XML-signed POST request, and a SimpleSign form. Each is
 * verified against the certificate in the SP's metadata and then handed to the matching IdP. The
 * full test follows a response to the list server's URL with a new token. The refusal test expects
 * each bad response to land on the logon page with SSOLOGIN set to 0.
 */
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Web;
using System.Xml;
using IdP;

namespace SAML.Tests;

/// <summary>SP-initiated sign-on and the assertion consumer.</summary>
[Collection("deployment")]
public class SignOnTests(Deployment d)
{
    /// <summary>
    /// Reads the first X509Certificate in the SP's metadata, the one its signatures are checked
    /// against.
    /// </summary>
    X509Certificate2 SpCertificate()
    {
        var doc = new XmlDocument();
        doc.LoadXml(d.Service.Get("/saml/metadata"));
        return X509CertificateLoader.LoadCertificate(Convert.FromBase64String(doc.GetElementsByTagName("X509Certificate", SignedXml.XmlDsigNamespaceUrl)[0]!.InnerText));
    }

    [Fact]
    public void RedirectSignOnIsSignedInTheQueryAndKeepsTheReferer()
    {
        // The referer's LOGON value decodes to A0=LIST1&X=old&Y=me, and only A0=LIST1 is kept in
        // SSOFROM, still URL-encoded.
        var start = d.Get("/sp/redir", referer: "http://lists.example/scripts/wa.exe?LOGON=A0%3DLIST1%26X%3Dold%26Y%3Dme");
        var location = Deployment.Location(start);
        Assert.StartsWith(d.RedirectIdp.Options.Url + "/sso/Redirect?SAMLRequest=", location);
        Assert.Equal("A0%3DLIST1", Deployment.Cookies(start)["SSOFROM"]);

        var query = new Uri(location).Query.TrimStart('?');
        // The signed bytes are the query text before &Signature=, exactly as sent.
        var signed = query[..query.IndexOf("&Signature=", StringComparison.Ordinal)];
        var signature = Convert.FromBase64String(Deployment.Query(location, "Signature"));
        Assert.True(SpCertificate().GetRSAPublicKey()!.VerifyData(Encoding.ASCII.GetBytes(signed), signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));

        // SAMLRequest is base64 of raw DEFLATE data, which DeflateStream reads without a zlib
        // header.
        using var inflate = new DeflateStream(new MemoryStream(Convert.FromBase64String(Deployment.Query(location, "SAMLRequest"))), CompressionMode.Decompress);
        var request = new XmlDocument();
        request.Load(inflate);
        Assert.Equal("true", request.DocumentElement!.GetAttribute("ForceAuthn"));
        Assert.Equal(d.Service.Url + "/saml/post", request.DocumentElement.GetAttribute("AssertionConsumerServiceURL"));
        Assert.Equal(HttpStatusCode.OK, d.Get(location).StatusCode);
    }

    [Fact]
    public void PostSignOnCarriesAnXmlSignature()
    {
        var page = d.Get("/sp/post").Content.ReadAsStringAsync().Result;
        Assert.Equal(d.PostIdp.Options.Url + "/sso/POST", Deployment.Action(page));
        var form = Deployment.Form(page);
        // Whitespace is preserved because the signature's digest covers the exact text.
        var request = new XmlDocument { PreserveWhitespace = true };
        request.LoadXml(Encoding.UTF8.GetString(Convert.FromBase64String(form["SAMLRequest"])));
        var signed = new SignedXml(request);
        signed.LoadXml((XmlElement)request.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0]!);
        Assert.True(signed.CheckSignature(SpCertificate(), true));
        Assert.False(request.DocumentElement!.HasAttribute("ForceAuthn"));
        Assert.Equal(HttpStatusCode.OK, d.Post(Deployment.Action(page), form).StatusCode);
    }

    [Fact]
    public void SimpleSignGoesToThePostEndpointWhenBothBindingsAreOffered()
    {
        var page = d.Get("/sp/simple").Content.ReadAsStringAsync().Result;
        Assert.Equal(d.SimpleIdp.Options.Url + "/sso/POST", Deployment.Action(page));
        var form = Deployment.Form(page);
        // SimpleSign sends the signature and its RSA-SHA256 algorithm as form fields next to
        // SAMLRequest.
        Assert.Equal("http://www.w3.org/2001/04/xmldsig-more#rsa-sha256", form["SigAlg"]);
        Assert.Equal(HttpStatusCode.OK, d.Post(Deployment.Action(page), form).StatusCode);
        // Changing the request ID's leading c to d alters the signed content but leaves the
        // signature as it was, so the IdP must refuse it.
        form["SAMLRequest"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(Encoding.UTF8.GetString(Convert.FromBase64String(form["SAMLRequest"])).Replace("ID=\"c", "ID=\"d")));
        Assert.Equal(HttpStatusCode.BadRequest, d.Post(Deployment.Action(page), form).StatusCode);
    }

    [Fact]
    public void FullSignOnRedirectsToTheListServerWithItsToken()
    {
        // SSOFROM's A0=LIST1 becomes the start of the list server's query, followed by the token X
        // and the URL-encoded user Y.
        var answer = d.SignOn("post", "jane@lists.example", "SSOFROM=A0%3DLIST1");
        var location = Deployment.Location(answer);
        var token = Deployment.Query(location, "X");
        Assert.Equal($"http://lists.example/scripts/wa.exe?A0=LIST1&X={token}&Y=jane%40lists.example", location);
        Assert.Equal("jane@lists.example", d.Lsv.Tokens[token].User);
        var cookies = Deployment.Cookies(answer);
        Assert.Equal("1", cookies["SSOLOGIN"]);
        // SSOFROM is emptied after use, WALOGIN is set to RESET, and SSORENEW is a Unix time in
        // seconds that lies in the future.
        Assert.Equal("RESET", cookies["WALOGIN"]);
        Assert.Equal("", cookies["SSOFROM"]);
        Assert.NotEmpty(cookies["SAMLTOKEN"]);
        Assert.True(long.Parse(cookies["SSORENEW"]) > DateTimeOffset.UtcNow.ToUnixTimeSeconds());
        // The logon page's LOGIN-SSO template, written by INIT, links each profile's sign-on.
        var links = d.Lsv.SiteTemplates["WWW:LOGIN-SSO"].Where(line => line.StartsWith("<a href="));
        // The href sits between the first two quotes, and its last path segment names the profile,
        // in the order redir, post, simple.
        Assert.Equal(["redir", "post", "simple"], links.Select(line => line.Split('"')[1].Split('/').Last()));
        // Without SSOFROM the start page is the default one.
        Assert.StartsWith("http://lists.example/scripts/wa.exe?INDEX&X=", Deployment.Location(d.SignOn("redir", "jane@lists.example")));
    }

    [Fact]
    public void AcsRefusesBadResponsesWithAMessage()
    {
        var acs = d.Service.Url + "/saml/post";
        // The ID starts with a letter, so it is a valid XML ID.
        var id = "b" + Guid.NewGuid().ToString("N");
        string Refusal(string response)
        {
            // Every refusal redirects to the logon page with SSOLOGIN set to 0; the msg value is
            // returned, or an empty string when there is none.
            var answer = d.Post("/saml/post", [new("SAMLResponse", response)]);
            var location = Deployment.Location(answer);
            Assert.StartsWith(Deployment.Logon, location);
            Assert.Equal("0", Deployment.Cookies(answer)["SSOLOGIN"]);
            return HttpUtility.ParseQueryString(new Uri(location).Query)["msg"] ?? "";
        }

        // An empty SAMLResponse is refused with no message.
        Assert.Equal("", Refusal(""));
        // The response is signed with a key the SP does not know.
        Assert.Contains("Cannot verify the response's signature", Refusal(d.PostIdp.Response(new SignOn(id, acs, "jane@lists.example"), RSA.Create(2048))));
        Assert.Contains("Identity \"Jane\" is not an email address", Refusal(d.PostIdp.Response(new SignOn(id, acs, "Jane"))));
        // The Recipient names an ACS URL other than this one.
        Assert.Contains("doesn't match the ACS URI", Refusal(d.PostIdp.Response(new SignOn(id, acs, "jane@lists.example") { Recipient = "http://elsewhere/saml/post" })));
        Assert.Contains("Response has expired", Refusal(d.PostIdp.Response(new SignOn(id, acs, "jane@lists.example") { NotOnOrAfter = DateTime.UtcNow.AddMinutes(-1) })));
        Assert.Contains("unsuccessful", Refusal(d.PostIdp.Response(new SignOn(id, acs, "jane@lists.example") { Status = "urn:oasis:names:tc:SAML:2.0:status:Requester" })));
        Assert.Contains("issuer doesn't match", Refusal(d.PostIdp.Response(new SignOn(id, acs, "jane@lists.example") { Issuer = d.RedirectIdp.Options.EntityId })));
        // The signed assertion of another profile's IdP does not pass for this one.
        Assert.Contains("Cannot verify the assertion's signature", Refusal(d.RedirectIdp.Response(new SignOn("a" + id[1..], acs, "jane@lists.example"), d.PostIdp.Key)));
    }
}
