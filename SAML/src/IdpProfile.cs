/*
 * Builds the settings for one identity provider from its raw configuration and parsed metadata. It
 * derives service-provider URLs and routes under the profile's Id, picks a sign-on binding and its
 * endpoint, and looks up an HTTP-Redirect logout endpoint. It also loads the IdP's signing
 * certificate. The constructor throws when no usable sign-on service or signing certificate
 * exists, and it may switch off SLO on the shared raw profile.
 */
using Kotlin;
using SAML.Protocol.Proxy;
using Serilog;
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace SAML;

class IdpProfile
{
    /// <summary>
    /// Raw settings that the pass-through properties read; the constructor may set its SLO flag to
    /// false, which other holders of the same object will see.
    /// </summary>
    public RawIdpProfile Inner;

    public string Name   => Inner.Name;
    public string IdpMetadataUrl => Inner.MetadataUrl;
    public bool Enabled => Inner.Enabled;
    public string EntityId { get; }
    public string Id => Inner.Id;
    public string SignOnServiceUrl { get; }
    public BindingMethod SignOnMethod { get; }
    public string LogoutServiceUrl { get; }
    public bool WantAuthnRequestsSigned { get; }
    public bool SLO => Inner.SLO;
    public string SpUri { get; }
    public string SpRoute { get; }
    public string SpSloRoute { get; private set; } = "";
    public string SpSloUrl { get; private set; } = "";
    public X509Certificate2 CertificateSign { get; }

    public IdpProfile(SamlConfig samlConfig, Idp_EntityDescriptorType_EntityDescriptor entity, RawIdpProfile raw)
    {
        Inner = raw;

        SpUri = samlConfig.SpUrl.JoinPath(Id);
        SpRoute = samlConfig.SPRoute.JoinPath(Id);
        // Logout routes stay empty unless SLO is configured; they are cleared again below when the
        // IdP offers no HTTP-Redirect logout.
        if (SLO)
        {
            SpSloRoute = SpRoute.JoinPath("logout");
            SpSloUrl = SpUri.JoinPath("logout");
        }

        var method = raw.BindingMethod;
        // A non-null configured value overrides the metadata's flag; only a null configured value
        // falls back to the metadata.
        WantAuthnRequestsSigned = raw.WantAuthnRequestsSigned ?? entity.IdpSsoDescriptor.WantAuthnRequestsSigned;

        string? post = null, redirect = null;
        Log.Debug("{slo}", entity.IdpSsoDescriptor.Carrier_.OuterXml);
        // Only Redirect and POST entries are kept, and if several share a binding the last one
        // wins.
        foreach (var service in entity.IdpSsoDescriptor.SingleSignOnServices)
        {
            Log.Debug("{has} {get}", service.Carrier_.HasAttribute("Binding"), service.Carrier_.GetAttribute("Binding"));
            switch (service.Binding)
            {
                case ProtocolValues._urn_oasis_names_tc_SAML_2_0_bindings_HTTP_Redirect:
                    redirect = service.Location;
                    break;
                case ProtocolValues._urn_oasis_names_tc_SAML_2_0_bindings_HTTP_POST:
                    post = service.Location;
                    break;
                default:
                    continue;
            }
        }

        string? detectedUrl = null;
        if (method == null)
        {
            // With no configured binding, POST is preferred and the URL follows the chosen method.
            detectedUrl = post ?? redirect;
            // Let turns a non-null URL into its binding; metadata with only a Redirect entry gives
            // that URL and REDIRECT, while metadata with neither leaves both null.
            method = post?.Let(_ => BindingMethod.POST) ?? redirect?.Let(_ => BindingMethod.REDIRECT);
        }
        else if (method == BindingMethod.POST)
        {
            detectedUrl = post;
        }
        else
        {
            detectedUrl = redirect;
        }

        // A null URL means either that the configured binding is absent from the metadata (method
        // set) or that no binding was configured and the metadata has no POST or Redirect entry
        // (method null).
        if (detectedUrl == null)
        {
            if (method != null)
                throw new Exception($"The identity provider doesn't support {method} method.");
            throw new Exception($"The identity provider doesn't contain any Sign-On Service.");
        }
        Log.Information("Use {method} binding for {entity}.", method, Name);
        SignOnServiceUrl = detectedUrl;
        // method is non-null here, because a non-null detectedUrl only comes with a chosen or
        // configured binding.
        SignOnMethod = method.Value;

        if (WantAuthnRequestsSigned)
        {
            Log.Information("AuthnRequests will be signed for {entity}", Name);
        }

        // Takes the first HTTP-Redirect logout endpoint; other bindings are ignored, and it is
        // null when there is none.
        LogoutServiceUrl = entity.IdpSsoDescriptor.SingleLogoutServices
            .Where(s => s.Binding == ProtocolValues._urn_oasis_names_tc_SAML_2_0_bindings_HTTP_Redirect)
            .Select(s => s.Location)
            .FirstOrDefault();
        if (LogoutServiceUrl == null)
        {
            Log.Information("The IdP ({id}) doesn't sppport SLO via HTTP-Redirect.", Name);
            if (SLO)
            {
                // Mutates the shared raw profile, so the SLO property reads false afterwards, and
                // neither the metadata nor the setup page offers the logout route.
                Inner.SLO = false;
                SpSloRoute = SpSloUrl = "";
                Log.Information("SLO for {id} has been disabled.", Name);
            }
        }

        X509Certificate2? cert = null;
        foreach (var keyDescriptor in entity.IdpSsoDescriptor.KeyDescriptors)
        {
            // Descriptors without a use attribute count as signing keys, so encryption-only keys
            // are skipped.
            if (keyDescriptor.Use is null or "signing")
            {
                var text = keyDescriptor.KeyInfo?[
                    "X509Data",
                    "http://www.w3.org/2000/09/xmldsig#"
                    ]?[
                        "X509Certificate",
                        "http://www.w3.org/2000/09/xmldsig#"
                        ]
                    ?.InnerText;

                if (text != null)
                {
                    // The element text is decoded from base64 into certificate bytes; the first
                    // descriptor that yields text wins.
                    cert = X509CertificateLoader.LoadCertificate(Convert.FromBase64String(text));
                    break;
                }
            }
        }
        CertificateSign = cert ?? throw new Exception("The IdP metadata doesn't include signing KeyInfo!");

        // The entity ID comes from the metadata, not from configuration.
        EntityId = entity.EntityId;
    }
}
