/*
 * Holds the settings read from the JSON config file and turns that file into an object. LoadFrom
 * reads the whole file and deserializes it with the shared JsonUtils options. It then logs a
 * warning listing keys that matched no property, both at the top level and inside each IdP
 * profile, because JsonExtensionData collects such keys instead of failing. Every failure leaves
 * LoadFrom as a SamlInitializationException, so callers handle a single exception type.
 */
namespace SAML
{
    using System.Runtime.InteropServices;
    using System.Text.Json;
    using System.Text.Json.Serialization;
    using Serilog;

    public class RawSamlConfig
    {
        // Required to set:
        public required string ServiceUrl { get; set; }
        /// <summary>
        /// Marked required, so a JSON document lacking ServiceUrl, WaUrl or IdpProfiles makes
        /// deserialization throw JsonException, which goes through the explanation path below.
        /// </summary>
        public required string WaUrl { get; set; }

        /// <summary>
        /// SamlConfig uses these two only as a pair: both must be non-empty for them to take
        /// precedence over the saved user file.
        /// </summary>
        public string? SsoUser { get; set; }
        public string? SsoUserAuth { get; set; }

        // Optional to set:

        public string LocalBinding { get; set; } = "127.0.0.1:5000";

        public required IList<RawIdpProfile> IdpProfiles { get; set; }
        public string SpRoute { get; set; } = "/sp";
        public string MetadataRoute { get; set; } = "/saml/metadata";
        public string AcsRoute { get; set; } = "/saml/post";
        public string BrokerRoute { get; set; } = "/saml/broker";
        public string SsoStartPage { get; set; } = "INDEX";
        public string TcpguiHost { get; set; } = "localhost";

        public bool PostmasterNoSSO { get; set; }
        public bool NoLsvLogin { get; set; } = false;
        public bool AutoRestartLsv { get; set; } = true;

        public int TcpguiPort { get; set; } = 2306;
        public int SessionTimeout { get; set; } = 240;
        public int TcpguiTimeout { get; set; } = 2000;

        public bool DEBUG_LOG_SHOW_PW { get; set; } = false;
        public bool EnableSetupPage { get; set; } = false;
        public bool EnforceRefererPolicy { get; set; } = false;
        /// <summary>
        /// Defaults to true on every platform except Windows, where it defaults to false.
        /// </summary>
        public bool ReadXForward { get; set; } = !RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
        public bool KeepSamlMerge { get; set; } = false;
        public bool NoSyscfgSet { get; set; } = false;
        public DebugFlags DEBUG_FLAGS { get; set; }

        public bool MergeUpdateBodyLoginCaptcha { get; set; } = false;
        /// <summary>
        /// Unknown keys are collected here instead of rejected, so LoadFrom can warn about them.
        /// </summary>
        // Provides a place to hold extra data not recognized.
        [JsonExtensionData]
        public Dictionary<string, JsonElement>? ExtensionData { get; set; }

        // Load config from a JSON file
        internal static RawSamlConfig LoadFrom(string pathString)
        {
            string jsonContent;

            try
            {
                jsonContent = File.ReadAllText(pathString);
            }
            catch (Exception e)
            {
                Log.Error(e.Message);
                throw new SamlInitializationException(e);
            }

            try
            {
                // The null-forgiving operator hides a JSON literal null; the result would then be
                // null, the IdpProfiles access throws, and the general catch below wraps that
                // exception.
                RawSamlConfig result = JsonSerializer.Deserialize<RawSamlConfig>(
                    jsonContent,
                    JsonUtils.JsonSerializerOptions)!;


                // Check for unrecognized keys in each IdpProfile
                var profileOverflows = result.IdpProfiles
                    .SelectMany(it => it?.ExtensionData ?? new())
                    .Select(x => x.Key);

                // Null profiles contribute nothing through the empty dictionary, and keys are not
                // de-duplicated, so two profiles each carrying an unknown key Foo are reported as
                // Foo, Foo.
                if (profileOverflows.Any())
                {
                    string joined = string.Join(", ", profileOverflows);
                    Log.Warning(
                        "Unrecognized IdpProfiles options in {filePath}: {overflows}",
                        pathString,
                        joined
                    );
                }

                // Check for unrecognized keys in RawSamlConfig
                if (result.ExtensionData?.Count > 0)
                {
                    var overflows = string.Join(", ", result.ExtensionData.Select(x => x.Key));
                    Log.Warning(
                        "Unrecognized options in {filePath}: {overflows}",
                        pathString,
                        overflows
                    );
                }
                return result;
            }
            catch (JsonException e)
            {
                // Explain reports the JSON error for the file; if it returns, control falls
                // through to the final throw.
                JsonUtils.Explain(e, pathString);
            }
            catch (SamlInitializationException)
            {
                // Rethrown unchanged so the general catch does not wrap it a second time.
                throw;
            }
            catch (Exception e)
            {
                throw new SamlInitializationException(e);
            }
            throw new SamlInitializationException(null);
        }
    }
}
