/*
 * Downloads an identity provider's metadata document over HTTP, parses it into an entity
 * descriptor and, unless the profile trusts it, checks it before handing it back. LoadMetadata
 * blocks the calling thread until the download ends, and reports each failure it handles by
 * logging and returning null, so callers test for null rather than catching. One HttpClient that
 * follows redirects serves every call and is released by Dispose.
 */
using System.Xml;
using System.Security.Cryptography;

using Serilog;

using SAML.Protocol.Extension;
using SAML.Protocol.Proxy;

using Idp_EntityDescriptorType_EntityDescriptor = SAML.Protocol.Proxy.Idp_EntityDescriptorType_EntityDescriptor;

namespace SAML;

sealed class IdpLoader : IDisposable {
    private readonly DebugFlags debugFlags;

    const int httpClientSecondTimeout = 10000;

    private readonly HttpClient client;

    public IdpLoader(DebugFlags debugFlags) {
        this.debugFlags = debugFlags;
        HttpClientHandler handler = new HttpClientHandler {
            AllowAutoRedirect = true,
            // CRL checking is disabled because the IdP's HTTPS site doesn't provide a CRL,
            // which makes .NET fail to establish the HTTPS connection.
            CheckCertificateRevocationList = false,
        };
        client = new HttpClient(handler) {
            Timeout = new TimeSpan(0, 0, httpClientSecondTimeout)
        };
    }

    public Idp_EntityDescriptorType_EntityDescriptor? LoadMetadata(string metadataUrl, bool trust) {
        using CancellationTokenSource source = new CancellationTokenSource();
        var token = source.Token;
        Log.Information("Loading metadata from: {url}", metadataUrl);
        HttpResponseMessage response;
        try {
            // Task.Run with GetResult turns the async call into a blocking one; network errors and
            // timeouts land in the catch below.
            response = Task.Run(async () => await client.GetAsync(metadataUrl, token)).GetAwaiter().GetResult();
        } catch (Exception ex) {
            Log.Error(ex, "Fail to fetch IdP Metadata.\n\t{msg}", ex.Message);
            Log.Debug("{ex}", ex);
            return null;
        }
        // Only 200 counts as success; any other status, including other 2xx codes, is rejected.
        if (response.StatusCode != System.Net.HttpStatusCode.OK) {
            Log.Error("Fail to load metadata. Status code: {code}", response.StatusCode);
            return null;
        }

        using var stream = response.Content.ReadAsStream();
        if (debugFlags.HasFlag(DebugFlags.LOG_SAML_PROTOCOL)) {
            Log.Debug("IdP metadata size: {size}B", stream.Length);
        }
        // Fragment conformance lets the reader accept content that is not a single rooted
        // document.
        using var reader = XmlReader.Create(stream, new XmlReaderSettings { ConformanceLevel = ConformanceLevel.Fragment });
        // Read from the request tied to the response, so the scheme reflects where the document
        // was actually fetched from.
        var isHttps = response.RequestMessage?.RequestUri?.Scheme == Uri.UriSchemeHttps;
        Idp_EntityDescriptorType_EntityDescriptor? metadata;
        try {
            metadata = Idp_EntityDescriptorType_EntityDescriptor.DeserializeUnchecked(reader);
        } catch (Exception ex) {
            Log.Error(ex, "Fail deserialize.\n\t{msg}", ex.Message);
            // Print out the received XML data
            // Move the stream back to the start to read the entire content
            stream.Seek(0, SeekOrigin.Begin);
            // The raw XML is dumped only when Debug logging is on and the SAML protocol flag is
            // also set.
            if (Log.IsEnabled(Serilog.Events.LogEventLevel.Debug)) {
                using StreamReader streamReader = new(stream);
                if (debugFlags.HasFlag(DebugFlags.LOG_SAML_PROTOCOL)) {
                    Log.Debug("Xml received:\n{xml}", streamReader.ReadToEnd());
                }
            }
            return null;
        }
        
        if (trust) {
            Log.Warning("Skip metadata verification for {MetadataURL}", metadataUrl);
        } else {
            try {
                // use HTTPS, no need to verify.
                if (!isHttps && metadata.Verify() != true) {
                    Log.Error("Fail to verify the integrity of the IdP Metadata");
                    return null;
                }
            } catch (CryptographicException ex) {
                // Only cryptographic errors are turned into a null result here; other exceptions
                // from Verify reach the caller.
                Log.Error(ex, "Cryptographic error: {msg}", ex.Message);
                return null;
            }
        }

        return metadata;
    }

    public void Dispose() {
        client.Dispose();
    }
}
