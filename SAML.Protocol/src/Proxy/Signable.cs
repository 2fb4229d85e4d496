/*
 * Base wrapper for elements that can carry an XML-DSig Signature as a direct child, with a
 * property that reads that signature and replaces it.
 */
namespace SAML.Protocol.Proxy;

using global::System;
using global::System.Xml;

public class Signable : Seriously.Proxy.Proxy
{

    public static new Signable DeserializeUnchecked(XmlReader reader)
    {
        var xmlDoc = new XmlDocument { PreserveWhitespace = true };

        xmlDoc.Load(reader);

        var root = xmlDoc.DocumentElement;

        if (root == null) throw new Exception("The XML document is empty.");

        return new(root, out _);

    }

    protected Signable(XmlElement carrier) : base(carrier)
    {
    }

    [System.Diagnostics.CodeAnalysis.SetsRequiredMembers]
    internal Signable(XmlElement carrier, out object witness) : this(carrier)
    {
        witness = null!;
    }

    public XmlElement? Signature
    {
        get => Carrier_["Signature", "http://www.w3.org/2000/09/xmldsig#"];
        // Assigning null does nothing, so it cannot remove a signature. Otherwise the first direct
        // Signature child is removed, and a deep copy of the given element is imported into this
        // document and appended as the last child, leaving the caller's element where it was.
        set => value?.Also(it =>
        {
            if (Carrier_["Signature", "http://www.w3.org/2000/09/xmldsig#"] is XmlElement element) Carrier_.RemoveChild(element);
            var node = Carrier_.OwnerDocument.ImportNode(it, true);
            Carrier_.AppendChild(node);
        });
    }

}
