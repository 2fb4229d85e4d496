/*
 * Holds the merge file's JSON: all three properties are required, and Action is read by name
 * through the string enum converter.
 */
using System.Text.Json.Serialization;
using System.Text.Json;
using System.ComponentModel.DataAnnotations;
using System;

namespace SAML
{
    class RawInitMerge
    {
        public required string Email { get; set; }
        public required string Password { get; set; }

        [JsonConverter(typeof(JsonStringEnumConverter))]
        public required InitAction Action { get; set; }
    }
}
