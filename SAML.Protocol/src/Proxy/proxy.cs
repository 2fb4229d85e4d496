using Seriously;
using Seriously.Proxy;
using System;
using System.CodeDom.Compiler;
using System.Xml;

#nullable enable

namespace SAML.Protocol.Proxy {
	[GeneratedCode("Seriously", "2.2.9+2b07d")]
	public class StatusType_Status : Seriously.Proxy.Proxy {
		public static StatusType_Status DeserializeUnchecked(XmlReader reader) {
			var doc = new XmlDocument() {PreserveWhitespace = true};
			doc.Load(reader);
			var elem = doc.DocumentElement;
			if(elem == null) {
				throw new Exception("The XML document is empty.");
			}
			return new StatusType_Status(elem, out _);
		}

		protected StatusType_Status(XmlElement carrier) : base(carrier) {
		}

		[System.Diagnostics.CodeAnalysis.SetsRequiredMembers]
		internal StatusType_Status(XmlElement carrier, out object witness) : this(carrier) {
			witness = null;
		}

		public StatusType_Status(XmlDocument doc) : this(doc.CreateElement("samlp", "Status", "urn:oasis:names:tc:SAML:2.0:protocol")) { }
		public required CodeType_StatusCode StatusCode {
			get => Carrier_["StatusCode", "urn:oasis:names:tc:SAML:2.0:protocol"]?.Let(it => new CodeType_StatusCode(it, out _)) ?? throw new MissingProxyMemberException("Required element \"StatusCode\" is missing!");
			init => Carrier_.AppendChild(value.Carrier_);
		}

		public XmlElement? StatusMessage {
			get => Carrier_["StatusMessage", "urn:oasis:names:tc:SAML:2.0:protocol"];
			init => value?.Also(it => {
				var imported = Carrier_.OwnerDocument.ImportNode(it, true);
				Carrier_.AppendChild(imported);
			});
		}

		public XmlElement? StatusDetail {
			get => Carrier_["StatusDetail", "urn:oasis:names:tc:SAML:2.0:protocol"];
			init => value?.Also(it => {
				var imported = Carrier_.OwnerDocument.ImportNode(it, true);
				Carrier_.AppendChild(imported);
			});
		}
	}
}

namespace SAML.Protocol.Proxy {
	[GeneratedCode("Seriously", "2.2.9+2b07d")]
	public class SamlBaseType : Signable {
		public static SamlBaseType DeserializeUnchecked(XmlReader reader) {
			var doc = new XmlDocument() {PreserveWhitespace = true};
			doc.Load(reader);
			var elem = doc.DocumentElement;
			if(elem == null) {
				throw new Exception("The XML document is empty.");
			}
			return new SamlBaseType(elem, out _);
		}

		protected SamlBaseType(XmlElement carrier) : base(carrier) {
			if(!Carrier_.HasAttribute("Version")) {
				Version = "2.0";
			}
		}

		[System.Diagnostics.CodeAnalysis.SetsRequiredMembers]
		internal SamlBaseType(XmlElement carrier, out object witness) : this(carrier) {
			witness = null;
		}

		public required string Id { get => Carrier_.HasAttribute("ID") ? Carrier_.GetAttribute("ID") : throw new MissingProxyMemberException("Required attribute \"ID\" is missing!"); init => Carrier_.SetAttribute("ID", value); }
		public string Version { get => Carrier_.HasAttribute("Version") ? Carrier_.GetAttribute("Version") : throw new MissingProxyMemberException("Required attribute \"Version\" is missing!"); init => Carrier_.SetAttribute("Version", value); }
		public required DateTime IssueInstant { get => Carrier_.HasAttribute("IssueInstant") ? Carrier_.GetAttribute("IssueInstant").Let(it => XmlConvert.ToDateTime(it, XmlDateTimeSerializationMode.RoundtripKind)) : throw new MissingProxyMemberException("Required attribute \"IssueInstant\" is missing!"); init => Carrier_.SetAttribute("IssueInstant", XmlConvert.ToString(value, XmlDateTimeSerializationMode.RoundtripKind)); }
	}
}

namespace SAML.Protocol.Proxy {
	[GeneratedCode("Seriously", "2.2.9+2b07d")]
	public class SubjectType_Subject : Seriously.Proxy.Proxy {
		public static SubjectType_Subject DeserializeUnchecked(XmlReader reader) {
			var doc = new XmlDocument() {PreserveWhitespace = true};
			doc.Load(reader);
			var elem = doc.DocumentElement;
			if(elem == null) {
				throw new Exception("The XML document is empty.");
			}
			return new SubjectType_Subject(elem, out _);
		}

		protected SubjectType_Subject(XmlElement carrier) : base(carrier) {
		}

		[System.Diagnostics.CodeAnalysis.SetsRequiredMembers]
		internal SubjectType_Subject(XmlElement carrier, out object witness) : this(carrier) {
			witness = null;
		}

		public SubjectType_Subject(XmlDocument doc) : this(doc.CreateElement("saml", "Subject", "urn:oasis:names:tc:SAML:2.0:assertion")) { }
		public NameIdType_NameID? NameId {
			get => Carrier_["NameID", "urn:oasis:names:tc:SAML:2.0:assertion"]?.Let(it => new NameIdType_NameID(it, out _));
			init => value?.Also(_ => Carrier_.AppendChild(_.Carrier_));
		}

		public required SubjectConfirmationType_SubjectConfirmation SubjectConfirmation {
			get => Carrier_["SubjectConfirmation", "urn:oasis:names:tc:SAML:2.0:assertion"]?.Let(it => new SubjectConfirmationType_SubjectConfirmation(it, out _)) ?? throw new MissingProxyMemberException("Required element \"SubjectConfirmation\" is missing!");
			init => Carrier_.AppendChild(value.Carrier_);
		}

	}
}

namespace SAML.Protocol.Proxy {
	[GeneratedCode("Seriously", "2.2.9+2b07d")]
	public class IssuerType_Issuer : Seriously.Proxy.Proxy {
		public static IssuerType_Issuer DeserializeUnchecked(XmlReader reader) {
			var doc = new XmlDocument() {PreserveWhitespace = true};
			doc.Load(reader);
			var elem = doc.DocumentElement;
			if(elem == null) {
				throw new Exception("The XML document is empty.");
			}
			return new IssuerType_Issuer(elem, out _);
		}

		protected IssuerType_Issuer(XmlElement carrier) : base(carrier) {
		}

		[System.Diagnostics.CodeAnalysis.SetsRequiredMembers]
		internal IssuerType_Issuer(XmlElement carrier, out object witness) : this(carrier) {
			witness = null;
		}

		public IssuerType_Issuer(XmlDocument doc) : this(doc.CreateElement("saml", "Issuer", "urn:oasis:names:tc:SAML:2.0:assertion")) { }
		public string? Format {
			get => Carrier_.HasAttribute("Format") ? Carrier_.GetAttribute("Format") : null;
			init => value?.Also(_ => Carrier_.SetAttribute("Format", _));
		}

		public required string Name {
			get => Carrier_.InnerText is var it and not "" ? it : throw new MissingProxyMemberException("Required element \"Name\" is empty!");
			init => Carrier_.InnerText = value;
		}
	}
}

namespace SAML.Protocol.Proxy {
	[GeneratedCode("Seriously", "2.2.9+2b07d")]
	public class AttributeStatementType_AttributeStatement : StatementAbstractType {
		public static AttributeStatementType_AttributeStatement DeserializeUnchecked(XmlReader reader) {
			var doc = new XmlDocument() {PreserveWhitespace = true};
			doc.Load(reader);
			var elem = doc.DocumentElement;
			if(elem == null) {
				throw new Exception("The XML document is empty.");
			}
			return new AttributeStatementType_AttributeStatement(elem, out _);
		}

		protected AttributeStatementType_AttributeStatement(XmlElement carrier) : base(carrier) {
		}

		[System.Diagnostics.CodeAnalysis.SetsRequiredMembers]
		internal AttributeStatementType_AttributeStatement(XmlElement carrier, out object witness) : this(carrier) {
			witness = null;
		}

		public AttributeStatementType_AttributeStatement(XmlDocument doc) : this(doc.CreateElement("saml", "AttributeStatement", "urn:oasis:names:tc:SAML:2.0:assertion")) { }
		public required XmlElement Attribute {
			get => Carrier_["Attribute", "urn:oasis:names:tc:SAML:2.0:assertion"] ?? throw new MissingProxyMemberException("Required element \"Attribute\" is missing!");
			init {
				var imported = Carrier_.OwnerDocument.ImportNode(value, true);
				Carrier_.AppendChild(imported);
			}
		}
	}
}

namespace SAML.Protocol.Proxy {
	[GeneratedCode("Seriously", "2.2.9+2b07d")]
	public class CodeType_StatusCode : Seriously.Proxy.Proxy {
		public static CodeType_StatusCode DeserializeUnchecked(XmlReader reader) {
			var doc = new XmlDocument() {PreserveWhitespace = true};
			doc.Load(reader);
			var elem = doc.DocumentElement;
			if(elem == null) {
				throw new Exception("The XML document is empty.");
			}
			return new CodeType_StatusCode(elem, out _);
		}

		protected CodeType_StatusCode(XmlElement carrier) : base(carrier) {
		}

		[System.Diagnostics.CodeAnalysis.SetsRequiredMembers]
		internal CodeType_StatusCode(XmlElement carrier, out object witness) : this(carrier) {
			witness = null;
		}

		public CodeType_StatusCode(XmlDocument doc) : this(doc.CreateElement("samlp", "StatusCode", "urn:oasis:names:tc:SAML:2.0:protocol")) { }
		public required string Value { get => Carrier_.HasAttribute("Value") ? Carrier_.GetAttribute("Value") : throw new MissingProxyMemberException("Required attribute \"Value\" is missing!"); init => Carrier_.SetAttribute("Value", value); }
	}
}

namespace SAML.Protocol.Proxy {
	[GeneratedCode("Seriously", "2.2.9+2b07d")]
	public class NameIdType_NameID : Seriously.Proxy.Proxy {
		public static NameIdType_NameID DeserializeUnchecked(XmlReader reader) {
			var doc = new XmlDocument() {PreserveWhitespace = true};
			doc.Load(reader);
			var elem = doc.DocumentElement;
			if(elem == null) {
				throw new Exception("The XML document is empty.");
			}
			return new NameIdType_NameID(elem, out _);
		}

		protected NameIdType_NameID(XmlElement carrier) : base(carrier) {
		}

		[System.Diagnostics.CodeAnalysis.SetsRequiredMembers]
		internal NameIdType_NameID(XmlElement carrier, out object witness) : this(carrier) {
			witness = null;
		}

		public NameIdType_NameID(XmlDocument doc) : this(doc.CreateElement("saml", "NameID", "urn:oasis:names:tc:SAML:2.0:assertion")) { }
		public string? NameQualifier {
			get => Carrier_.HasAttribute("NameQualifier") ? Carrier_.GetAttribute("NameQualifier") : null;
			init => value?.Also(_ => Carrier_.SetAttribute("NameQualifier", _));
		}

		public string? SPNameQualifier {
			get => Carrier_.HasAttribute("SPNameQualifier") ? Carrier_.GetAttribute("SPNameQualifier") : null;
			init => value?.Also(_ => Carrier_.SetAttribute("SPNameQualifier", _));
		}

		public string? Format {
			get => Carrier_.HasAttribute("Format") ? Carrier_.GetAttribute("Format") : null;
			init => value?.Also(_ => Carrier_.SetAttribute("Format", _));
		}

		public string? SPProvidedId {
			get => Carrier_.HasAttribute("SPProvidedID") ? Carrier_.GetAttribute("SPProvidedID") : null;
			init => value?.Also(_ => Carrier_.SetAttribute("SPProvidedID", _));
		}

		public required string Id {
			get => Carrier_.InnerText is var it and not "" ? it : throw new MissingProxyMemberException("Required element \"Id\" is empty!");
			init => Carrier_.InnerText = value;
		}
	}
}

namespace SAML.Protocol.Proxy {
	[GeneratedCode("Seriously", "2.2.9+2b07d")]
	public class SubjectConfirmationType_SubjectConfirmation : Seriously.Proxy.Proxy {
		public static SubjectConfirmationType_SubjectConfirmation DeserializeUnchecked(XmlReader reader) {
			var doc = new XmlDocument() {PreserveWhitespace = true};
			doc.Load(reader);
			var elem = doc.DocumentElement;
			if(elem == null) {
				throw new Exception("The XML document is empty.");
			}
			return new SubjectConfirmationType_SubjectConfirmation(elem, out _);
		}

		protected SubjectConfirmationType_SubjectConfirmation(XmlElement carrier) : base(carrier) {
		}

		[System.Diagnostics.CodeAnalysis.SetsRequiredMembers]
		internal SubjectConfirmationType_SubjectConfirmation(XmlElement carrier, out object witness) : this(carrier) {
			witness = null;
		}

		public SubjectConfirmationType_SubjectConfirmation(XmlDocument doc) : this(doc.CreateElement("saml", "SubjectConfirmation", "urn:oasis:names:tc:SAML:2.0:assertion")) { }
		public required SubjectConfirmationDataType_SubjectConfirmationData SubjectConfirmationData {
			get => Carrier_["SubjectConfirmationData", "urn:oasis:names:tc:SAML:2.0:assertion"]?.Let(it => new SubjectConfirmationDataType_SubjectConfirmationData(it, out _)) ?? throw new MissingProxyMemberException("Required element \"SubjectConfirmationData\" is missing!");
			init => Carrier_.AppendChild(value.Carrier_);
		}

	}
}

namespace SAML.Protocol.Proxy {
	[GeneratedCode("Seriously", "2.2.9+2b07d")]
	public class StatementAbstractType : Seriously.Proxy.Proxy {
		public static StatementAbstractType DeserializeUnchecked(XmlReader reader) {
			var doc = new XmlDocument() {PreserveWhitespace = true};
			doc.Load(reader);
			var elem = doc.DocumentElement;
			if(elem == null) {
				throw new Exception("The XML document is empty.");
			}
			return new StatementAbstractType(elem, out _);
		}

		protected StatementAbstractType(XmlElement carrier) : base(carrier) {
		}

		[System.Diagnostics.CodeAnalysis.SetsRequiredMembers]
		internal StatementAbstractType(XmlElement carrier, out object witness) : this(carrier) {
			witness = null;
		}

	}
}

namespace SAML.Protocol.Proxy {
	[GeneratedCode("Seriously", "2.2.9+2b07d")]
	public class SubjectConfirmationDataType_SubjectConfirmationData : Seriously.Proxy.Proxy {
		public static SubjectConfirmationDataType_SubjectConfirmationData DeserializeUnchecked(XmlReader reader) {
			var doc = new XmlDocument() {PreserveWhitespace = true};
			doc.Load(reader);
			var elem = doc.DocumentElement;
			if(elem == null) {
				throw new Exception("The XML document is empty.");
			}
			return new SubjectConfirmationDataType_SubjectConfirmationData(elem, out _);
		}

		protected SubjectConfirmationDataType_SubjectConfirmationData(XmlElement carrier) : base(carrier) {
		}

		[System.Diagnostics.CodeAnalysis.SetsRequiredMembers]
		internal SubjectConfirmationDataType_SubjectConfirmationData(XmlElement carrier, out object witness) : this(carrier) {
			witness = null;
		}

		public SubjectConfirmationDataType_SubjectConfirmationData(XmlDocument doc) : this(doc.CreateElement("saml", "SubjectConfirmationData", "urn:oasis:names:tc:SAML:2.0:assertion")) { }
		public required DateTime NotOnOrAfter { get => Carrier_.HasAttribute("NotOnOrAfter") ? Carrier_.GetAttribute("NotOnOrAfter").Let(it => XmlConvert.ToDateTime(it, XmlDateTimeSerializationMode.RoundtripKind)) : throw new MissingProxyMemberException("Required attribute \"NotOnOrAfter\" is missing!"); init => Carrier_.SetAttribute("NotOnOrAfter", XmlConvert.ToString(value, XmlDateTimeSerializationMode.RoundtripKind)); }
		public required string Recipient { get => Carrier_.HasAttribute("Recipient") ? Carrier_.GetAttribute("Recipient") : throw new MissingProxyMemberException("Required attribute \"Recipient\" is missing!"); init => Carrier_.SetAttribute("Recipient", value); }
		public required string InResponseTo { get => Carrier_.HasAttribute("InResponseTo") ? Carrier_.GetAttribute("InResponseTo") : throw new MissingProxyMemberException("Required attribute \"InResponseTo\" is missing!"); init => Carrier_.SetAttribute("InResponseTo", value); }
	}
}

namespace SAML.Protocol.Proxy {
	[GeneratedCode("Seriously", "2.2.9+2b07d")]
	public class AttributeType_Attribute : Seriously.Proxy.Proxy {
		public static AttributeType_Attribute DeserializeUnchecked(XmlReader reader) {
			var doc = new XmlDocument() {PreserveWhitespace = true};
			doc.Load(reader);
			var elem = doc.DocumentElement;
			if(elem == null) {
				throw new Exception("The XML document is empty.");
			}
			return new AttributeType_Attribute(elem, out _);
		}

		protected AttributeType_Attribute(XmlElement carrier) : base(carrier) {
		}

		[System.Diagnostics.CodeAnalysis.SetsRequiredMembers]
		internal AttributeType_Attribute(XmlElement carrier, out object witness) : this(carrier) {
			witness = null;
		}

		public AttributeType_Attribute(XmlDocument doc) : this(doc.CreateElement("saml", "Attribute", "urn:oasis:names:tc:SAML:2.0:assertion")) { }
		public required string Name { get => Carrier_.HasAttribute("Name") ? Carrier_.GetAttribute("Name") : throw new MissingProxyMemberException("Required attribute \"Name\" is missing!"); init => Carrier_.SetAttribute("Name", value); }
		public string? NameFormat {
			get => Carrier_.HasAttribute("NameFormat") ? Carrier_.GetAttribute("NameFormat") : null;
			init => value?.Also(_ => Carrier_.SetAttribute("NameFormat", _));
		}

		public string? FriendlyName {
			get => Carrier_.HasAttribute("FriendlyName") ? Carrier_.GetAttribute("FriendlyName") : null;
			init => value?.Also(_ => Carrier_.SetAttribute("FriendlyName", _));
		}

		public required XmlElement AttributeValue {
			get => Carrier_["AttributeValue", "urn:oasis:names:tc:SAML:2.0:assertion"] ?? throw new MissingProxyMemberException("Required element \"AttributeValue\" is missing!");
			init {
				var imported = Carrier_.OwnerDocument.ImportNode(value, true);
				Carrier_.AppendChild(imported);
			}
		}
	}
}

namespace SAML.Protocol.Proxy {
	[GeneratedCode("Seriously", "2.2.9+2b07d")]
	public class AuthnRequestType_AuthnRequest : RequestAbstractType {
		public static AuthnRequestType_AuthnRequest DeserializeUnchecked(XmlReader reader) {
			var doc = new XmlDocument() {PreserveWhitespace = true};
			doc.Load(reader);
			var elem = doc.DocumentElement;
			if(elem == null) {
				throw new Exception("The XML document is empty.");
			}
			return new AuthnRequestType_AuthnRequest(elem, out _);
		}

		protected AuthnRequestType_AuthnRequest(XmlElement carrier) : base(carrier) {
		}

		[System.Diagnostics.CodeAnalysis.SetsRequiredMembers]
		internal AuthnRequestType_AuthnRequest(XmlElement carrier, out object witness) : this(carrier) {
			witness = null;
		}

		public AuthnRequestType_AuthnRequest(XmlDocument doc) : this(doc.CreateElement("samlp", "AuthnRequest", "urn:oasis:names:tc:SAML:2.0:protocol")) {
			Carrier_.SetAttribute("xmlns:samlp", "urn:oasis:names:tc:SAML:2.0:protocol");
			Carrier_.SetAttribute("xmlns:saml", "urn:oasis:names:tc:SAML:2.0:assertion");
		}
		public string? AssertionConsumerServiceUrl {
			get => Carrier_.HasAttribute("AssertionConsumerServiceURL") ? Carrier_.GetAttribute("AssertionConsumerServiceURL") : null;
			init => value?.Also(_ => Carrier_.SetAttribute("AssertionConsumerServiceURL", _));
		}

		public bool? ForceAuthn {
			get => (Carrier_.HasAttribute("ForceAuthn") ? Carrier_.GetAttribute("ForceAuthn") : null)?.Let(it => XmlConvert.ToBoolean(it));
			set => value?.Also(_ => Carrier_.SetAttribute("ForceAuthn", XmlConvert.ToString(_)));
		}

		public required NameIdPolicyType_NameIDPolicy NameIdPolicy {
			get => Carrier_["NameIDPolicy", "urn:oasis:names:tc:SAML:2.0:protocol"]?.Let(it => new NameIdPolicyType_NameIDPolicy(it, out _)) ?? throw new MissingProxyMemberException("Required element \"NameIDPolicy\" is missing!");
			init => Carrier_.AppendChild(value.Carrier_);
		}
	}
}

namespace SAML.Protocol.Proxy {
	[GeneratedCode("Seriously", "2.2.9+2b07d")]
	public class NameIdPolicyType_NameIDPolicy : Seriously.Proxy.Proxy {
		public static NameIdPolicyType_NameIDPolicy DeserializeUnchecked(XmlReader reader) {
			var doc = new XmlDocument() {PreserveWhitespace = true};
			doc.Load(reader);
			var elem = doc.DocumentElement;
			if(elem == null) {
				throw new Exception("The XML document is empty.");
			}
			return new NameIdPolicyType_NameIDPolicy(elem, out _);
		}

		protected NameIdPolicyType_NameIDPolicy(XmlElement carrier) : base(carrier) {
			if(!Carrier_.HasAttribute("Format")) {
				Format = "urn:oasis:names:tc:SAML:1.1:nameid-format:emailAddress";
			}
		}

		[System.Diagnostics.CodeAnalysis.SetsRequiredMembers]
		internal NameIdPolicyType_NameIDPolicy(XmlElement carrier, out object witness) : this(carrier) {
			witness = null;
		}

		public NameIdPolicyType_NameIDPolicy(XmlDocument doc) : this(doc.CreateElement("samlp", "NameIDPolicy", "urn:oasis:names:tc:SAML:2.0:protocol")) {
			if(!Carrier_.HasAttribute("Format")) {
				Format = "urn:oasis:names:tc:SAML:1.1:nameid-format:emailAddress";
			}
		}
		public string Format { get => Carrier_.HasAttribute("Format") ? Carrier_.GetAttribute("Format") : throw new MissingProxyMemberException("Required attribute \"Format\" is missing!"); init => Carrier_.SetAttribute("Format", value); }
	}
}
