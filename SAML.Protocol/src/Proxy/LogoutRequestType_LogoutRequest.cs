using System.Diagnostics.CodeAnalysis;
using System.Xml;
using Seriously.Proxy;

namespace SAML.Protocol.Proxy;

/// <summary>
/// <para>
/// Representation of SAML 2.0 "LogoutRequest" element.
/// </para>
///
/// <para>
/// Requests the cessation of a principal's session(s).
/// </para>
/// </summary>
/// <remarks>
/// See <a href="https://groups.oasis-open.org/higherlogic/ws/public/download/35389/sstc-saml-core-errata-2.0-wd-07.pdf">SAML 2.0 Core Errata</a>, Section 3.7.1.
/// </remarks>
public class LogoutRequestType_LogoutRequest : RequestAbstractType
{
    /// <summary>
    /// Parses the whole reader into a fresh document and wraps its root without checking that the
    /// root is a LogoutRequest, so a wrong element shows up only when a member is read.
    /// </summary>
    public static LogoutRequestType_LogoutRequest DeserializeUnchecked(XmlReader reader)
    {
        // Whitespace is kept so that text inside the document, including any signed content, reads
        // back exactly as it was received.
        var doc = new XmlDocument { PreserveWhitespace = true };
        doc.Load(reader);

        // A reader with no root element ends here with a plain exception instead of a null
        // wrapper.
        var root = doc.DocumentElement ?? throw new Exception(message: "The XML document is empty.");
        return new LogoutRequestType_LogoutRequest(root, witness: out _);
    }

    protected LogoutRequestType_LogoutRequest(XmlElement carrier) : base(carrier) { }

    /// <summary>
    /// The witness parameter only tells this constructor apart from the protected one;
    /// SetsRequiredMembers lets it wrap an element that already holds NameID without an object
    /// initializer.
    /// </summary>
    [SetsRequiredMembers]
    internal LogoutRequestType_LogoutRequest(XmlElement carrier, out object? witness) : this(carrier) => witness = null;

    /// <summary>
    /// Instantiates a new instance of this type that is bound to the created XML element.
    /// </summary>
    public LogoutRequestType_LogoutRequest(XmlDocument doc) : this(carrier: doc.CreateElement(prefix: "samlp", localName: "LogoutRequest", namespaceURI: "urn:oasis:names:tc:SAML:2.0:protocol"))
    {
        // The prefixes are declared on the root so that the samlp and saml prefixes of appended
        // children resolve in the serialized output.
        Carrier_.SetAttribute(name: "xmlns:samlp", value: "urn:oasis:names:tc:SAML:2.0:protocol");
        Carrier_.SetAttribute(name: "xmlns:saml", value: "urn:oasis:names:tc:SAML:2.0:assertion");
    }

    /// <summary>
    /// <para>
    /// 3.7.1 | <c>NameID</c> | <a href="#type-NameIDType"><c>NameIDType</c></a> Element | 1 | Identifies the principal that the requester desires be logged out.
    ///  </para>
    /// </summary>
    public required NameIdType_NameID NameId
    {
        // Reads the first NameID in the assertion namespace; an absent element throws instead of
        // returning null, because the member is required.
        get => Carrier_[localname: "NameID", ns: "urn:oasis:names:tc:SAML:2.0:assertion"]?.Let(it => new NameIdType_NameID(it, witness: out _)) ?? throw new MissingProxyMemberException(message: "Required element \"NameID\" is missing!");
        // Appends the given element, so it must belong to the same XmlDocument or AppendChild
        // fails; setting it twice leaves two NameID children.
        init => Carrier_.AppendChild(newChild: value.Carrier_);
    }

    /// <summary>
    /// <para>
    /// 3.7.1 | <c>SessionIndex</c> | <c>string</c> | <c>optional</c> | Identifies a particular session of the principal that is to be terminated.
    ///  </para>
    /// </summary>
    public string? SessionIndex
    {
        get => Carrier_.HasAttribute("SessionIndex")
                   ? Carrier_.GetAttribute("SessionIndex")
                   : null;
        // A null value leaves the attribute absent rather than writing an empty one.
        init => value?.Also(it => Carrier_.SetAttribute("SessionIndex", it));
    }

    /// <summary>
    /// <para>
    /// 3.7.1 | <c>NotOnOrAfter</c> | <c>dateTime</c> | <c>optional</c> | The time at which the request expires, after which the recipient may discard the message.
    ///  </para>
    /// </summary>
    public DateTime? NotOnOrAfter
    {
        get => Carrier_.HasAttribute("NotOnOrAfter")
                   ? Carrier_.GetAttribute("NotOnOrAfter").Let(it => XmlConvert.ToDateTime(it, XmlDateTimeSerializationMode.RoundtripKind))
                   : null;
        // RoundtripKind keeps the DateTimeKind, so a UTC value is written with a trailing Z and
        // reads back as UTC.
        init => value?.Also(it => Carrier_.SetAttribute("NotOnOrAfter", XmlConvert.ToString(it, XmlDateTimeSerializationMode.RoundtripKind)));

    }
}
