// Stand-in for a SAML 2.0 identity provider on loopback: it serves its metadata, answers an
// AuthnRequest (HTTP-Redirect or HTTP-POST) with a sign-in form that takes an e-mail and posts a
// signed Response to the SP, and speaks single logout over HTTP-Redirect. Its RSA key and
// self-signed certificate are made at start.
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Web;
using System.Xml;

namespace IdP;

public record IdpOptions
{
    public required string Url { get; init; }
    public required string EntityId { get; init; }
    public string[] Bindings { get; init; } = ["Redirect", "POST"];
    public bool WantSigned { get; init; }
    public bool SignAssertion { get; init; }
    /// <summary>Whether the metadata offers an HTTP-Redirect SingleLogoutService.</summary>
    public bool Slo { get; init; } = true;
    public string? SpSloUrl { get; init; }
}

/// <summary>What the IdP asserts in a Response; tests alter it to make bad ones.</summary>
public record SignOn(string RequestId, string Acs, string Email)
{
    public string? Recipient { get; init; }
    public string? Issuer { get; init; }
    public DateTime NotOnOrAfter { get; init; } = DateTime.UtcNow.AddMinutes(5);
    public string Status { get; init; } = Saml.Success;
}

public static class Saml
{
    public const string Protocol = "urn:oasis:names:tc:SAML:2.0:protocol";
    public const string Assertion = "urn:oasis:names:tc:SAML:2.0:assertion";
    public const string Success = "urn:oasis:names:tc:SAML:2.0:status:Success";
    public const string Binding = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-";
    public const string RsaSha256 = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
}

public sealed class IdpServer : IAsyncDisposable
{
    readonly WebApplication app;
    readonly HttpClient client = new();
    public IdpOptions Options { get; }
    public RSA Key { get; } = RSA.Create(2048);
    public X509Certificate2 Certificate { get; }
    /// <summary>The SP's answer to the last IdP-started logout, once checked.</summary>
    public string? LastLogoutStatus { get; private set; }

    IdpServer(IdpOptions options)
    {
        Options = options;
        var request = new CertificateRequest("CN=IdP stand-in", Key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        Certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseUrls(options.Url);
        builder.Logging.ClearProviders();
        app = builder.Build();
        app.MapGet("/metadata", () => Results.Text(Metadata(), "text/xml"));
        app.MapGet("/sso/Redirect", RedirectSignOn);
        app.MapPost("/sso/POST", PostSignOn);
        // The sign-in takes any e-mail, with no password, and asserts it at once. An identity
        // provider would authenticate the user first.
        app.MapPost("/login", (HttpContext context) => Html(AutoPost(context.Request.Form["acs"]!, "SAMLResponse",
            Response(new SignOn(context.Request.Form["id"]!, context.Request.Form["acs"]!, context.Request.Form["email"]!)))));
        app.MapGet("/slo", SingleLogout);
        app.MapGet("/logout", (string email) => Results.Redirect(Redirect(Options.SpSloUrl!, "SAMLRequest", LogoutRequest(email))));
    }

    public static async Task<IdpServer> Start(IdpOptions options)
    {
        var server = new IdpServer(options);
        await server.app.StartAsync();
        return server;
    }

    /// <summary>Ends when the host is asked to stop (SIGTERM, or Ctrl+C in a terminal).</summary>
    public Task WaitForShutdown() => app.WaitForShutdownAsync();

    public async ValueTask DisposeAsync()
    {
        await app.DisposeAsync();
        client.Dispose();
    }

    string Metadata()
    {
        var sso = string.Concat(Options.Bindings.Select(b =>
            $"""<md:SingleSignOnService Binding="{Saml.Binding}{b}" Location="{Options.Url}/sso/{b}"/>"""));
        var slo = Options.Slo ? $"""<md:SingleLogoutService Binding="{Saml.Binding}Redirect" Location="{Options.Url}/slo"/>""" : "";
        return $"""
            <md:EntityDescriptor xmlns:md="urn:oasis:names:tc:SAML:2.0:metadata" entityID="{Options.EntityId}" validUntil="{Xml(DateTime.UtcNow.AddDays(1))}">
            <md:IDPSSODescriptor WantAuthnRequestsSigned="{(Options.WantSigned ? "true" : "false")}" protocolSupportEnumeration="{Saml.Protocol}">
            <md:KeyDescriptor use="signing"><ds:KeyInfo xmlns:ds="http://www.w3.org/2000/09/xmldsig#"><ds:X509Data><ds:X509Certificate>{Convert.ToBase64String(Certificate.RawData)}</ds:X509Certificate></ds:X509Data></ds:KeyInfo></md:KeyDescriptor>
            {slo}{sso}
            </md:IDPSSODescriptor>
            </md:EntityDescriptor>
            """;
    }

    async Task<IResult> RedirectSignOn(HttpRequest http)
    {
        var request = Load(Inflate(http.Query["SAMLRequest"]!));
        var cert = await SpCertificate(request);
        if (http.Query.ContainsKey("Signature") ? !VerifyQuery(http.QueryString.Value!, "SAMLRequest", cert) : Options.WantSigned)
            return Results.BadRequest("The AuthnRequest's signature does not verify.");
        return SignInForm(request);
    }

    async Task<IResult> PostSignOn(HttpRequest http)
    {
        var form = await http.ReadFormAsync();
        var bytes = Convert.FromBase64String(form["SAMLRequest"]!);
        var request = Load(Encoding.UTF8.GetString(bytes));
        var cert = await SpCertificate(request);
        bool verified;
        if (request.DocumentElement!["Signature", SignedXml.XmlDsigNamespaceUrl] is { } signature)
        {
            var signed = new SignedXml(request);
            signed.LoadXml(signature);
            verified = signed.CheckSignature(cert, true);
        }
        else if (form.ContainsKey("Signature"))
        {
            // The SimpleSign text leaves out any RelayState, which the binding places between the
            // message and SigAlg when one is present. VerifyQuery does include RelayState for the
            // Redirect binding.
            var text = $"SAMLRequest={Encoding.ASCII.GetString(bytes)}&SigAlg={form["SigAlg"]}";
            verified = Verifies(cert, text, Convert.FromBase64String(form["Signature"]!));
        }
        else verified = !Options.WantSigned;
        return verified ? SignInForm(request) : Results.BadRequest("The AuthnRequest's signature does not verify.");
    }

    static IResult SignInForm(XmlDocument request)
    {
        var root = request.DocumentElement!;
        return Html($"""
            <h1>IdP stand-in: sign in</h1>
            <form method="post" action="/login">
            <input type="hidden" name="id" value="{WebUtility.HtmlEncode(root.GetAttribute("ID"))}"/>
            <input type="hidden" name="acs" value="{WebUtility.HtmlEncode(root.GetAttribute("AssertionConsumerServiceURL"))}"/>
            <label>E-mail <input name="email"/></label> <button>Sign in</button>
            </form>
            """);
    }

    /// <summary>A signed samlp:Response (or one with a signed Assertion), base64 as the POST binding sends it.</summary>
    public string Response(SignOn signOn, RSA? key = null)
    {
        var issuer = $"<saml:Issuer>{signOn.Issuer ?? Options.EntityId}</saml:Issuer>";
        // The assertion carries only a Subject. It has no AuthnStatement, Conditions or
        // AudienceRestriction, which an identity provider's Web SSO assertions normally carry.
        var assertion = signOn.Status != Saml.Success ? "" : $"""
            <saml:Assertion ID="_{Guid.NewGuid():N}" Version="2.0" IssueInstant="{Xml(DateTime.UtcNow)}">{issuer}<saml:Subject><saml:NameID Format="urn:oasis:names:tc:SAML:1.1:nameid-format:emailAddress">{WebUtility.HtmlEncode(signOn.Email)}</saml:NameID><saml:SubjectConfirmation Method="urn:oasis:names:tc:SAML:2.0:cm:bearer"><saml:SubjectConfirmationData NotOnOrAfter="{Xml(signOn.NotOnOrAfter)}" Recipient="{signOn.Recipient ?? signOn.Acs}" InResponseTo="{signOn.RequestId}"/></saml:SubjectConfirmation></saml:Subject></saml:Assertion>
            """;
        var xml = $"""<samlp:Response xmlns:samlp="{Saml.Protocol}" xmlns:saml="{Saml.Assertion}" ID="_{Guid.NewGuid():N}" Version="2.0" IssueInstant="{Xml(DateTime.UtcNow)}" Destination="{signOn.Acs}" InResponseTo="{signOn.RequestId}">{issuer}<samlp:Status><samlp:StatusCode Value="{signOn.Status}"/></samlp:Status>{assertion}</samlp:Response>""";
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(SignXml(xml, Options.SignAssertion && assertion != "" ? "Assertion" : null, key)));
    }

    /// <summary>Signs the root element, or its child of the given name, enveloped, by reference to its ID.</summary>
    public string SignXml(string xml, string? element = null, RSA? key = null)
    {
        var doc = Load(xml);
        var target = element == null ? doc.DocumentElement! : doc.DocumentElement![element, Saml.Assertion]!;
        var signed = new SignedXml(doc) { SigningKey = key ?? Key };
        var reference = new Reference("#" + target.GetAttribute("ID"));
        reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
        reference.AddTransform(new XmlDsigExcC14NTransform());
        signed.AddReference(reference);
        signed.KeyInfo.AddClause(new KeyInfoX509Data(Certificate));
        signed.ComputeSignature();
        target.InsertAfter(doc.ImportNode(signed.GetXml(), true), target["Issuer", Saml.Assertion]);
        return doc.OuterXml;
    }

    public string LogoutRequest(string email, DateTime? notOnOrAfter = null, string? issuer = null)
        => $"""<samlp:LogoutRequest xmlns:samlp="{Saml.Protocol}" xmlns:saml="{Saml.Assertion}" ID="_{Guid.NewGuid():N}" Version="2.0" IssueInstant="{Xml(DateTime.UtcNow)}"{(notOnOrAfter is { } n ? $" NotOnOrAfter=\"{Xml(n)}\"" : "")}><saml:Issuer>{issuer ?? Options.EntityId}</saml:Issuer><saml:NameID>{WebUtility.HtmlEncode(email)}</saml:NameID></samlp:LogoutRequest>""";

    public string LogoutResponse(string inResponseTo, string? issuer = null)
        => $"""<samlp:LogoutResponse xmlns:samlp="{Saml.Protocol}" xmlns:saml="{Saml.Assertion}" ID="_{Guid.NewGuid():N}" Version="2.0" IssueInstant="{Xml(DateTime.UtcNow)}" InResponseTo="{inResponseTo}"><saml:Issuer>{issuer ?? Options.EntityId}</saml:Issuer><samlp:Status><samlp:StatusCode Value="{Saml.Success}"/></samlp:Status></samlp:LogoutResponse>""";

    /// <summary>The HTTP-Redirect binding: deflated, base64, URL-encoded, signed over the query.</summary>
    public string Redirect(string target, string kind, string xml, RSA? key = null)
    {
        using var buffer = new MemoryStream();
        using (var deflate = new DeflateStream(buffer, CompressionLevel.Optimal)) deflate.Write(Encoding.UTF8.GetBytes(xml));
        var query = $"{kind}={HttpUtility.UrlEncode(Convert.ToBase64String(buffer.ToArray()))}&SigAlg={Uri.EscapeDataString(Saml.RsaSha256)}";
        var signature = (key ?? Key).SignData(Encoding.ASCII.GetBytes(query), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        return $"{target}{(target.Contains('?') ? '&' : '?')}{query}&Signature={Uri.EscapeDataString(Convert.ToBase64String(signature))}";
    }

    async Task<IResult> SingleLogout(HttpRequest http)
    {
        var query = http.Query;
        var kind = query.ContainsKey("SAMLRequest") ? "SAMLRequest" : "SAMLResponse";
        var message = Load(Inflate(query[kind]!));
        if (!VerifyQuery(http.QueryString.Value!, kind, await SpCertificate(message)))
            return Results.BadRequest("The logout message's signature does not verify.");
        if (kind == "SAMLRequest")
            return Results.Redirect(Redirect(Options.SpSloUrl!, "SAMLResponse", LogoutResponse(message.DocumentElement!.GetAttribute("ID"))));
        LastLogoutStatus = message.GetElementsByTagName("StatusCode", Saml.Protocol)[0] is XmlElement code ? code.GetAttribute("Value") : null;
        return Html($"<h1>IdP stand-in: logged out</h1><p>{LastLogoutStatus}</p>");
    }

    /// <summary>The SP's signing certificate, from the metadata its message's Issuer names.</summary>
    async Task<X509Certificate2> SpCertificate(XmlDocument message)
    {
        // The SP is found by fetching the text of the message's Issuer as a metadata URL, on every
        // message. An identity provider normally looks the SP up among those registered with it.
        var metadata = Load(await client.GetStringAsync(message.DocumentElement!["Issuer", Saml.Assertion]!.InnerText));
        var text = metadata.GetElementsByTagName("X509Certificate", SignedXml.XmlDsigNamespaceUrl)[0]!.InnerText;
        return X509CertificateLoader.LoadCertificate(Convert.FromBase64String(text));
    }

    /// <summary>Checks a Redirect-binding signature over the query's raw message, RelayState and SigAlg.</summary>
    static bool VerifyQuery(string rawQuery, string kind, X509Certificate2 cert)
    {
        var pairs = rawQuery.TrimStart('?').Split('&').Select(p => p.Split('=', 2)).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : "");
        if (!pairs.TryGetValue("Signature", out var signature) || !pairs.TryGetValue("SigAlg", out var sigAlg)) return false;
        var text = $"{kind}={pairs[kind]}" + (pairs.TryGetValue("RelayState", out var relay) ? $"&RelayState={relay}" : "") + $"&SigAlg={sigAlg}";
        return Verifies(cert, text, Convert.FromBase64String(HttpUtility.UrlDecode(signature)));
    }

    /// <summary>An RSA-SHA256 signature over the ASCII text, as both SimpleSign and Redirect use.</summary>
    static bool Verifies(X509Certificate2 cert, string text, byte[] signature)
        => cert.GetRSAPublicKey()!.VerifyData(Encoding.ASCII.GetBytes(text), signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);

    static string Inflate(string base64)
    {
        using var inflate = new DeflateStream(new MemoryStream(Convert.FromBase64String(base64)), CompressionMode.Decompress);
        return new StreamReader(inflate).ReadToEnd();
    }

    static XmlDocument Load(string xml)
    {
        var doc = new XmlDocument { PreserveWhitespace = true };
        doc.LoadXml(xml);
        return doc;
    }

    public static string AutoPost(string action, string field, string value) => $"""
        <body onload="document.forms[0].submit()"><form method="post" action="{WebUtility.HtmlEncode(action)}">
        <input type="hidden" name="{field}" value="{value}"/><noscript><button>Continue</button></noscript></form></body>
        """;

    static IResult Html(string body) => Results.Content($"<!DOCTYPE html><html>{body}</html>", "text/html");

    static string Xml(DateTime time) => XmlConvert.ToString(time.ToUniversalTime(), XmlDateTimeSerializationMode.Utc);
}
