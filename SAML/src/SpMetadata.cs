/*
 * Builds the SP's SAML metadata document, signs it when a signature is produced, and serves it as
 * XML. The constructor generates it once and registers Generate as the certificate service's
 * renewal callback, so each renewal rebuilds entityDescriptor and SignedXmlString from the current
 * certificate. OnMetadata writes whatever SignedXmlString holds at request time.
 */
using System.Xml;
using Microsoft.AspNetCore.Http;
using Serilog;
using SAML.Protocol.Extension;
using Saml = SAML.Protocol.Proxy;

namespace SAML;

public class SpMetadata
{
    private readonly SamlConfig _conf;
    private readonly ICertificateService _certificateProvider;
    /// <summary>
    /// Holds the most recently generated descriptor, replaced on each call to Generate.
    /// </summary>
    internal Saml.SpSso_EntityDescriptorType_EntityDescriptor entityDescriptor
    {
        get; private set;
    }


    /// <summary>
    /// Returns the write's task, so the route awaits it before the response completes.
    /// </summary>
    internal static async Task OnMetadata(HttpContext context, SpMetadata metadata)
    {
        context.Response.ContentType = "text/xml";
        await context.Response.WriteAsync(metadata.SignedXmlString);
    }
    public SpMetadata(
        SamlConfig conf,
        ICertificateService certificateProvider)
    {
        _certificateProvider = certificateProvider;
        _conf = conf;
        // Registered before the first Generate, so every later certificate renewal rebuilds the
        // metadata.
        _certificateProvider.OnCertificateRenewed = Generate;

        Generate();

        // If no metadata was produced, the process exits with code -1 instead of running without
        // it.
        if (SignedXmlString is null || entityDescriptor is null)
        {
            Log.Error("Internal error in creating SP Metadata.");
            Environment.Exit(-1);
            return;
        }
    }

    /// <summary>
    /// Builds the EntityDescriptor from the current certificate and config, signs it, and stores
    /// both the descriptor and its serialized XML.
    /// </summary>
    private void Generate()
    {
        var idpVerificationCert = _certificateProvider.CertificateSign;
        var keyInfo = new System.Security.Cryptography.Xml.KeyInfo();
        keyInfo.AddClause(new System.Security.Cryptography.Xml.KeyInfoX509Data(idpVerificationCert));
        var bindings = new[] {
            "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Redirect",
            "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST"
        };
        var doc = new XmlDocument();
        // ValidUntil is the certificate's NotAfter, so the metadata's validity ends with the
        // certificate.
        var entityDescriptor = new Saml.SpSso_EntityDescriptorType_EntityDescriptor(doc)
        {
            ValidUntil = idpVerificationCert.NotAfter,
            EntityId = _conf.EntityId,
            SpSsoDescriptor = new Saml.SpSsoDescriptorType_SPSSODescriptor(doc)
            {
                KeyDescriptors =
                [
                    new Saml.KeyDescriptorType_KeyDescriptor(doc)
                    {
                        Use = "signing",
                        KeyInfo = keyInfo.GetXml(),
                    }
                ],
                SingleLogoutServices =
                    from profile in _conf.IdpProfiles
                    where profile is not null && (!string.IsNullOrEmpty(profile.SpSloUrl))
                    from method in bindings
                    select new Saml.EndpointType_SingleLogoutService(doc) {
                        // Each profile with a non-empty SpSloUrl gets one endpoint per binding:
                        // two such profiles give 2 × 2 = 4 SingleLogoutService entries, and null
                        // profiles are skipped.
                        Binding = method,
                        Location = profile.SpSloUrl
                    },
                AssertionConsumerServices =
                [
                    new Saml.IndexedEndpointType_AssertionConsumerService(doc)
                    {
                        Binding = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST",
                        Location = _conf.AcsUrl,
                        Index = 0
                    },
                ]
            }
        };
        this.entityDescriptor = entityDescriptor;

        doc.AppendChild(this.entityDescriptor.Carrier_);

        // A null signature leaves the metadata unsigned; otherwise it is prepended, matching SAML
        // metadata's rule that Signature comes first in EntityDescriptor.
        var signature = this.entityDescriptor.GetSignatureElement(_certificateProvider.SigningKey);
        if (signature is not null)
        {
            this.entityDescriptor
                .Carrier_
                .PrependChild(signature);
        }

        // Serialized after the signature is inserted, so the stored string includes it.
        SignedXmlString = this.entityDescriptor.ToXmlString();
    }

    /// <summary>
    /// Read by OnMetadata for every request and by the constructor's null check after the first
    /// Generate.
    /// </summary>
    internal string? SignedXmlString
    {
        get; private set;
    }

}
