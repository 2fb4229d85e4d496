/*
 * Holds one IdP profile as read from JSON: Name, Id and MetadataUrl must be present, the other
 * settings default to off or null except Enabled, and unknown JSON properties are collected in
 * ExtensionData.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SAML;

public class RawIdpProfile {
    public required string Name { get; set; }
    public required string Id { get; set; }
    public required string MetadataUrl { get; set; }
    public bool SLO { get; set; } = false;
    public bool ForceAuthn { get; set; } = false;
    public bool? WantAuthnRequestsSigned { get; set; } = null;
    public BindingMethod? BindingMethod { get; set; } = null;
    public bool UseSimpleSign { get; set; } = false;
    public bool TrustMetadata { get; set; } = false;
    public bool Enabled { get; set; } = true; // default to true
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? ExtensionData { get; set; }
}
