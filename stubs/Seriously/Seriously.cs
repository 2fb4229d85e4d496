// Stand-in for the runtime that the generated SAML proxies derive from: only the members that the
// proxies and the service call. A proxy is a typed view over one XmlElement, its carrier.
using System;
using System.Xml;

namespace Seriously.Proxy
{
    public class Proxy(XmlElement carrier)
    {
        public XmlElement Carrier_ { get; } = carrier;
    }

    /// <summary>Thrown when a required element or attribute is absent from the carrier.</summary>
    public class MissingProxyMemberException(string message) : Exception(message) { }
}

namespace Seriously.Attributes
{
    /// <summary>Binds an XML namespace prefix to a serialization model.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class NamespaceBindingAttribute(string prefix, string ns, bool inherited = false) : Attribute
    {
        public string Prefix { get; } = prefix;
        public string Namespace { get; } = ns;
        public bool Inherited { get; } = inherited;
    }
}
