using System.Xml;

namespace SAML.Protocol.Proxy;

public class StatusResponseType : RequestAbstractType
{
    public static StatusResponseType DeserializeUnchecked(XmlReader reader)
    {
        var document = new XmlDocument { PreserveWhitespace = true };
        document.Load(reader);
        var documentElement = document.DocumentElement ?? throw new("The XML document is empty.");
        return new(documentElement, out var _);
    }

    protected StatusResponseType(System.Xml.XmlElement carrier) : base(carrier)
    {
    }

    [global::System.Diagnostics.CodeAnalysis.SetsRequiredMembers]
    internal StatusResponseType(System.Xml.XmlElement carrier, out object witness) : this(carrier)
    {
        witness = default!;
    }

    public string? InResponseTo
    {
        get
        {
            if (!Carrier_.HasAttribute("InResponseTo"))
                return null;
            return Carrier_.GetAttribute("InResponseTo");
        }
        init
        {
            value?.Also(it => { Carrier_.SetAttribute("InResponseTo", it); });
        }
    }

    public required StatusType_Status Status
    {
        get => Carrier_["Status", "urn:oasis:names:tc:SAML:2.0:protocol"]?.Let(it =>
                   {
                       object witness;
                       return new StatusType_Status(it, out witness);
                   }) ??
               throw new global::Seriously.Proxy.MissingProxyMemberException(
                   "Required element \"Status\" is missing!");
        init => Carrier_.AppendChild(value.Carrier_);
    }
}
