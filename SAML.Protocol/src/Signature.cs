/*
 * Signature support. Signable gives types an optional ds:Signature element. An XmlDocument
 * extension finds the Signature child of the document's first element child and returns null if
 * either is absent. An exception type carries a signing key.
 */
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using System.Xml.Serialization;

namespace SAML.Protocol;

[XmlRoot("")]
[Seriously.Attributes.NamespaceBinding("ds", NamespaceProvider.NS_ds, true)]
internal abstract class Signable
{
    [XmlElement("Signature", Namespace = NamespaceProvider.NS_ds)]
    public XmlElement? Signature { get; set; }
}

public static class XmlDocumentSignatureExtension
{
    extension(XmlDocument doc)
    {
        public XmlElement? GetDetachedSignature() =>
            doc.ChildNodes.OfType<XmlElement>().FirstOrDefault()?["Signature", NamespaceProvider.NS_ds];
    }
}

internal class InvalidSignatureException(System.Security.Cryptography.AsymmetricAlgorithm signingKey) : Exception
{
    public System.Security.Cryptography.AsymmetricAlgorithm SigningKey { get; } = signingKey;
}
