using System.Xml;

namespace SAML.Protocol.Proxy;

public class AssertionType_Assertion : SamlBaseType
{
    public static AssertionType_Assertion DeserializeUnchecked(XmlReader reader)
    {
        var document = new XmlDocument { PreserveWhitespace = true };
        document.Load(reader);
        var documentElement = document.DocumentElement ?? throw new("The XML document is empty.");
        return new(documentElement, out var _);
    }

    protected AssertionType_Assertion(System.Xml.XmlElement carrier) : base(carrier)
    {
    }

    [global::System.Diagnostics.CodeAnalysis.SetsRequiredMembers]
    internal AssertionType_Assertion(System.Xml.XmlElement carrier, out object witness) : this(carrier)
    {
        witness = default!;
    }

    public AssertionType_Assertion(System.Xml.XmlDocument doc) : this(doc.CreateElement("saml", "Assertion",
        "urn:oasis:names:tc:SAML:2.0:assertion"))
    {
        Carrier_.SetAttribute("xmlns:samlp", "urn:oasis:names:tc:SAML:2.0:protocol");
        Carrier_.SetAttribute("xmlns:saml", "urn:oasis:names:tc:SAML:2.0:assertion");
    }

    public SubjectType_Subject? Subject
    {
        get
        {
            var __el = Carrier_["Subject", "urn:oasis:names:tc:SAML:2.0:assertion"];
            if (__el == null)
                return null;
            return __el.Let(it =>
            {
                object witness;
                return new SubjectType_Subject(it, out witness);
            });
        }
        init
        {
            (value)?.Also(it =>
            {
                Carrier_.AppendChild(it.Carrier_);
            });
        }
    }

    public System.Xml.XmlElement? Conditions
    {
        get
        {
            return Carrier_["Conditions", "urn:oasis:names:tc:SAML:2.0:assertion"];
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

    public System.Xml.XmlElement? Advice
    {
        get
        {
            return Carrier_["Advice", "urn:oasis:names:tc:SAML:2.0:assertion"];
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

    public required IssuerType_Issuer Issuer
    {
        get => Carrier_["Issuer", "urn:oasis:names:tc:SAML:2.0:assertion"]?.Let(it =>
                   {
                       object witness;
                       return new IssuerType_Issuer(it, out witness);
                   }) ??
               throw new global::Seriously.Proxy.MissingProxyMemberException(
                   "Required element \"Issuer\" is missing!");
        init => Carrier_.AppendChild(value.Carrier_);
    }

    public AttributeStatementType_AttributeStatement? AttributeStatement
    {
        get
        {
            var __el = Carrier_["AttributeStatement", "urn:oasis:names:tc:SAML:2.0:assertion"];
            if (__el == null)
                return null;
            return __el.Let(it =>
            {
                object witness;
                return new AttributeStatementType_AttributeStatement(it, out witness);
            });
        }
        init
        {
            (value)?.Also(it =>
            {
                Carrier_.AppendChild(it.Carrier_);
            });
        }
    }
}
