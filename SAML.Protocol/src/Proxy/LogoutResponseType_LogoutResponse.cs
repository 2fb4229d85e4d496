using System.Diagnostics.CodeAnalysis;
using System.Xml;
using Seriously.Proxy;

namespace SAML.Protocol.Proxy;

/// <summary>
/// <para>
/// Representation of SAML 2.0 "LogoutResponse" element.
/// </para>
///
/// <para>
/// Returns status information in response to a requested cessation of a principal's session(s).
/// </para>
/// </summary>
/// <remarks>
/// See <a href="https://groups.oasis-open.org/higherlogic/ws/public/download/32368/sstc-saml-core-errata-2.0-wd-06.pdf">SAML 2.0 Core Errata</a>, Section 3.7.2.
/// </remarks>
public class LogoutResponseType_LogoutResponse : StatusResponseType
{
    /// <summary>
    /// Wraps the root of the loaded document without checking that it is a LogoutResponse; an empty
    /// input throws.
    /// </summary>
    public static LogoutResponseType_LogoutResponse DeserializeUnchecked(XmlReader reader)
    {
        // Whitespace is preserved so that the text reads back unchanged.
        var doc = new XmlDocument { PreserveWhitespace = true };
        doc.Load(reader);

        var root = doc.DocumentElement ?? throw new Exception(message: "The XML document is empty.");
        return new LogoutResponseType_LogoutResponse(root, witness: out _);
    }

    protected LogoutResponseType_LogoutResponse(XmlElement carrier) : base(carrier) { }

    [SetsRequiredMembers]
    internal LogoutResponseType_LogoutResponse(XmlElement carrier, out object? witness) : this(carrier) => witness = null;

    /// <summary>
    /// Instantiates a new instance of this type that is bound to the created XML element.
    /// </summary>
    public LogoutResponseType_LogoutResponse(XmlDocument doc) : this(carrier: doc.CreateElement(prefix: "samlp", localName: "LogoutResponse", namespaceURI: "urn:oasis:names:tc:SAML:2.0:protocol"))
    {
        // Declaring both prefixes on the root keeps the protocol and assertion children that are
        // added later under short prefixes.
        Carrier_.SetAttribute(name: "xmlns:samlp", value: "urn:oasis:names:tc:SAML:2.0:protocol");
        Carrier_.SetAttribute(name: "xmlns:saml", value: "urn:oasis:names:tc:SAML:2.0:assertion");
    }

    /// <summary>
    /// <c>Reason</c> | <c>anyURI</c> | <c>optional</c> | An indication of the reason for the logout, in the form of a URI reference.
    /// </summary>
    public string? Reason
    {
        get => Carrier_.HasAttribute("Reason")
                   ? Carrier_.GetAttribute("Reason")
                   : null;
        // Null means the attribute is omitted; the value is stored as given, with no URI check.
        init => value?.Also(it => Carrier_.SetAttribute("Reason", it));
    }
}
