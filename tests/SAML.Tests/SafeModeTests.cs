/*
 * Starts a fresh service in each test with no IdP profiles and no SSO user, then checks what it
 * still serves. That is the build string, the setup page, and signed metadata whose key survives a
 * restart, while the sign-on routes give 404. One test walks through settings that must make the
 * process exit with a non-zero code, including an IdP profile whose metadata comes from an
 * IdpServer that is later disposed.
 */
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using IdP;

namespace SAML.Tests;

/// <summary>The start, /build, /setup and the metadata with no SSO user: the service runs in safe mode.</summary>
public class SafeModeTests
{
    [Fact]
    public void BuildAnswersWithVersionAndCommit()
    {
        using var service = new Service();
        service.WriteSettings();
        Assert.True(service.Start(), service.Output.ToString());
        // Expects four dotted numbers, then eight lowercase hex digits.
        Assert.Matches(@"^SAML build: \d+\.\d+\.\d+\.\d+ - [0-9a-f]{8}$", service.Get("/build"));
    }

    [Fact]
    public void SetupListsAcsUrlAndEntityId()
    {
        using var service = new Service();
        service.WriteSettings();
        Assert.True(service.Start(), service.Output.ToString());
        var setup = service.Get("/setup");
        Assert.Contains($"\"SSO/ACS Url\": \"{service.Url}/saml/post\"", setup);
        Assert.Contains($"\"EntityID/Metadata Url\": \"{service.Url}/saml/metadata\"", setup);
    }

    [Fact]
    public void MetadataIsSignedWithItsOwnCertificateAndKeptAcrossRestarts()
    {
        using var service = new Service();
        service.WriteSettings();
        Assert.True(service.Start(), service.Output.ToString());
        // The certificate text is returned so that the second start can be compared with it;
        // data/key.pfx is what carries it across starts.
        var first = VerifiedCertificate(service.Get("/saml/metadata"), service.Url);
        Assert.True(File.Exists(Path.Combine(service.Dir, "data", "key.pfx")));

        Assert.True(service.Start(), service.Output.ToString());
        Assert.Equal(first, VerifiedCertificate(service.Get("/saml/metadata"), service.Url));
    }

    /// <summary>
    /// Checks that the root is an EntityDescriptor for this service, then verifies the signature
    /// against the certificate embedded in the same document and returns that certificate's base64
    /// text. Whitespace is preserved because the digest covers the exact text, and the true
    /// argument checks only the signature, not the certificate's chain.
    /// </summary>
    static string VerifiedCertificate(string xml, string url)
    {
        var doc = new XmlDocument { PreserveWhitespace = true };
        doc.LoadXml(xml);
        Assert.Equal("EntityDescriptor", doc.DocumentElement!.LocalName);
        Assert.Equal(url + "/saml/metadata", doc.DocumentElement.GetAttribute("entityID"));
        var text = doc.GetElementsByTagName("X509Certificate", SignedXml.XmlDsigNamespaceUrl)[0]!.InnerText;
        var signed = new SignedXml(doc);
        signed.LoadXml((XmlElement)doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0]!);
        Assert.True(signed.CheckSignature(X509CertificateLoader.LoadCertificate(Convert.FromBase64String(text)), true));
        return text;
    }

    [Fact]
    public void BadSettingsStopTheStart()
    {
        using var service = new Service();
        void Refused()
        {
            Assert.False(service.Start());
            Assert.NotEqual(0, service.Process!.ExitCode);
        }
        service.WriteSettings();
        var path = Path.Combine(service.Dir, "samlsettings.json");
        // Removes the ServiceUrl member.
        File.WriteAllLines(path, File.ReadAllLines(path).Where(line => !line.Contains("ServiceUrl")));
        Refused();
        service.WriteSettings();
        // Makes the port in LocalBinding not a number.
        File.WriteAllText(path, File.ReadAllText(path).Replace($"\"LocalBinding\": \"127.0.0.1:{service.Port}\"", "\"LocalBinding\": \"127.0.0.1:port\""));
        Refused();
        var url = $"http://127.0.0.1:{Service.FreePort()}";
        // Builds a profile with the given Id; the IdP at url answers its metadata request while it
        // runs.
        string Profile(string id) => $$"""{ "Name": "A", "Id": "{{id}}", "MetadataUrl": "{{url}}/metadata", "TrustMetadata": true }""";
        var idp = IdpServer.Start(new IdpOptions { Url = url, EntityId = url }).Result;
        // An Id of a-1 is refused, while a1 starts.
        service.WriteSettings(profiles: Profile("a-1"));
        Refused();
        service.WriteSettings(profiles: Profile("a1"));
        Assert.True(service.Start(), service.Output.ToString());
        // Once the IdP has gone its metadata can't be fetched.
        idp.DisposeAsync().AsTask().Wait();
        Refused();
    }

    [Fact]
    public void SafeModeServesNoSignOnRoutes()
    {
        using var service = new Service();
        service.WriteSettings();
        Assert.True(service.Start(), service.Output.ToString());
        Assert.Equal(HttpStatusCode.NotFound, service.Http.PostAsync(service.Url + "/saml/post", null).Result.StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, service.Http.GetAsync(service.Url + "/saml/broker/logck").Result.StatusCode);
    }
}
