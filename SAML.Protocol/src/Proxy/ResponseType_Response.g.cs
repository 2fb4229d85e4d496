using System.Xml;

namespace SAML.Protocol.Proxy;

public class ResponseType_Response : StatusResponseType
{
    public static ResponseType_Response DeserializeUnchecked(XmlReader reader)
    {
        var document = new XmlDocument { PreserveWhitespace = true };
        document.Load(reader);
        var documentElement = document.DocumentElement ?? throw new("The XML document is empty.");
        return new(documentElement, out var _);
    }

    protected ResponseType_Response(System.Xml.XmlElement carrier) : base(carrier)
    {
    }

    [global::System.Diagnostics.CodeAnalysis.SetsRequiredMembers]
    internal ResponseType_Response(System.Xml.XmlElement carrier, out object witness) : this(carrier)
    {
        witness = default!;
    }

    public ResponseType_Response(System.Xml.XmlDocument doc) : this(
        doc.CreateElement("samlp", "Response", "urn:oasis:names:tc:SAML:2.0:protocol"))
    {
        Carrier_.SetAttribute("xmlns:samlp", "urn:oasis:names:tc:SAML:2.0:protocol");
        Carrier_.SetAttribute("xmlns:saml", "urn:oasis:names:tc:SAML:2.0:assertion");
    }

    public AssertionType_Assertion? Assertion
    {
        get
        {
            var __el = Carrier_["Assertion", "urn:oasis:names:tc:SAML:2.0:assertion"];
            if (__el == null)
                return null;
            return __el.Let(it =>
            {
                object witness;
                return new AssertionType_Assertion(it, out witness);
            });
        }
        init
        {
            (value)?.Also(it =>
            {
                var __imported = it.Carrier_.OwnerDocument == Carrier_.OwnerDocument ? it.Carrier_ : Carrier_.OwnerDocument.ImportNode(it.Carrier_, true);
                Carrier_.AppendChild(__imported);
            });
        }
    }

    public System.Xml.XmlElement? EncryptedAssertion
    {
        get
        {
            return Carrier_["EncryptedAssertion", "urn:oasis:names:tc:SAML:2.0:assertion"];
        }
        init
        {
            (value)?.Also(it =>
            {
                var __imported = Carrier_.OwnerDocument.ImportNode(it, true);
                Carrier_.AppendChild(__imported);
            });
        }
    }
}
