using System.Xml;

namespace SAML.Protocol.Proxy;

public class RequestAbstractType : SamlBaseType
{
    public static RequestAbstractType DeserializeUnchecked(XmlReader reader)
    {
        var document = new XmlDocument { PreserveWhitespace = true };
        document.Load(reader);
        var documentElement = document.DocumentElement ?? throw new("The XML document is empty.");
        return new(documentElement, out var _);
    }

    protected RequestAbstractType(System.Xml.XmlElement carrier) : base(carrier)
    {
    }

    [global::System.Diagnostics.CodeAnalysis.SetsRequiredMembers]
    internal RequestAbstractType(System.Xml.XmlElement carrier, out object witness) : this(carrier)
    {
        witness = default!;
    }

    public string? Destination
    {
        get
        {
            if (!Carrier_.HasAttribute("Destination"))
                return null;
            return Carrier_.GetAttribute("Destination");
        }
        init
        {
            value?.Also(it => { Carrier_.SetAttribute("Destination", it); });
        }
    }

    public string? Consent
    {
        get
        {
            if (!Carrier_.HasAttribute("Consent"))
                return null;
            return Carrier_.GetAttribute("Consent");
        }
        init
        {
            value?.Also(it => { Carrier_.SetAttribute("Consent", it); });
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

    public System.Xml.XmlElement? Extensions
    {
        get
        {
            return Carrier_["Extensions", "urn:oasis:names:tc:SAML:2.0:protocol"];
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
