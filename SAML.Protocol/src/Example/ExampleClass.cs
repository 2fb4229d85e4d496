/*
 * Holds a fixed, multi-section text report about a set of SAML protocol and metadata types and
 * prints it to standard output on request. The static constructor assigns the whole report to one
 * shared static field, and ShowInfo reads that field and writes it out. Nothing is computed at run
 * time beyond that single assignment. The shown code does no reflection or serialization, so
 * changing the output means editing the string literal itself. Only the System namespace is needed
 * for the shown calls, through Console.
 */
using System;
using System.Xml.Serialization;
using Seriously.Attributes;

namespace Example;

/// <summary>
/// The class is internal and is not marked static, yet every member is static, so any instance
/// would carry no state of its own. Each report section opens with a line of asterisks and a type
/// name. Next comes a "Name : Base" line, whose base part is blank for some types. A running list
/// of "[Name, ...] =&gt; n" pairs follows, growing from one pair to thirty by the last section. The
/// section ends with the Attributes, Env, type-name list, Init, Props and Infos lines.
/// </summary>
internal class ExampleClass
{

    /// <summary>
    /// The field is mutable and internal, so any code in the same assembly can replace the report;
    /// ShowInfo prints whatever the field holds at the moment it is called. The static constructor
    /// gives it its value before any code can first read it through this class. If another caller
    /// later sets it to null, Console.WriteLine treats a null string like an empty one and writes
    /// only a line terminator.
    /// </summary>
    internal static string report;


    /// <summary>
    /// This is an explicit static constructor, so the runtime runs it at most once per application
    /// domain. That happens before the first access to report or the first call to ShowInfo. As a
    /// result, readers of the field never see it unassigned unless some other code has overwritten
    /// it.
    /// </summary>
    static ExampleClass()
    {
        // Sections are separated by "\r\n", while the per-property blocks inside an Infos line use
        // bare "\n", and every block after the first starts with " -". Within a section, the Init
        // flags, the Props entries and the Infos blocks line up one per property. For example,
        // StatusType has Init True,True,True and Props CodeType,XmlElement,XmlElement, followed by
        // one filled Infos block and two empty " -" blocks. A property with no listed type shows
        // as an empty item, as in "Props: ,". Each Env line lists namespace and prefix in pairs;
        // KeyDescriptorType carries two such pairs.
        report =
"*********************************************************************************\r\n" +
"ResponseType\r\n" +
"ResponseType : SAML.Protocol.StatusResponseType\r\n" +
"[ResponseType, System.Collections.Generic.HashSet`1[System.String]] => 0\r\n" +
"Attributes: 0:System.Xml.Serialization.XmlRootAttribute1:Seriously.Attributes.NamespaceBindingAttribute2:Seriously.Attributes.NamespaceBindingAttribute\r\n" +
"Env: urn:oasis:names:tc:SAML:2.0:assertion, saml, urn:oasis:names:tc:SAML:2.0:protocol, samlp\r\n" +
"StatusResponseType, AssertionType\r\n" +
"\r\n" +
"Init: True,True\r\n" +
"Props: AssertionType,XmlElement\r\n" +
"Infos: Type : null\n" +
"ElementName : \n" +
"Namespace : urn:oasis:names:tc:SAML:2.0:assertion\n" +
"DataType : \n" +
"IsNullable : False\n" +
"Form : None\n" +
"Order : -1\n" +
"TypeId : System.Xml.Serialization.XmlElementAttribute | AssertionType\n" +
" -Type : null\n" +
"ElementName : \n" +
"Namespace : urn:oasis:names:tc:SAML:2.0:assertion\n" +
"DataType : \n" +
"IsNullable : False\n" +
"Form : None\n" +
"Order : -1\n" +
"TypeId : System.Xml.Serialization.XmlElementAttribute | XmlElement\r\n" +
"*********************************************************************************\r\n" +
"StatusResponseType\r\n" +
"StatusResponseType : SAML.Protocol.RequestAbstractType\r\n" +
"[ResponseType, System.Collections.Generic.HashSet`1[System.String]] => 0, [StatusResponseType, System.Collections.Generic.HashSet`1[System.String]] => 1, [AssertionType, System.Collections.Generic.HashSet`1[System.String]] => 2\r\n" +
"Attributes: \r\n" +
"Env: urn:oasis:names:tc:SAML:2.0:assertion, saml, urn:oasis:names:tc:SAML:2.0:protocol, samlp\r\n" +
"AssertionType, RequestAbstractType, StatusType\r\n" +
"\r\n" +
"Init: True,True\r\n" +
"Props: String,StatusType\r\n" +
"Infos: Type : null\n" +
"AttributeName : \n" +
"Namespace : null\n" +
"DataType : \n" +
"Form : None\n" +
"TypeId : System.Xml.Serialization.XmlAttributeAttribute | String\n" +
" -\r\n" +
"*********************************************************************************\r\n" +
"AssertionType\r\n" +
"AssertionType : SAML.Protocol.SamlBaseType\r\n" +
"[ResponseType, System.Collections.Generic.HashSet`1[System.String]] => 0, [StatusResponseType, System.Collections.Generic.HashSet`1[System.String]] => 1, [AssertionType, System.Collections.Generic.HashSet`1[System.String]] => 2, [RequestAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 3, [StatusType, System.Collections.Generic.HashSet`1[System.String]] => 4\r\n" +
"Attributes: 0:System.Xml.Serialization.XmlRootAttribute1:Seriously.Attributes.NamespaceBindingAttribute2:Seriously.Attributes.NamespaceBindingAttribute\r\n" +
"Env: urn:oasis:names:tc:SAML:2.0:assertion, saml, urn:oasis:names:tc:SAML:2.0:protocol, samlp\r\n" +
"RequestAbstractType, StatusType, SamlBaseType, SubjectType, IssuerType, AttributeStatementType\r\n" +
"\r\n" +
"Init: True,True,True,True,True\r\n" +
"Props: SubjectType,XmlElement,XmlElement,IssuerType,AttributeStatementType\r\n" +
"Infos: \n" +
" -\n" +
" -\n" +
" -\n" +
" -Type : null\n" +
"ElementName : \n" +
"Namespace : null\n" +
"DataType : \n" +
"IsNullable : False\n" +
"Form : None\n" +
"Order : -1\n" +
"TypeId : System.Xml.Serialization.XmlElementAttribute | AttributeStatementType\r\n" +
"*********************************************************************************\r\n" +
"RequestAbstractType\r\n" +
"RequestAbstractType : SAML.Protocol.SamlBaseType\r\n" +
"[ResponseType, System.Collections.Generic.HashSet`1[System.String]] => 0, [StatusResponseType, System.Collections.Generic.HashSet`1[System.String]] => 1, [AssertionType, System.Collections.Generic.HashSet`1[System.String]] => 2, [RequestAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 3, [StatusType, System.Collections.Generic.HashSet`1[System.String]] => 4, [SamlBaseType, System.Collections.Generic.HashSet`1[System.String]] => 5, [SubjectType, System.Collections.Generic.HashSet`1[System.String]] => 6, [IssuerType, System.Collections.Generic.HashSet`1[System.String]] => 7, [AttributeStatementType, System.Collections.Generic.HashSet`1[System.String]] => 8\r\n" +
"Attributes: \r\n" +
"Env: urn:oasis:names:tc:SAML:2.0:assertion, saml, urn:oasis:names:tc:SAML:2.0:protocol, samlp\r\n" +
"StatusType, SamlBaseType, SubjectType, IssuerType, AttributeStatementType, SamlBaseType, IssuerType\r\n" +
"\r\n" +
"Init: True,True,True,True\r\n" +
"Props: String,String,IssuerType,XmlElement\r\n" +
"Infos: Type : null\n" +
"AttributeName : \n" +
"Namespace : null\n" +
"DataType : \n" +
"Form : None\n" +
"TypeId : System.Xml.Serialization.XmlAttributeAttribute | String\n" +
" -Type : null\n" +
"AttributeName : \n" +
"Namespace : null\n" +
"DataType : \n" +
"Form : None\n" +
"TypeId : System.Xml.Serialization.XmlAttributeAttribute | String\n" +
" -Type : null\n" +
"ElementName : \n" +
"Namespace : urn:oasis:names:tc:SAML:2.0:assertion\n" +
"DataType : \n" +
"IsNullable : False\n" +
"Form : None\n" +
"Order : -1\n" +
"TypeId : System.Xml.Serialization.XmlElementAttribute | IssuerType\n" +
" -Type : null\n" +
"ElementName : \n" +
"Namespace : null\n" +
"DataType : \n" +
"IsNullable : False\n" +
"Form : None\n" +
"Order : -1\n" +
"TypeId : System.Xml.Serialization.XmlElementAttribute | XmlElement\r\n" +
"*********************************************************************************\r\n" +
"StatusType\r\n" +
"StatusType : \r\n" +
"[ResponseType, System.Collections.Generic.HashSet`1[System.String]] => 0, [StatusResponseType, System.Collections.Generic.HashSet`1[System.String]] => 1, [AssertionType, System.Collections.Generic.HashSet`1[System.String]] => 2, [RequestAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 3, [StatusType, System.Collections.Generic.HashSet`1[System.String]] => 4, [SamlBaseType, System.Collections.Generic.HashSet`1[System.String]] => 5, [SubjectType, System.Collections.Generic.HashSet`1[System.String]] => 6, [IssuerType, System.Collections.Generic.HashSet`1[System.String]] => 7, [AttributeStatementType, System.Collections.Generic.HashSet`1[System.String]] => 8\r\n" +
"Attributes: \r\n" +
"Env: urn:oasis:names:tc:SAML:2.0:assertion, saml, urn:oasis:names:tc:SAML:2.0:protocol, samlp\r\n" +
"SamlBaseType, SubjectType, IssuerType, AttributeStatementType, SamlBaseType, IssuerType, CodeType\r\n" +
"\r\n" +
"Init: True,True,True\r\n" +
"Props: CodeType,XmlElement,XmlElement\r\n" +
"Infos: Type : null\n" +
"ElementName : \n" +
"Namespace : null\n" +
"DataType : \n" +
"IsNullable : False\n" +
"Form : None\n" +
"Order : -1\n" +
"TypeId : System.Xml.Serialization.XmlElementAttribute | CodeType\n" +
" -\n" +
" -\r\n" +
"*********************************************************************************\r\n" +
"SamlBaseType\r\n" +
"SamlBaseType : SAML.Protocol.Signable\r\n" +
"[ResponseType, System.Collections.Generic.HashSet`1[System.String]] => 0, [StatusResponseType, System.Collections.Generic.HashSet`1[System.String]] => 1, [AssertionType, System.Collections.Generic.HashSet`1[System.String]] => 2, [RequestAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 3, [StatusType, System.Collections.Generic.HashSet`1[System.String]] => 4, [SamlBaseType, System.Collections.Generic.HashSet`1[System.String]] => 5, [SubjectType, System.Collections.Generic.HashSet`1[System.String]] => 6, [IssuerType, System.Collections.Generic.HashSet`1[System.String]] => 7, [AttributeStatementType, System.Collections.Generic.HashSet`1[System.String]] => 8, [CodeType, System.Collections.Generic.HashSet`1[System.String]] => 9\r\n" +
"Attributes: \r\n" +
"Env: urn:oasis:names:tc:SAML:2.0:assertion, saml, urn:oasis:names:tc:SAML:2.0:protocol, samlp\r\n" +
"SubjectType, IssuerType, AttributeStatementType, SamlBaseType, IssuerType, CodeType\r\n" +
"\r\n" +
"Init: True,True,True\r\n" +
"Props: String,String,DateTime\r\n" +
"Infos: Type : null\n" +
"AttributeName : ID\n" +
"Namespace : null\n" +
"DataType : \n" +
"Form : None\n" +
"TypeId : System.Xml.Serialization.XmlAttributeAttribute | String\n" +
" -Type : null\n" +
"AttributeName : \n" +
"Namespace : null\n" +
"DataType : \n" +
"Form : None\n" +
"TypeId : System.Xml.Serialization.XmlAttributeAttribute | String\n" +
" -Type : null\n" +
"AttributeName : \n" +
"Namespace : null\n" +
"DataType : \n" +
"Form : None\n" +
"TypeId : System.Xml.Serialization.XmlAttributeAttribute | DateTime\r\n" +
"*********************************************************************************\r\n" +
"SubjectType\r\n" +
"SubjectType : \r\n" +
"[ResponseType, System.Collections.Generic.HashSet`1[System.String]] => 0, [StatusResponseType, System.Collections.Generic.HashSet`1[System.String]] => 1, [AssertionType, System.Collections.Generic.HashSet`1[System.String]] => 2, [RequestAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 3, [StatusType, System.Collections.Generic.HashSet`1[System.String]] => 4, [SamlBaseType, System.Collections.Generic.HashSet`1[System.String]] => 5, [SubjectType, System.Collections.Generic.HashSet`1[System.String]] => 6, [IssuerType, System.Collections.Generic.HashSet`1[System.String]] => 7, [AttributeStatementType, System.Collections.Generic.HashSet`1[System.String]] => 8, [CodeType, System.Collections.Generic.HashSet`1[System.String]] => 9, [Signable, System.Collections.Generic.HashSet`1[System.String]] => 10\r\n" +
"Attributes: \r\n" +
"Env: urn:oasis:names:tc:SAML:2.0:assertion, saml, urn:oasis:names:tc:SAML:2.0:protocol, samlp\r\n" +
"IssuerType, AttributeStatementType, SamlBaseType, IssuerType, CodeType, NameIdType, SubjectConfirmationType\r\n" +
"\r\n" +
"Init: True,True\r\n" +
"Props: NameIdType,SubjectConfirmationType\r\n" +
"Infos: Type : null\n" +
"ElementName : NameID\n" +
"Namespace : null\n" +
"DataType : \n" +
"IsNullable : False\n" +
"Form : None\n" +
"Order : -1\n" +
"TypeId : System.Xml.Serialization.XmlElementAttribute | NameIdType\n" +
" -\r\n" +
"*********************************************************************************\r\n" +
"IssuerType\r\n" +
"IssuerType : \r\n" +
"[ResponseType, System.Collections.Generic.HashSet`1[System.String]] => 0, [StatusResponseType, System.Collections.Generic.HashSet`1[System.String]] => 1, [AssertionType, System.Collections.Generic.HashSet`1[System.String]] => 2, [RequestAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 3, [StatusType, System.Collections.Generic.HashSet`1[System.String]] => 4, [SamlBaseType, System.Collections.Generic.HashSet`1[System.String]] => 5, [SubjectType, System.Collections.Generic.HashSet`1[System.String]] => 6, [IssuerType, System.Collections.Generic.HashSet`1[System.String]] => 7, [AttributeStatementType, System.Collections.Generic.HashSet`1[System.String]] => 8, [CodeType, System.Collections.Generic.HashSet`1[System.String]] => 9, [Signable, System.Collections.Generic.HashSet`1[System.String]] => 10, [NameIdType, System.Collections.Generic.HashSet`1[System.String]] => 11, [SubjectConfirmationType, System.Collections.Generic.HashSet`1[System.String]] => 12\r\n" +
"Attributes: \r\n" +
"Env: urn:oasis:names:tc:SAML:2.0:assertion, saml, urn:oasis:names:tc:SAML:2.0:protocol, samlp\r\n" +
"AttributeStatementType, SamlBaseType, IssuerType, CodeType, NameIdType, SubjectConfirmationType\r\n" +
"\r\n" +
"Init: True,True\r\n" +
"Props: String,String\r\n" +
"Infos: Type : null\n" +
"AttributeName : \n" +
"Namespace : null\n" +
"DataType : \n" +
"Form : None\n" +
"TypeId : System.Xml.Serialization.XmlAttributeAttribute | String\n" +
" -Type : null\n" +
"DataType : \n" +
"TypeId : System.Xml.Serialization.XmlTextAttribute | String\r\n" +
"*********************************************************************************\r\n" +
"AttributeStatementType\r\n" +
"AttributeStatementType : SAML.Protocol.StatementAbstractType\r\n" +
"[ResponseType, System.Collections.Generic.HashSet`1[System.String]] => 0, [StatusResponseType, System.Collections.Generic.HashSet`1[System.String]] => 1, [AssertionType, System.Collections.Generic.HashSet`1[System.String]] => 2, [RequestAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 3, [StatusType, System.Collections.Generic.HashSet`1[System.String]] => 4, [SamlBaseType, System.Collections.Generic.HashSet`1[System.String]] => 5, [SubjectType, System.Collections.Generic.HashSet`1[System.String]] => 6, [IssuerType, System.Collections.Generic.HashSet`1[System.String]] => 7, [AttributeStatementType, System.Collections.Generic.HashSet`1[System.String]] => 8, [CodeType, System.Collections.Generic.HashSet`1[System.String]] => 9, [Signable, System.Collections.Generic.HashSet`1[System.String]] => 10, [NameIdType, System.Collections.Generic.HashSet`1[System.String]] => 11, [SubjectConfirmationType, System.Collections.Generic.HashSet`1[System.String]] => 12\r\n" +
"Attributes: \r\n" +
"Env: urn:oasis:names:tc:SAML:2.0:assertion, saml, urn:oasis:names:tc:SAML:2.0:protocol, samlp\r\n" +
"SamlBaseType, IssuerType, CodeType, NameIdType, SubjectConfirmationType, StatementAbstractType\r\n" +
"\r\n" +
"Init: True\r\n" +
"Props: XmlElement\r\n" +
"Infos: \r\n" +
"*********************************************************************************\r\n" +
"CodeType\r\n" +
"CodeType : \r\n" +
"[ResponseType, System.Collections.Generic.HashSet`1[System.String]] => 0, [StatusResponseType, System.Collections.Generic.HashSet`1[System.String]] => 1, [AssertionType, System.Collections.Generic.HashSet`1[System.String]] => 2, [RequestAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 3, [StatusType, System.Collections.Generic.HashSet`1[System.String]] => 4, [SamlBaseType, System.Collections.Generic.HashSet`1[System.String]] => 5, [SubjectType, System.Collections.Generic.HashSet`1[System.String]] => 6, [IssuerType, System.Collections.Generic.HashSet`1[System.String]] => 7, [AttributeStatementType, System.Collections.Generic.HashSet`1[System.String]] => 8, [CodeType, System.Collections.Generic.HashSet`1[System.String]] => 9, [Signable, System.Collections.Generic.HashSet`1[System.String]] => 10, [NameIdType, System.Collections.Generic.HashSet`1[System.String]] => 11, [SubjectConfirmationType, System.Collections.Generic.HashSet`1[System.String]] => 12, [StatementAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 13\r\n" +
"Attributes: \r\n" +
"Env: urn:oasis:names:tc:SAML:2.0:assertion, saml, urn:oasis:names:tc:SAML:2.0:protocol, samlp\r\n" +
"NameIdType, SubjectConfirmationType, StatementAbstractType\r\n" +
"\r\n" +
"Init: True\r\n" +
"Props: String\r\n" +
"Infos: Type : null\n" +
"AttributeName : \n" +
"Namespace : null\n" +
"DataType : \n" +
"Form : None\n" +
"TypeId : System.Xml.Serialization.XmlAttributeAttribute | String\r\n" +
"*********************************************************************************\r\n" +
"NameIdType\r\n" +
"NameIdType : \r\n" +
"[ResponseType, System.Collections.Generic.HashSet`1[System.String]] => 0, [StatusResponseType, System.Collections.Generic.HashSet`1[System.String]] => 1, [AssertionType, System.Collections.Generic.HashSet`1[System.String]] => 2, [RequestAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 3, [StatusType, System.Collections.Generic.HashSet`1[System.String]] => 4, [SamlBaseType, System.Collections.Generic.HashSet`1[System.String]] => 5, [SubjectType, System.Collections.Generic.HashSet`1[System.String]] => 6, [IssuerType, System.Collections.Generic.HashSet`1[System.String]] => 7, [AttributeStatementType, System.Collections.Generic.HashSet`1[System.String]] => 8, [CodeType, System.Collections.Generic.HashSet`1[System.String]] => 9, [Signable, System.Collections.Generic.HashSet`1[System.String]] => 10, [NameIdType, System.Collections.Generic.HashSet`1[System.String]] => 11, [SubjectConfirmationType, System.Collections.Generic.HashSet`1[System.String]] => 12, [StatementAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 13\r\n" +
"Attributes: \r\n" +
"Env: urn:oasis:names:tc:SAML:2.0:assertion, saml, urn:oasis:names:tc:SAML:2.0:protocol, samlp\r\n" +
"SubjectConfirmationType, StatementAbstractType\r\n" +
"\r\n" +
"Init: True,True,True,True,True\r\n" +
"Props: String,String,String,String,String\r\n" +
"Infos: Type : null\n" +
"AttributeName : \n" +
"Namespace : null\n" +
"DataType : \n" +
"Form : None\n" +
"TypeId : System.Xml.Serialization.XmlAttributeAttribute | String\n" +
" -Type : null\n" +
"AttributeName : \n" +
"Namespace : null\n" +
"DataType : \n" +
"Form : None\n" +
"TypeId : System.Xml.Serialization.XmlAttributeAttribute | String\n" +
" -Type : null\n" +
"AttributeName : \n" +
"Namespace : null\n" +
"DataType : \n" +
"Form : None\n" +
"TypeId : System.Xml.Serialization.XmlAttributeAttribute | String\n" +
" -Type : null\n" +
"AttributeName : SPProvidedID\n" +
"Namespace : null\n" +
"DataType : \n" +
"Form : None\n" +
"TypeId : System.Xml.Serialization.XmlAttributeAttribute | String\n" +
" -Type : null\n" +
"DataType : \n" +
"TypeId : System.Xml.Serialization.XmlTextAttribute | String\r\n" +
"*********************************************************************************\r\n" +
"SubjectConfirmationType\r\n" +
"SubjectConfirmationType : \r\n" +
"[ResponseType, System.Collections.Generic.HashSet`1[System.String]] => 0, [StatusResponseType, System.Collections.Generic.HashSet`1[System.String]] => 1, [AssertionType, System.Collections.Generic.HashSet`1[System.String]] => 2, [RequestAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 3, [StatusType, System.Collections.Generic.HashSet`1[System.String]] => 4, [SamlBaseType, System.Collections.Generic.HashSet`1[System.String]] => 5, [SubjectType, System.Collections.Generic.HashSet`1[System.String]] => 6, [IssuerType, System.Collections.Generic.HashSet`1[System.String]] => 7, [AttributeStatementType, System.Collections.Generic.HashSet`1[System.String]] => 8, [CodeType, System.Collections.Generic.HashSet`1[System.String]] => 9, [Signable, System.Collections.Generic.HashSet`1[System.String]] => 10, [NameIdType, System.Collections.Generic.HashSet`1[System.String]] => 11, [SubjectConfirmationType, System.Collections.Generic.HashSet`1[System.String]] => 12, [StatementAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 13\r\n" +
"Attributes: \r\n" +
"Env: urn:oasis:names:tc:SAML:2.0:assertion, saml, urn:oasis:names:tc:SAML:2.0:protocol, samlp\r\n" +
"StatementAbstractType, SubjectConfirmationDataType\r\n" +
"\r\n" +
"Init: True\r\n" +
"Props: SubjectConfirmationDataType\r\n" +
"Infos: \r\n" +
"*********************************************************************************\r\n" +
"StatementAbstractType\r\n" +
"StatementAbstractType : \r\n" +
"[ResponseType, System.Collections.Generic.HashSet`1[System.String]] => 0, [StatusResponseType, System.Collections.Generic.HashSet`1[System.String]] => 1, [AssertionType, System.Collections.Generic.HashSet`1[System.String]] => 2, [RequestAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 3, [StatusType, System.Collections.Generic.HashSet`1[System.String]] => 4, [SamlBaseType, System.Collections.Generic.HashSet`1[System.String]] => 5, [SubjectType, System.Collections.Generic.HashSet`1[System.String]] => 6, [IssuerType, System.Collections.Generic.HashSet`1[System.String]] => 7, [AttributeStatementType, System.Collections.Generic.HashSet`1[System.String]] => 8, [CodeType, System.Collections.Generic.HashSet`1[System.String]] => 9, [Signable, System.Collections.Generic.HashSet`1[System.String]] => 10, [NameIdType, System.Collections.Generic.HashSet`1[System.String]] => 11, [SubjectConfirmationType, System.Collections.Generic.HashSet`1[System.String]] => 12, [StatementAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 13, [SubjectConfirmationDataType, System.Collections.Generic.HashSet`1[System.String]] => 14\r\n" +
"Attributes: \r\n" +
"Env: urn:oasis:names:tc:SAML:2.0:assertion, saml, urn:oasis:names:tc:SAML:2.0:protocol, samlp\r\n" +
"SubjectConfirmationDataType\r\n" +
"\r\n" +
"Init: \r\n" +
"Props: \r\n" +
"Infos: \r\n" +
"*********************************************************************************\r\n" +
"SubjectConfirmationDataType\r\n" +
"SubjectConfirmationDataType : \r\n" +
"[ResponseType, System.Collections.Generic.HashSet`1[System.String]] => 0, [StatusResponseType, System.Collections.Generic.HashSet`1[System.String]] => 1, [AssertionType, System.Collections.Generic.HashSet`1[System.String]] => 2, [RequestAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 3, [StatusType, System.Collections.Generic.HashSet`1[System.String]] => 4, [SamlBaseType, System.Collections.Generic.HashSet`1[System.String]] => 5, [SubjectType, System.Collections.Generic.HashSet`1[System.String]] => 6, [IssuerType, System.Collections.Generic.HashSet`1[System.String]] => 7, [AttributeStatementType, System.Collections.Generic.HashSet`1[System.String]] => 8, [CodeType, System.Collections.Generic.HashSet`1[System.String]] => 9, [Signable, System.Collections.Generic.HashSet`1[System.String]] => 10, [NameIdType, System.Collections.Generic.HashSet`1[System.String]] => 11, [SubjectConfirmationType, System.Collections.Generic.HashSet`1[System.String]] => 12, [StatementAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 13, [SubjectConfirmationDataType, System.Collections.Generic.HashSet`1[System.String]] => 14\r\n" +
"Attributes: \r\n" +
"Env: urn:oasis:names:tc:SAML:2.0:assertion, saml, urn:oasis:names:tc:SAML:2.0:protocol, samlp\r\n" +
"\r\n" +
"\r\n" +
"Init: True,True,True\r\n" +
"Props: DateTime,String,String\r\n" +
"Infos: Type : null\n" +
"AttributeName : \n" +
"Namespace : null\n" +
"DataType : \n" +
"Form : None\n" +
"TypeId : System.Xml.Serialization.XmlAttributeAttribute | DateTime\n" +
" -Type : null\n" +
"AttributeName : \n" +
"Namespace : null\n" +
"DataType : \n" +
"Form : None\n" +
"TypeId : System.Xml.Serialization.XmlAttributeAttribute | String\n" +
" -Type : null\n" +
"AttributeName : \n" +
"Namespace : null\n" +
"DataType : \n" +
"Form : None\n" +
"TypeId : System.Xml.Serialization.XmlAttributeAttribute | String\r\n" +
"*********************************************************************************\r\n" +
"AttributeType\r\n" +
"AttributeType : \r\n" +
"[ResponseType, System.Collections.Generic.HashSet`1[System.String]] => 0, [StatusResponseType, System.Collections.Generic.HashSet`1[System.String]] => 1, [AssertionType, System.Collections.Generic.HashSet`1[System.String]] => 2, [RequestAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 3, [StatusType, System.Collections.Generic.HashSet`1[System.String]] => 4, [SamlBaseType, System.Collections.Generic.HashSet`1[System.String]] => 5, [SubjectType, System.Collections.Generic.HashSet`1[System.String]] => 6, [IssuerType, System.Collections.Generic.HashSet`1[System.String]] => 7, [AttributeStatementType, System.Collections.Generic.HashSet`1[System.String]] => 8, [CodeType, System.Collections.Generic.HashSet`1[System.String]] => 9, [Signable, System.Collections.Generic.HashSet`1[System.String]] => 10, [NameIdType, System.Collections.Generic.HashSet`1[System.String]] => 11, [SubjectConfirmationType, System.Collections.Generic.HashSet`1[System.String]] => 12, [StatementAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 13, [SubjectConfirmationDataType, System.Collections.Generic.HashSet`1[System.String]] => 14, [AttributeType, System.Collections.Generic.HashSet`1[System.String]] => 15\r\n" +
"Attributes: 0:System.Xml.Serialization.XmlRootAttribute1:Seriously.Attributes.NamespaceBindingAttribute\r\n" +
"Env: urn:oasis:names:tc:SAML:2.0:assertion, saml\r\n" +
"\r\n" +
"\r\n" +
"Init: True,True,True,True\r\n" +
"Props: String,String,String,XmlElement\r\n" +
"Infos: Type : null\n" +
"AttributeName : \n" +
"Namespace : null\n" +
"DataType : \n" +
"Form : None\n" +
"TypeId : System.Xml.Serialization.XmlAttributeAttribute | String\n" +
" -Type : null\n" +
"AttributeName : \n" +
"Namespace : null\n" +
"DataType : \n" +
"Form : None\n" +
"TypeId : System.Xml.Serialization.XmlAttributeAttribute | String\n" +
" -Type : null\n" +
"AttributeName : \n" +
"Namespace : null\n" +
"DataType : \n" +
"Form : None\n" +
"TypeId : System.Xml.Serialization.XmlAttributeAttribute | String\n" +
" -\r\n" +
"*********************************************************************************\r\n" +
"AuthnRequestType\r\n" +
"AuthnRequestType : SAML.Protocol.RequestAbstractType\r\n" +
"[ResponseType, System.Collections.Generic.HashSet`1[System.String]] => 0, [StatusResponseType, System.Collections.Generic.HashSet`1[System.String]] => 1, [AssertionType, System.Collections.Generic.HashSet`1[System.String]] => 2, [RequestAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 3, [StatusType, System.Collections.Generic.HashSet`1[System.String]] => 4, [SamlBaseType, System.Collections.Generic.HashSet`1[System.String]] => 5, [SubjectType, System.Collections.Generic.HashSet`1[System.String]] => 6, [IssuerType, System.Collections.Generic.HashSet`1[System.String]] => 7, [AttributeStatementType, System.Collections.Generic.HashSet`1[System.String]] => 8, [CodeType, System.Collections.Generic.HashSet`1[System.String]] => 9, [Signable, System.Collections.Generic.HashSet`1[System.String]] => 10, [NameIdType, System.Collections.Generic.HashSet`1[System.String]] => 11, [SubjectConfirmationType, System.Collections.Generic.HashSet`1[System.String]] => 12, [StatementAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 13, [SubjectConfirmationDataType, System.Collections.Generic.HashSet`1[System.String]] => 14, [AttributeType, System.Collections.Generic.HashSet`1[System.String]] => 15, [AuthnRequestType, System.Collections.Generic.HashSet`1[System.String]] => 16\r\n" +
"Attributes: 0:System.Xml.Serialization.XmlRootAttribute1:Seriously.Attributes.NamespaceBindingAttribute2:Seriously.Attributes.NamespaceBindingAttribute\r\n" +
"Env: urn:oasis:names:tc:SAML:2.0:assertion, saml, urn:oasis:names:tc:SAML:2.0:protocol, samlp\r\n" +
"RequestAbstractType, NameIdPolicyType\r\n" +
"\r\n" +
"Init: True,False,True\r\n" +
"Props: String,Nullable,NameIdPolicyType\r\n" +
"Infos: Type : null\n" +
"AttributeName : AssertionConsumerServiceURL\n" +
"Namespace : null\n" +
"DataType : \n" +
"Form : None\n" +
"TypeId : System.Xml.Serialization.XmlAttributeAttribute | String\n" +
" -Type : null\n" +
"AttributeName : ForceAuthn\n" +
"Namespace : null\n" +
"DataType : \n" +
"Form : None\n" +
"TypeId : System.Xml.Serialization.XmlAttributeAttribute | Nullable\n" +
" -Type : null\n" +
"ElementName : NameIDPolicy\n" +
"Namespace : null\n" +
"DataType : \n" +
"IsNullable : False\n" +
"Form : None\n" +
"Order : -1\n" +
"TypeId : System.Xml.Serialization.XmlElementAttribute | NameIdPolicyType\r\n" +
"*********************************************************************************\r\n" +
"NameIdPolicyType\r\n" +
"NameIdPolicyType : \r\n" +
"[ResponseType, System.Collections.Generic.HashSet`1[System.String]] => 0, [StatusResponseType, System.Collections.Generic.HashSet`1[System.String]] => 1, [AssertionType, System.Collections.Generic.HashSet`1[System.String]] => 2, [RequestAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 3, [StatusType, System.Collections.Generic.HashSet`1[System.String]] => 4, [SamlBaseType, System.Collections.Generic.HashSet`1[System.String]] => 5, [SubjectType, System.Collections.Generic.HashSet`1[System.String]] => 6, [IssuerType, System.Collections.Generic.HashSet`1[System.String]] => 7, [AttributeStatementType, System.Collections.Generic.HashSet`1[System.String]] => 8, [CodeType, System.Collections.Generic.HashSet`1[System.String]] => 9, [Signable, System.Collections.Generic.HashSet`1[System.String]] => 10, [NameIdType, System.Collections.Generic.HashSet`1[System.String]] => 11, [SubjectConfirmationType, System.Collections.Generic.HashSet`1[System.String]] => 12, [StatementAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 13, [SubjectConfirmationDataType, System.Collections.Generic.HashSet`1[System.String]] => 14, [AttributeType, System.Collections.Generic.HashSet`1[System.String]] => 15, [AuthnRequestType, System.Collections.Generic.HashSet`1[System.String]] => 16, [NameIdPolicyType, System.Collections.Generic.HashSet`1[System.String]] => 17\r\n" +
"Attributes: \r\n" +
"Env: urn:oasis:names:tc:SAML:2.0:assertion, saml, urn:oasis:names:tc:SAML:2.0:protocol, samlp\r\n" +
"\r\n" +
"\r\n" +
"Init: True\r\n" +
"Props: String\r\n" +
"Infos: Type : null\n" +
"AttributeName : \n" +
"Namespace : null\n" +
"DataType : \n" +
"Form : None\n" +
"TypeId : System.Xml.Serialization.XmlAttributeAttribute | String\r\n" +
"*********************************************************************************\r\n" +
"LogoutRequestType\r\n" +
"LogoutRequestType : SAML.Protocol.RequestAbstractType\r\n" +
"[ResponseType, System.Collections.Generic.HashSet`1[System.String]] => 0, [StatusResponseType, System.Collections.Generic.HashSet`1[System.String]] => 1, [AssertionType, System.Collections.Generic.HashSet`1[System.String]] => 2, [RequestAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 3, [StatusType, System.Collections.Generic.HashSet`1[System.String]] => 4, [SamlBaseType, System.Collections.Generic.HashSet`1[System.String]] => 5, [SubjectType, System.Collections.Generic.HashSet`1[System.String]] => 6, [IssuerType, System.Collections.Generic.HashSet`1[System.String]] => 7, [AttributeStatementType, System.Collections.Generic.HashSet`1[System.String]] => 8, [CodeType, System.Collections.Generic.HashSet`1[System.String]] => 9, [Signable, System.Collections.Generic.HashSet`1[System.String]] => 10, [NameIdType, System.Collections.Generic.HashSet`1[System.String]] => 11, [SubjectConfirmationType, System.Collections.Generic.HashSet`1[System.String]] => 12, [StatementAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 13, [SubjectConfirmationDataType, System.Collections.Generic.HashSet`1[System.String]] => 14, [AttributeType, System.Collections.Generic.HashSet`1[System.String]] => 15, [AuthnRequestType, System.Collections.Generic.HashSet`1[System.String]] => 16, [NameIdPolicyType, System.Collections.Generic.HashSet`1[System.String]] => 17, [LogoutRequestType, System.Collections.Generic.HashSet`1[System.String]] => 18\r\n" +
"Attributes: 0:System.Xml.Serialization.XmlRootAttribute1:Seriously.Attributes.NamespaceBindingAttribute2:Seriously.Attributes.NamespaceBindingAttribute\r\n" +
"Env: urn:oasis:names:tc:SAML:2.0:assertion, saml, urn:oasis:names:tc:SAML:2.0:protocol, samlp\r\n" +
"RequestAbstractType, NameIdType\r\n" +
"\r\n" +
"Init: True,True,True\r\n" +
"Props: NameIdType,String,Nullable\r\n" +
"Infos: Type : null\n" +
"ElementName : NameID\n" +
"Namespace : urn:oasis:names:tc:SAML:2.0:assertion\n" +
"DataType : \n" +
"IsNullable : False\n" +
"Form : None\n" +
"Order : -1\n" +
"TypeId : System.Xml.Serialization.XmlElementAttribute | NameIdType\n" +
" -Type : null\n" +
"AttributeName : \n" +
"Namespace : null\n" +
"DataType : \n" +
"Form : None\n" +
"TypeId : System.Xml.Serialization.XmlAttributeAttribute | String\n" +
" -Type : null\n" +
"AttributeName : \n" +
"Namespace : null\n" +
"DataType : \n" +
"Form : None\n" +
"TypeId : System.Xml.Serialization.XmlAttributeAttribute | Nullable\r\n" +
"*********************************************************************************\r\n" +
"LogoutResponseType\r\n" +
"LogoutResponseType : SAML.Protocol.StatusResponseType\r\n" +
"[ResponseType, System.Collections.Generic.HashSet`1[System.String]] => 0, [StatusResponseType, System.Collections.Generic.HashSet`1[System.String]] => 1, [AssertionType, System.Collections.Generic.HashSet`1[System.String]] => 2, [RequestAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 3, [StatusType, System.Collections.Generic.HashSet`1[System.String]] => 4, [SamlBaseType, System.Collections.Generic.HashSet`1[System.String]] => 5, [SubjectType, System.Collections.Generic.HashSet`1[System.String]] => 6, [IssuerType, System.Collections.Generic.HashSet`1[System.String]] => 7, [AttributeStatementType, System.Collections.Generic.HashSet`1[System.String]] => 8, [CodeType, System.Collections.Generic.HashSet`1[System.String]] => 9, [Signable, System.Collections.Generic.HashSet`1[System.String]] => 10, [NameIdType, System.Collections.Generic.HashSet`1[System.String]] => 11, [SubjectConfirmationType, System.Collections.Generic.HashSet`1[System.String]] => 12, [StatementAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 13, [SubjectConfirmationDataType, System.Collections.Generic.HashSet`1[System.String]] => 14, [AttributeType, System.Collections.Generic.HashSet`1[System.String]] => 15, [AuthnRequestType, System.Collections.Generic.HashSet`1[System.String]] => 16, [NameIdPolicyType, System.Collections.Generic.HashSet`1[System.String]] => 17, [LogoutRequestType, System.Collections.Generic.HashSet`1[System.String]] => 18, [LogoutResponseType, System.Collections.Generic.HashSet`1[System.String]] => 19\r\n" +
"Attributes: 0:System.Xml.Serialization.XmlRootAttribute1:Seriously.Attributes.NamespaceBindingAttribute2:Seriously.Attributes.NamespaceBindingAttribute\r\n" +
"Env: urn:oasis:names:tc:SAML:2.0:assertion, saml, urn:oasis:names:tc:SAML:2.0:protocol, samlp\r\n" +
"StatusResponseType\r\n" +
"\r\n" +
"Init: True\r\n" +
"Props: String\r\n" +
"Infos: Type : null\n" +
"AttributeName : \n" +
"Namespace : null\n" +
"DataType : \n" +
"Form : None\n" +
"TypeId : System.Xml.Serialization.XmlAttributeAttribute | String\r\n" +
"*********************************************************************************\r\n" +
"SpSso_EntityDescriptorType\r\n" +
"SpSso_EntityDescriptorType : SAML.Protocol._EntityDescriptorType\r\n" +
"[ResponseType, System.Collections.Generic.HashSet`1[System.String]] => 0, [StatusResponseType, System.Collections.Generic.HashSet`1[System.String]] => 1, [AssertionType, System.Collections.Generic.HashSet`1[System.String]] => 2, [RequestAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 3, [StatusType, System.Collections.Generic.HashSet`1[System.String]] => 4, [SamlBaseType, System.Collections.Generic.HashSet`1[System.String]] => 5, [SubjectType, System.Collections.Generic.HashSet`1[System.String]] => 6, [IssuerType, System.Collections.Generic.HashSet`1[System.String]] => 7, [AttributeStatementType, System.Collections.Generic.HashSet`1[System.String]] => 8, [CodeType, System.Collections.Generic.HashSet`1[System.String]] => 9, [Signable, System.Collections.Generic.HashSet`1[System.String]] => 10, [NameIdType, System.Collections.Generic.HashSet`1[System.String]] => 11, [SubjectConfirmationType, System.Collections.Generic.HashSet`1[System.String]] => 12, [StatementAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 13, [SubjectConfirmationDataType, System.Collections.Generic.HashSet`1[System.String]] => 14, [AttributeType, System.Collections.Generic.HashSet`1[System.String]] => 15, [AuthnRequestType, System.Collections.Generic.HashSet`1[System.String]] => 16, [NameIdPolicyType, System.Collections.Generic.HashSet`1[System.String]] => 17, [LogoutRequestType, System.Collections.Generic.HashSet`1[System.String]] => 18, [LogoutResponseType, System.Collections.Generic.HashSet`1[System.String]] => 19, [SpSso_EntityDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 20\r\n" +
"Attributes: 0:System.Xml.Serialization.XmlRootAttribute1:Seriously.Attributes.NamespaceBindingAttribute\r\n" +
"Env: urn:oasis:names:tc:SAML:2.0:metadata, md\r\n" +
"_EntityDescriptorType, SpSsoDescriptorType\r\n" +
"\r\n" +
"Init: True\r\n" +
"Props: SpSsoDescriptorType\r\n" +
"Infos: Type : null\n" +
"ElementName : SPSSODescriptor\n" +
"Namespace : null\n" +
"DataType : \n" +
"IsNullable : False\n" +
"Form : None\n" +
"Order : -1\n" +
"TypeId : System.Xml.Serialization.XmlElementAttribute | SpSsoDescriptorType\r\n" +
"*********************************************************************************\r\n" +
"_EntityDescriptorType\r\n" +
"_EntityDescriptorType : SAML.Protocol.Signable\r\n" +
"[ResponseType, System.Collections.Generic.HashSet`1[System.String]] => 0, [StatusResponseType, System.Collections.Generic.HashSet`1[System.String]] => 1, [AssertionType, System.Collections.Generic.HashSet`1[System.String]] => 2, [RequestAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 3, [StatusType, System.Collections.Generic.HashSet`1[System.String]] => 4, [SamlBaseType, System.Collections.Generic.HashSet`1[System.String]] => 5, [SubjectType, System.Collections.Generic.HashSet`1[System.String]] => 6, [IssuerType, System.Collections.Generic.HashSet`1[System.String]] => 7, [AttributeStatementType, System.Collections.Generic.HashSet`1[System.String]] => 8, [CodeType, System.Collections.Generic.HashSet`1[System.String]] => 9, [Signable, System.Collections.Generic.HashSet`1[System.String]] => 10, [NameIdType, System.Collections.Generic.HashSet`1[System.String]] => 11, [SubjectConfirmationType, System.Collections.Generic.HashSet`1[System.String]] => 12, [StatementAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 13, [SubjectConfirmationDataType, System.Collections.Generic.HashSet`1[System.String]] => 14, [AttributeType, System.Collections.Generic.HashSet`1[System.String]] => 15, [AuthnRequestType, System.Collections.Generic.HashSet`1[System.String]] => 16, [NameIdPolicyType, System.Collections.Generic.HashSet`1[System.String]] => 17, [LogoutRequestType, System.Collections.Generic.HashSet`1[System.String]] => 18, [LogoutResponseType, System.Collections.Generic.HashSet`1[System.String]] => 19, [SpSso_EntityDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 20, [_EntityDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 21, [SpSsoDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 22\r\n" +
"Attributes: \r\n" +
"Env: urn:oasis:names:tc:SAML:2.0:metadata, md\r\n" +
"SpSsoDescriptorType\r\n" +
"\r\n" +
"Init: True,True,True,True\r\n" +
"Props: DateTime,String,String,String\r\n" +
"Infos: Type : null\n" +
"AttributeName : validUntil\n" +
"Namespace : null\n" +
"DataType : \n" +
"Form : None\n" +
"TypeId : System.Xml.Serialization.XmlAttributeAttribute | DateTime\n" +
" -Type : null\n" +
"AttributeName : cacheDuration\n" +
"Namespace : null\n" +
"DataType : duration\n" +
"Form : None\n" +
"TypeId : System.Xml.Serialization.XmlAttributeAttribute | String\n" +
" -Type : null\n" +
"AttributeName : entityID\n" +
"Namespace : null\n" +
"DataType : \n" +
"Form : None\n" +
"TypeId : System.Xml.Serialization.XmlAttributeAttribute | String\n" +
" -Type : null\n" +
"AttributeName : ID\n" +
"Namespace : null\n" +
"DataType : \n" +
"Form : None\n" +
"TypeId : System.Xml.Serialization.XmlAttributeAttribute | String\r\n" +
"*********************************************************************************\r\n" +
"SpSsoDescriptorType\r\n" +
"SpSsoDescriptorType : SAML.Protocol.SsoDescriptorType\r\n" +
"[ResponseType, System.Collections.Generic.HashSet`1[System.String]] => 0, [StatusResponseType, System.Collections.Generic.HashSet`1[System.String]] => 1, [AssertionType, System.Collections.Generic.HashSet`1[System.String]] => 2, [RequestAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 3, [StatusType, System.Collections.Generic.HashSet`1[System.String]] => 4, [SamlBaseType, System.Collections.Generic.HashSet`1[System.String]] => 5, [SubjectType, System.Collections.Generic.HashSet`1[System.String]] => 6, [IssuerType, System.Collections.Generic.HashSet`1[System.String]] => 7, [AttributeStatementType, System.Collections.Generic.HashSet`1[System.String]] => 8, [CodeType, System.Collections.Generic.HashSet`1[System.String]] => 9, [Signable, System.Collections.Generic.HashSet`1[System.String]] => 10, [NameIdType, System.Collections.Generic.HashSet`1[System.String]] => 11, [SubjectConfirmationType, System.Collections.Generic.HashSet`1[System.String]] => 12, [StatementAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 13, [SubjectConfirmationDataType, System.Collections.Generic.HashSet`1[System.String]] => 14, [AttributeType, System.Collections.Generic.HashSet`1[System.String]] => 15, [AuthnRequestType, System.Collections.Generic.HashSet`1[System.String]] => 16, [NameIdPolicyType, System.Collections.Generic.HashSet`1[System.String]] => 17, [LogoutRequestType, System.Collections.Generic.HashSet`1[System.String]] => 18, [LogoutResponseType, System.Collections.Generic.HashSet`1[System.String]] => 19, [SpSso_EntityDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 20, [_EntityDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 21, [SpSsoDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 22\r\n" +
"Attributes: \r\n" +
"Env: urn:oasis:names:tc:SAML:2.0:metadata, md\r\n" +
"SsoDescriptorType, IndexedEndpointType\r\n" +
"\r\n" +
"Init: True,True,True\r\n" +
"Props: Boolean,Boolean,\r\n" +
"Infos: Type : null\n" +
"AttributeName : \n" +
"Namespace : null\n" +
"DataType : \n" +
"Form : None\n" +
"TypeId : System.Xml.Serialization.XmlAttributeAttribute | Boolean\n" +
" -Type : null\n" +
"AttributeName : \n" +
"Namespace : null\n" +
"DataType : \n" +
"Form : None\n" +
"TypeId : System.Xml.Serialization.XmlAttributeAttribute | Boolean\n" +
" -Type : null\n" +
"ElementName : AssertionConsumerService\n" +
"Namespace : null\n" +
"DataType : \n" +
"IsNullable : False\n" +
"Form : None\n" +
"Order : -1\n" +
"TypeId : System.Xml.Serialization.XmlElementAttribute | \r\n" +
"*********************************************************************************\r\n" +
"SsoDescriptorType\r\n" +
"SsoDescriptorType : SAML.Protocol.RoleDescriptorType\r\n" +
"[ResponseType, System.Collections.Generic.HashSet`1[System.String]] => 0, [StatusResponseType, System.Collections.Generic.HashSet`1[System.String]] => 1, [AssertionType, System.Collections.Generic.HashSet`1[System.String]] => 2, [RequestAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 3, [StatusType, System.Collections.Generic.HashSet`1[System.String]] => 4, [SamlBaseType, System.Collections.Generic.HashSet`1[System.String]] => 5, [SubjectType, System.Collections.Generic.HashSet`1[System.String]] => 6, [IssuerType, System.Collections.Generic.HashSet`1[System.String]] => 7, [AttributeStatementType, System.Collections.Generic.HashSet`1[System.String]] => 8, [CodeType, System.Collections.Generic.HashSet`1[System.String]] => 9, [Signable, System.Collections.Generic.HashSet`1[System.String]] => 10, [NameIdType, System.Collections.Generic.HashSet`1[System.String]] => 11, [SubjectConfirmationType, System.Collections.Generic.HashSet`1[System.String]] => 12, [StatementAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 13, [SubjectConfirmationDataType, System.Collections.Generic.HashSet`1[System.String]] => 14, [AttributeType, System.Collections.Generic.HashSet`1[System.String]] => 15, [AuthnRequestType, System.Collections.Generic.HashSet`1[System.String]] => 16, [NameIdPolicyType, System.Collections.Generic.HashSet`1[System.String]] => 17, [LogoutRequestType, System.Collections.Generic.HashSet`1[System.String]] => 18, [LogoutResponseType, System.Collections.Generic.HashSet`1[System.String]] => 19, [SpSso_EntityDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 20, [_EntityDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 21, [SpSsoDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 22, [SsoDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 23, [IndexedEndpointType, System.Collections.Generic.HashSet`1[System.String]] => 24\r\n" +
"Attributes: \r\n" +
"Env: urn:oasis:names:tc:SAML:2.0:metadata, md\r\n" +
"IndexedEndpointType, RoleDescriptorType, EndpointType, KeyDescriptorType\r\n" +
"\r\n" +
"Init: True,True\r\n" +
"Props: ,\r\n" +
"Infos: Type : null\n" +
"ElementName : SingleLogoutService\n" +
"Namespace : null\n" +
"DataType : \n" +
"IsNullable : False\n" +
"Form : None\n" +
"Order : -1\n" +
"TypeId : System.Xml.Serialization.XmlElementAttribute | \n" +
" -Type : null\n" +
"ElementName : KeyDescriptor\n" +
"Namespace : null\n" +
"DataType : \n" +
"IsNullable : False\n" +
"Form : None\n" +
"Order : -1\n" +
"TypeId : System.Xml.Serialization.XmlElementAttribute | \r\n" +
"*********************************************************************************\r\n" +
"IndexedEndpointType\r\n" +
"IndexedEndpointType : SAML.Protocol.EndpointType\r\n" +
"[ResponseType, System.Collections.Generic.HashSet`1[System.String]] => 0, [StatusResponseType, System.Collections.Generic.HashSet`1[System.String]] => 1, [AssertionType, System.Collections.Generic.HashSet`1[System.String]] => 2, [RequestAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 3, [StatusType, System.Collections.Generic.HashSet`1[System.String]] => 4, [SamlBaseType, System.Collections.Generic.HashSet`1[System.String]] => 5, [SubjectType, System.Collections.Generic.HashSet`1[System.String]] => 6, [IssuerType, System.Collections.Generic.HashSet`1[System.String]] => 7, [AttributeStatementType, System.Collections.Generic.HashSet`1[System.String]] => 8, [CodeType, System.Collections.Generic.HashSet`1[System.String]] => 9, [Signable, System.Collections.Generic.HashSet`1[System.String]] => 10, [NameIdType, System.Collections.Generic.HashSet`1[System.String]] => 11, [SubjectConfirmationType, System.Collections.Generic.HashSet`1[System.String]] => 12, [StatementAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 13, [SubjectConfirmationDataType, System.Collections.Generic.HashSet`1[System.String]] => 14, [AttributeType, System.Collections.Generic.HashSet`1[System.String]] => 15, [AuthnRequestType, System.Collections.Generic.HashSet`1[System.String]] => 16, [NameIdPolicyType, System.Collections.Generic.HashSet`1[System.String]] => 17, [LogoutRequestType, System.Collections.Generic.HashSet`1[System.String]] => 18, [LogoutResponseType, System.Collections.Generic.HashSet`1[System.String]] => 19, [SpSso_EntityDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 20, [_EntityDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 21, [SpSsoDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 22, [SsoDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 23, [IndexedEndpointType, System.Collections.Generic.HashSet`1[System.String]] => 24, [RoleDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 25, [EndpointType, System.Collections.Generic.HashSet`1[System.String]] => 26, [KeyDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 27\r\n" +
"Attributes: \r\n" +
"Env: urn:oasis:names:tc:SAML:2.0:metadata, md\r\n" +
"RoleDescriptorType, EndpointType, KeyDescriptorType, EndpointType\r\n" +
"\r\n" +
"Init: True,True\r\n" +
"Props: Int32,Boolean\r\n" +
"Infos: Type : null\n" +
"AttributeName : index\n" +
"Namespace : null\n" +
"DataType : \n" +
"Form : None\n" +
"TypeId : System.Xml.Serialization.XmlAttributeAttribute | Int32\n" +
" -Type : null\n" +
"AttributeName : isDefault\n" +
"Namespace : null\n" +
"DataType : \n" +
"Form : None\n" +
"TypeId : System.Xml.Serialization.XmlAttributeAttribute | Boolean\r\n" +
"*********************************************************************************\r\n" +
"RoleDescriptorType\r\n" +
"RoleDescriptorType : \r\n" +
"[ResponseType, System.Collections.Generic.HashSet`1[System.String]] => 0, [StatusResponseType, System.Collections.Generic.HashSet`1[System.String]] => 1, [AssertionType, System.Collections.Generic.HashSet`1[System.String]] => 2, [RequestAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 3, [StatusType, System.Collections.Generic.HashSet`1[System.String]] => 4, [SamlBaseType, System.Collections.Generic.HashSet`1[System.String]] => 5, [SubjectType, System.Collections.Generic.HashSet`1[System.String]] => 6, [IssuerType, System.Collections.Generic.HashSet`1[System.String]] => 7, [AttributeStatementType, System.Collections.Generic.HashSet`1[System.String]] => 8, [CodeType, System.Collections.Generic.HashSet`1[System.String]] => 9, [Signable, System.Collections.Generic.HashSet`1[System.String]] => 10, [NameIdType, System.Collections.Generic.HashSet`1[System.String]] => 11, [SubjectConfirmationType, System.Collections.Generic.HashSet`1[System.String]] => 12, [StatementAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 13, [SubjectConfirmationDataType, System.Collections.Generic.HashSet`1[System.String]] => 14, [AttributeType, System.Collections.Generic.HashSet`1[System.String]] => 15, [AuthnRequestType, System.Collections.Generic.HashSet`1[System.String]] => 16, [NameIdPolicyType, System.Collections.Generic.HashSet`1[System.String]] => 17, [LogoutRequestType, System.Collections.Generic.HashSet`1[System.String]] => 18, [LogoutResponseType, System.Collections.Generic.HashSet`1[System.String]] => 19, [SpSso_EntityDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 20, [_EntityDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 21, [SpSsoDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 22, [SsoDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 23, [IndexedEndpointType, System.Collections.Generic.HashSet`1[System.String]] => 24, [RoleDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 25, [EndpointType, System.Collections.Generic.HashSet`1[System.String]] => 26, [KeyDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 27\r\n" +
"Attributes: \r\n" +
"Env: urn:oasis:names:tc:SAML:2.0:metadata, md\r\n" +
"EndpointType, KeyDescriptorType, EndpointType\r\n" +
"\r\n" +
"Init: True,True\r\n" +
"Props: String,String\r\n" +
"Infos: Type : null\n" +
"ElementName : ID\n" +
"Namespace : null\n" +
"DataType : \n" +
"IsNullable : False\n" +
"Form : None\n" +
"Order : -1\n" +
"TypeId : System.Xml.Serialization.XmlElementAttribute | String\n" +
" -Type : null\n" +
"AttributeName : protocolSupportEnumeration\n" +
"Namespace : null\n" +
"DataType : \n" +
"Form : None\n" +
"TypeId : System.Xml.Serialization.XmlAttributeAttribute | String\r\n" +
"*********************************************************************************\r\n" +
"EndpointType\r\n" +
"EndpointType : \r\n" +
"[ResponseType, System.Collections.Generic.HashSet`1[System.String]] => 0, [StatusResponseType, System.Collections.Generic.HashSet`1[System.String]] => 1, [AssertionType, System.Collections.Generic.HashSet`1[System.String]] => 2, [RequestAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 3, [StatusType, System.Collections.Generic.HashSet`1[System.String]] => 4, [SamlBaseType, System.Collections.Generic.HashSet`1[System.String]] => 5, [SubjectType, System.Collections.Generic.HashSet`1[System.String]] => 6, [IssuerType, System.Collections.Generic.HashSet`1[System.String]] => 7, [AttributeStatementType, System.Collections.Generic.HashSet`1[System.String]] => 8, [CodeType, System.Collections.Generic.HashSet`1[System.String]] => 9, [Signable, System.Collections.Generic.HashSet`1[System.String]] => 10, [NameIdType, System.Collections.Generic.HashSet`1[System.String]] => 11, [SubjectConfirmationType, System.Collections.Generic.HashSet`1[System.String]] => 12, [StatementAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 13, [SubjectConfirmationDataType, System.Collections.Generic.HashSet`1[System.String]] => 14, [AttributeType, System.Collections.Generic.HashSet`1[System.String]] => 15, [AuthnRequestType, System.Collections.Generic.HashSet`1[System.String]] => 16, [NameIdPolicyType, System.Collections.Generic.HashSet`1[System.String]] => 17, [LogoutRequestType, System.Collections.Generic.HashSet`1[System.String]] => 18, [LogoutResponseType, System.Collections.Generic.HashSet`1[System.String]] => 19, [SpSso_EntityDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 20, [_EntityDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 21, [SpSsoDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 22, [SsoDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 23, [IndexedEndpointType, System.Collections.Generic.HashSet`1[System.String]] => 24, [RoleDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 25, [EndpointType, System.Collections.Generic.HashSet`1[System.String]] => 26, [KeyDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 27\r\n" +
"Attributes: \r\n" +
"Env: urn:oasis:names:tc:SAML:2.0:metadata, md\r\n" +
"KeyDescriptorType, EndpointType\r\n" +
"\r\n" +
"Init: True,True,True\r\n" +
"Props: String,String,String\r\n" +
"Infos: Type : null\n" +
"AttributeName : \n" +
"Namespace : null\n" +
"DataType : \n" +
"Form : None\n" +
"TypeId : System.Xml.Serialization.XmlAttributeAttribute | String\n" +
" -Type : null\n" +
"AttributeName : \n" +
"Namespace : null\n" +
"DataType : \n" +
"Form : None\n" +
"TypeId : System.Xml.Serialization.XmlAttributeAttribute | String\n" +
" -Type : null\n" +
"AttributeName : \n" +
"Namespace : null\n" +
"DataType : \n" +
"Form : None\n" +
"TypeId : System.Xml.Serialization.XmlAttributeAttribute | String\r\n" +
"*********************************************************************************\r\n" +
"KeyDescriptorType\r\n" +
"KeyDescriptorType : \r\n" +
"[ResponseType, System.Collections.Generic.HashSet`1[System.String]] => 0, [StatusResponseType, System.Collections.Generic.HashSet`1[System.String]] => 1, [AssertionType, System.Collections.Generic.HashSet`1[System.String]] => 2, [RequestAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 3, [StatusType, System.Collections.Generic.HashSet`1[System.String]] => 4, [SamlBaseType, System.Collections.Generic.HashSet`1[System.String]] => 5, [SubjectType, System.Collections.Generic.HashSet`1[System.String]] => 6, [IssuerType, System.Collections.Generic.HashSet`1[System.String]] => 7, [AttributeStatementType, System.Collections.Generic.HashSet`1[System.String]] => 8, [CodeType, System.Collections.Generic.HashSet`1[System.String]] => 9, [Signable, System.Collections.Generic.HashSet`1[System.String]] => 10, [NameIdType, System.Collections.Generic.HashSet`1[System.String]] => 11, [SubjectConfirmationType, System.Collections.Generic.HashSet`1[System.String]] => 12, [StatementAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 13, [SubjectConfirmationDataType, System.Collections.Generic.HashSet`1[System.String]] => 14, [AttributeType, System.Collections.Generic.HashSet`1[System.String]] => 15, [AuthnRequestType, System.Collections.Generic.HashSet`1[System.String]] => 16, [NameIdPolicyType, System.Collections.Generic.HashSet`1[System.String]] => 17, [LogoutRequestType, System.Collections.Generic.HashSet`1[System.String]] => 18, [LogoutResponseType, System.Collections.Generic.HashSet`1[System.String]] => 19, [SpSso_EntityDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 20, [_EntityDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 21, [SpSsoDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 22, [SsoDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 23, [IndexedEndpointType, System.Collections.Generic.HashSet`1[System.String]] => 24, [RoleDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 25, [EndpointType, System.Collections.Generic.HashSet`1[System.String]] => 26, [KeyDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 27\r\n" +
"Attributes: 0:Seriously.Attributes.NamespaceBindingAttribute\r\n" +
"Env: urn:oasis:names:tc:SAML:2.0:metadata, md, http://www.w3.org/2000/09/xmldsig#, ds\r\n" +
"EndpointType\r\n" +
"\r\n" +
"Init: True,False\r\n" +
"Props: String,XmlElement\r\n" +
"Infos: Type : null\n" +
"AttributeName : use\n" +
"Namespace : null\n" +
"DataType : \n" +
"Form : None\n" +
"TypeId : System.Xml.Serialization.XmlAttributeAttribute | String\n" +
" -Type : null\n" +
"ElementName : KeyInfo\n" +
"Namespace : http://www.w3.org/2000/09/xmldsig#\n" +
"DataType : \n" +
"IsNullable : False\n" +
"Form : None\n" +
"Order : -1\n" +
"TypeId : System.Xml.Serialization.XmlElementAttribute | XmlElement\r\n" +
"*********************************************************************************\r\n" +
"Idp_EntityDescriptorType\r\n" +
"Idp_EntityDescriptorType : SAML.Protocol._EntityDescriptorType\r\n" +
"[ResponseType, System.Collections.Generic.HashSet`1[System.String]] => 0, [StatusResponseType, System.Collections.Generic.HashSet`1[System.String]] => 1, [AssertionType, System.Collections.Generic.HashSet`1[System.String]] => 2, [RequestAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 3, [StatusType, System.Collections.Generic.HashSet`1[System.String]] => 4, [SamlBaseType, System.Collections.Generic.HashSet`1[System.String]] => 5, [SubjectType, System.Collections.Generic.HashSet`1[System.String]] => 6, [IssuerType, System.Collections.Generic.HashSet`1[System.String]] => 7, [AttributeStatementType, System.Collections.Generic.HashSet`1[System.String]] => 8, [CodeType, System.Collections.Generic.HashSet`1[System.String]] => 9, [Signable, System.Collections.Generic.HashSet`1[System.String]] => 10, [NameIdType, System.Collections.Generic.HashSet`1[System.String]] => 11, [SubjectConfirmationType, System.Collections.Generic.HashSet`1[System.String]] => 12, [StatementAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 13, [SubjectConfirmationDataType, System.Collections.Generic.HashSet`1[System.String]] => 14, [AttributeType, System.Collections.Generic.HashSet`1[System.String]] => 15, [AuthnRequestType, System.Collections.Generic.HashSet`1[System.String]] => 16, [NameIdPolicyType, System.Collections.Generic.HashSet`1[System.String]] => 17, [LogoutRequestType, System.Collections.Generic.HashSet`1[System.String]] => 18, [LogoutResponseType, System.Collections.Generic.HashSet`1[System.String]] => 19, [SpSso_EntityDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 20, [_EntityDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 21, [SpSsoDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 22, [SsoDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 23, [IndexedEndpointType, System.Collections.Generic.HashSet`1[System.String]] => 24, [RoleDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 25, [EndpointType, System.Collections.Generic.HashSet`1[System.String]] => 26, [KeyDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 27, [Idp_EntityDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 28\r\n" +
"Attributes: 0:System.Xml.Serialization.XmlRootAttribute1:Seriously.Attributes.NamespaceBindingAttribute2:Seriously.Attributes.NamespaceBindingAttribute\r\n" +
"Env: urn:oasis:names:tc:SAML:2.0:assertion, saml, urn:oasis:names:tc:SAML:2.0:metadata, md\r\n" +
"_EntityDescriptorType, IdpSsoDescriptorType\r\n" +
"\r\n" +
"Init: True\r\n" +
"Props: IdpSsoDescriptorType\r\n" +
"Infos: Type : null\n" +
"ElementName : IDPSSODescriptor\n" +
"Namespace : null\n" +
"DataType : \n" +
"IsNullable : False\n" +
"Form : None\n" +
"Order : -1\n" +
"TypeId : System.Xml.Serialization.XmlElementAttribute | IdpSsoDescriptorType\r\n" +
"*********************************************************************************\r\n" +
"IdpSsoDescriptorType\r\n" +
"IdpSsoDescriptorType : SAML.Protocol.SsoDescriptorType\r\n" +
"[ResponseType, System.Collections.Generic.HashSet`1[System.String]] => 0, [StatusResponseType, System.Collections.Generic.HashSet`1[System.String]] => 1, [AssertionType, System.Collections.Generic.HashSet`1[System.String]] => 2, [RequestAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 3, [StatusType, System.Collections.Generic.HashSet`1[System.String]] => 4, [SamlBaseType, System.Collections.Generic.HashSet`1[System.String]] => 5, [SubjectType, System.Collections.Generic.HashSet`1[System.String]] => 6, [IssuerType, System.Collections.Generic.HashSet`1[System.String]] => 7, [AttributeStatementType, System.Collections.Generic.HashSet`1[System.String]] => 8, [CodeType, System.Collections.Generic.HashSet`1[System.String]] => 9, [Signable, System.Collections.Generic.HashSet`1[System.String]] => 10, [NameIdType, System.Collections.Generic.HashSet`1[System.String]] => 11, [SubjectConfirmationType, System.Collections.Generic.HashSet`1[System.String]] => 12, [StatementAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 13, [SubjectConfirmationDataType, System.Collections.Generic.HashSet`1[System.String]] => 14, [AttributeType, System.Collections.Generic.HashSet`1[System.String]] => 15, [AuthnRequestType, System.Collections.Generic.HashSet`1[System.String]] => 16, [NameIdPolicyType, System.Collections.Generic.HashSet`1[System.String]] => 17, [LogoutRequestType, System.Collections.Generic.HashSet`1[System.String]] => 18, [LogoutResponseType, System.Collections.Generic.HashSet`1[System.String]] => 19, [SpSso_EntityDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 20, [_EntityDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 21, [SpSsoDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 22, [SsoDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 23, [IndexedEndpointType, System.Collections.Generic.HashSet`1[System.String]] => 24, [RoleDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 25, [EndpointType, System.Collections.Generic.HashSet`1[System.String]] => 26, [KeyDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 27, [Idp_EntityDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 28, [IdpSsoDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 29\r\n" +
"Attributes: \r\n" +
"Env: urn:oasis:names:tc:SAML:2.0:assertion, saml, urn:oasis:names:tc:SAML:2.0:metadata, md\r\n" +
"SsoDescriptorType, EndpointType, EndpointType, EndpointType\r\n" +
"\r\n" +
"Init: True,True,True,True,True,True\r\n" +
"Props: Boolean,,,,,\r\n" +
"Infos: Type : null\n" +
"AttributeName : \n" +
"Namespace : null\n" +
"DataType : \n" +
"Form : None\n" +
"TypeId : System.Xml.Serialization.XmlAttributeAttribute | Boolean\n" +
" -Type : null\n" +
"ElementName : SingleSignOnService\n" +
"Namespace : null\n" +
"DataType : \n" +
"IsNullable : False\n" +
"Form : None\n" +
"Order : -1\n" +
"TypeId : System.Xml.Serialization.XmlElementAttribute | \n" +
" -Type : null\n" +
"ElementName : NameIDMappingSerivce\n" +
"Namespace : null\n" +
"DataType : \n" +
"IsNullable : False\n" +
"Form : None\n" +
"Order : -1\n" +
"TypeId : System.Xml.Serialization.XmlElementAttribute | \n" +
" -Type : null\n" +
"ElementName : AssertionIDRequestService\n" +
"Namespace : null\n" +
"DataType : \n" +
"IsNullable : False\n" +
"Form : None\n" +
"Order : -1\n" +
"TypeId : System.Xml.Serialization.XmlElementAttribute | \n" +
" -Type : null\n" +
"ElementName : AttributeProfile\n" +
"Namespace : null\n" +
"DataType : \n" +
"IsNullable : False\n" +
"Form : None\n" +
"Order : -1\n" +
"TypeId : System.Xml.Serialization.XmlElementAttribute | \n" +
" -Type : null\n" +
"ElementName : Attribute\n" +
"Namespace : urn:oasis:names:tc:SAML:2.0:assertion\n" +
"DataType : \n" +
"IsNullable : False\n" +
"Form : None\n" +
"Order : -1\n" +
"TypeId : System.Xml.Serialization.XmlElementAttribute | \r\n" +
"*********************************************************************************\r\n" +
"Signable\r\n" +
"Signable : \r\n" +
"[ResponseType, System.Collections.Generic.HashSet`1[System.String]] => 0, [StatusResponseType, System.Collections.Generic.HashSet`1[System.String]] => 1, [AssertionType, System.Collections.Generic.HashSet`1[System.String]] => 2, [RequestAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 3, [StatusType, System.Collections.Generic.HashSet`1[System.String]] => 4, [SamlBaseType, System.Collections.Generic.HashSet`1[System.String]] => 5, [SubjectType, System.Collections.Generic.HashSet`1[System.String]] => 6, [IssuerType, System.Collections.Generic.HashSet`1[System.String]] => 7, [AttributeStatementType, System.Collections.Generic.HashSet`1[System.String]] => 8, [CodeType, System.Collections.Generic.HashSet`1[System.String]] => 9, [Signable, System.Collections.Generic.HashSet`1[System.String]] => 10, [NameIdType, System.Collections.Generic.HashSet`1[System.String]] => 11, [SubjectConfirmationType, System.Collections.Generic.HashSet`1[System.String]] => 12, [StatementAbstractType, System.Collections.Generic.HashSet`1[System.String]] => 13, [SubjectConfirmationDataType, System.Collections.Generic.HashSet`1[System.String]] => 14, [AttributeType, System.Collections.Generic.HashSet`1[System.String]] => 15, [AuthnRequestType, System.Collections.Generic.HashSet`1[System.String]] => 16, [NameIdPolicyType, System.Collections.Generic.HashSet`1[System.String]] => 17, [LogoutRequestType, System.Collections.Generic.HashSet`1[System.String]] => 18, [LogoutResponseType, System.Collections.Generic.HashSet`1[System.String]] => 19, [SpSso_EntityDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 20, [_EntityDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 21, [SpSsoDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 22, [SsoDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 23, [IndexedEndpointType, System.Collections.Generic.HashSet`1[System.String]] => 24, [RoleDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 25, [EndpointType, System.Collections.Generic.HashSet`1[System.String]] => 26, [KeyDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 27, [Idp_EntityDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 28, [IdpSsoDescriptorType, System.Collections.Generic.HashSet`1[System.String]] => 29\r\n" +
"Attributes: 0:System.Xml.Serialization.XmlRootAttribute1:Seriously.Attributes.NamespaceBindingAttribute\r\n" +
"Env: http://www.w3.org/2000/09/xmldsig#, ds\r\n" +
"\r\n" +
"\r\n" +
"Init: False\r\n" +
"Props: XmlElement\r\n" +
"Infos: Type : null\n" +
"ElementName : Signature\n" +
"Namespace : http://www.w3.org/2000/09/xmldsig#\n" +
"DataType : \n" +
"IsNullable : False\n" +
"Form : None\n" +
"Order : -1\n" +
"TypeId : System.Xml.Serialization.XmlElementAttribute | XmlElement\r\n";
}

    /// <summary>
    /// Prints the entire report to standard output in one call, adding a line terminator after it.
    /// Calling ShowInfo first forces the static constructor to run, so the field is populated by
    /// the time it is read. The text is written as is, with its mixed "\r\n" and "\n" line endings
    /// left unchanged. Each call prints the full report again, so repeated calls produce repeated
    /// copies.
    /// </summary>
    internal static void ShowInfo()
    {
        // Console.WriteLine(string) writes to Console.Out. If standard output has been redirected
        // through Console.SetOut elsewhere in the program, the report goes to that writer instead
        // of the terminal.
        Console.WriteLine(report);
    }
}
