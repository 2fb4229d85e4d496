/*
 * Turns the raw JSON settings into the runtime configuration of the SAML service provider. The
 * constructor loads the file and hands the raw object to a callback, logging it when asked. It
 * then derives the SP and web-interface URLs, picks SSO credentials from the config or an
 * encrypted file, and parses the local binding. IdP profiles stay empty until LoadIdpProfile is
 * called on the finished object. LoadChecked wraps construction so any failure is logged and
 * becomes null, and most remaining members forward straight to the raw settings.
 */
namespace SAML
{
    using System.Globalization;
    using System.Net;
    using System.Text.Json;
    using System.Net.Mail;
    using Microsoft.AspNetCore.Http;
    using Proxy = Protocol.Proxy;
    using Serilog;
    using static System.Web.HttpUtility;

    using IdpMetadata = Protocol.Proxy.Idp_EntityDescriptorType_EntityDescriptor;

    public class SamlConfig
    {
        internal const string DataDir = "data";
        internal const string InitFile = "saml.merge.json";
        /// <summary>
        /// The path is relative to the working directory, so the data folder depends on where the
        /// process is started.
        /// </summary>
        internal static readonly string SsoUserFile = Path.Combine(DataDir, "SsoUser.file");

        private RawSamlConfig loaded { get; }
        internal RawSamlConfig Inner => loaded;

        /// <summary>
        /// Returns null instead of throwing: initialization errors log their message, and anything
        /// else is logged as an internal error with the full exception at debug level.
        /// </summary>
        internal static SamlConfig? LoadChecked
        (
            SamlConfigFile configFile,
            Action<RawSamlConfig> onRawConfigLoaded
        )
        {
            try
            {
                return new SamlConfig(configFile, onRawConfigLoaded);
            }
            catch (SamlInitializationException e)
            {
                Log.Error(e.Message);
                e.DebugException(Log.Error);
                return null;
            }
            catch (Exception e)
            {
                Log.Error("Internal error: {msg}", e.Message);
                Log.Debug("Unhandled Exception:\n{ex}", e);
                return null;
            }
        }

        /// <summary>
        /// Validates and loads every raw profile in order and returns false at the first problem.
        /// IdpProfiles is replaced only when all profiles succeed, so a failed call leaves the
        /// previous list in place. Disabled profiles are still checked and their metadata loaded,
        /// but they are left out, so positions in IdpProfiles count enabled profiles only.
        /// </summary>
        internal bool LoadIdpProfile()
        {
            using (var loader = new IdpLoader(DEBUG_FLAGS))
            {
                List<IdpProfile> profiles = new();
                HashSet<string> idpIds = new();

                foreach (var rawProfile in loaded.IdpProfiles)
                {
                    try
                    {

                        // Check that ID is only composed of alphanumeric characters
                        if (!rawProfile.Id.All(char.IsLetterOrDigit))
                        {
                            Log.Error("Idp profile id must be alphanumerical.");
                            return false;
                        }

                        // Check that all IDP profiles have unique ids
                        if (!idpIds.Add(rawProfile.Id))
                        {
                            Log.Error("Different Idp profiles cannot have same Id.");
                            return false;
                        }

                        IdpMetadata? metadata;

                        // Load metadata from file or URL:
                        metadata = loader.LoadMetadata(
                            rawProfile.MetadataUrl,
                            rawProfile.TrustMetadata
                        );
                        if (metadata == null)
                        {
                            return false; // error was already printed
                        };

                        if (rawProfile.Enabled)
                        {
                            profiles.Add(new IdpProfile(this, metadata, rawProfile));
                        }
                    }
                    catch (Exception e)
                    {
                        // Any exception, including one from building the IdpProfile, aborts the
                        // whole load; only the exception message is logged.
                        Log.Error("An error was encountered when loading IdP's profile:\n\t{rawProfile}", e.Message);
                        return false;
                    }
                }
                IdpProfiles = profiles;
                return true;
            }
        }
        /// <summary>
        /// These defaults are kept when LocalBinding omits the host or the port.
        /// </summary>
        internal IPAddress LocalHost { get; } = IPAddress.Loopback;
        internal int LocalPort { get; } = 5000;

        internal SamlConfig
        (
            SamlConfigFile configFile,
            Action<RawSamlConfig> onRawConfigLoaded
        )
        {
            loaded = RawSamlConfig.LoadFrom(configFile.ConfigPath);

            // Runs before any derived value is computed, so the callback sees only the raw
            // settings.
            onRawConfigLoaded(loaded);

            // This controls ALL debugging information.
            Log.Information("Debug flags: {debugFlags}", loaded.DEBUG_FLAGS);

            // Print all config settings:
            if ((loaded.DEBUG_FLAGS & DebugFlags.LOG_ALL_CONFIGS) == DebugFlags.LOG_ALL_CONFIGS)
            {
                Log.Debug("Configuration at {filePath} contains:\n{Loaded}",
                    configFile.ConfigPath, JsonSerializer.Serialize(loaded, JsonUtils.Indented));
            }

            EntityId = AppUrl.JoinPath(MetadataRoute);
            AcsUrl = AppUrl.JoinPath(AcsRoute);

            // Throws UriFormatException when WaUrl is not an absolute URI; LoadChecked then
            // reports it as an internal error.
            WaUri = new Uri(loaded.WaUrl);
            // With the default start page, this appends ?LOGON=INDEX to the web interface URL.
            WaLogonUrl = loaded.WaUrl.JoinPath($"?LOGON={loaded.SsoStartPage}");
            SsoStartPageUri = loaded.WaUrl.JoinPath(loaded.SsoStartPage);

            SpUrl = AppUrl.JoinPath(loaded.SpRoute);

            // Enable SSO if and only if ssoUser, ssoPassword can be found
            // Initialize the _ssoUser in this order:
            // 1. saml merge can provide this info
            if (!string.IsNullOrEmpty(loaded.SsoUser) && !string.IsNullOrEmpty(loaded.SsoUserAuth))
            {
                SsoUser = new SsoUser
                {
                    Email = loaded.SsoUser,
                    Password = loaded.SsoUserAuth,
                    IsSaved = false
                };
            }
            // 2. a file storing that info
            else if (File.Exists(SsoUserFile))
            {
                try
                {
                    // A read or decrypt failure is logged and leaves SsoUser null, which turns SSO
                    // off just as a missing file does.
                    SsoUser = SsoUser.FromFile(SsoUserFile);
                }
                catch (Exception e)
                {
                    Log.Error("An error was encountered when loading SSO user info. You may need to re-initialize with saml.merge.json.");
                    Log.Debug("{ex}", e);
                }
            }
            // 3. if neither work, turn LSV SSO off
            else
            {
                SsoUser = null;
            }

            // Parse local binding information
            {
                var spl = loaded.LocalBinding.Split(":");
                if (spl.Length > 0)
                {
                    try
                    {
                        var localHost = spl[0];
                        if (!string.IsNullOrEmpty(localHost))
                        {
                            // Only literal IP addresses parse; a host name such as localhost
                            // throws and is wrapped as an initialization error.
                            LocalHost = IPAddress.Parse(localHost);
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Error("Invalid local binding hostname: {str}", spl[0]);
                        throw new SamlInitializationException(e);
                    }
                }
                if (spl.Length > 1)
                {
                    try
                    {
                        // Non-numeric text throws FormatException and values beyond the int range
                        // throw OverflowException; both are wrapped.
                        LocalPort = Convert.ToInt32(spl[1], CultureInfo.InvariantCulture);
                    }
                    catch (Exception e)
                    {
                        Log.Error("Invalid local binding port number: {num}", spl[1]);
                        throw new SamlInitializationException(e);
                    }

                }
            }

            // Empty until LoadIdpProfile succeeds.
            IdpProfiles = new List<IdpProfile>();
        }
        internal string AppUrl => loaded.ServiceUrl;
        internal Uri WaUri { get; }
        internal string EntityId { get; }
        internal string AcsUrl { get; }
        /// <summary>SP page where user is redirected after successfully logging-in</summary>
        internal string SpUrl { get; }
        internal string WaLogonUrl { get; }
        internal string SsoStartPageUri { get; }
        /// <summary>
        /// The metadata URL doubles as the entity id.
        /// </summary>
        internal string SpMetadataUri => EntityId;
        internal IList<IdpProfile> IdpProfiles { get; private set; }

        internal string SPRoute => loaded.SpRoute;
        internal string MetadataRoute => loaded.MetadataRoute;
        internal string AcsRoute => loaded.AcsRoute;
        internal string BrokerRoute => loaded.BrokerRoute;
        internal string SsoStartPage => loaded.SsoStartPage;
        internal string TcpguiHost => loaded.TcpguiHost;
        internal bool PostmasterNoSSO => loaded.PostmasterNoSSO;
        internal bool NoLsvLogin => loaded.NoLsvLogin;
        internal int TcpguiPort => loaded.TcpguiPort;
        internal int SessionTimeout => loaded.SessionTimeout;
        internal int TcpguiTimeout => loaded.TcpguiTimeout;
        internal bool EnableSetupPage => loaded.EnableSetupPage;
        internal bool EnforceRefererPolicy => loaded.EnforceRefererPolicy;


        internal bool KeepSamlMerge => loaded.KeepSamlMerge;
        internal DebugFlags DEBUG_FLAGS => loaded.DEBUG_FLAGS;

        internal SsoUser? SsoUser { get; set; }


        /// <summary>
        /// Writes, as indented JSON, the values an IdP administrator needs: the ACS and metadata
        /// URLs, each enabled profile with an empty SLO URL shown as disabled, and the SSO user's
        /// email. The password is not included.
        /// </summary>
        internal static async Task OnSetup(HttpContext ctx, SamlConfig conf)
        {

            var resp = new Dictionary<string, object>
                {
                    { "@Comment", "Please use the following information to complete the setup at your IdP." },
                    { "SSO/ACS Url", conf.AcsUrl },
                    { "EntityID/Metadata Url", conf.SpMetadataUri },
                    { "Profiles", conf.IdpProfiles
                                    .Where(profile => profile.Enabled)
                                    .Select(profile =>
                                        new { profile.Id, profile.SpUri, profile.IdpMetadataUrl,
                                            SpSloUrl = string.IsNullOrEmpty(profile.SpSloUrl) ? "disabled" : profile.SpSloUrl })
                    },
                    { "LISTSERV SSO User", conf.SsoUser?.Email ?? "unspecified (Supply an init file to create)" }
                };

            await ctx.Response.WriteAsJsonAsync(resp, JsonUtils.Indented);
        }
    }
}
