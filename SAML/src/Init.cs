/*
 * Reads a JSON merge file (saml.merge.json in the working directory, or an override path), takes
 * an action, an email address and a password from it, and applies that action to the server
 * through an authenticated TcpguiClient. Depending on the action, it registers an SSO service user
 * and records it through SYSCFG or a local SSO.CFG file, adds SSO content to site web templates,
 * or reverts that content. Template edits keep the existing content after the first DEFAULT or
 * SITE line, drop any earlier region between the BEGIN-SSO and END-SSO markers, and append a fresh
 * region, so repeated runs don't stack regions. Start returns false on any failure and leaves the
 * merge file in place. On success it may request a server restart and deletes the default merge
 * file unless KeepSamlMerge is set.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text;
using System.Runtime.InteropServices;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using System.Net.Mail;

namespace SAML
{
    /// <summary>
    /// The primary constructor arguments are stored in fields. CreateSsoUser replaces
    /// config.SsoUser, so that instance is changed as a side effect of Start.
    /// </summary>
    class Init(SamlConfig conf, InitMerge merge)
    {

        private SamlConfig config = conf;
        private InitMerge initMerge = merge;
        /// <summary>
        /// Path that SsoUser.ToFile writes a newly generated, not yet saved SSO user to.
        /// </summary>
        private static readonly string ssoUserFile = SamlConfig.SsoUserFile;
        private const string configInitFile = "saml.merge.json";
        /// <summary>
        /// CopyCommons matches these two markers as line prefixes. ssoPrelude starts with ssoBegin,
        /// so every region written here is recognized and removed on the next run.
        /// </summary>
        private const string ssoBegin = "+* BEGIN-SSO";
        private const string ssoEnd = "+* END-SSO";
        private const string ssoPrelude = "+* BEGIN-SSO The following region is auto-generated. Changes will be discarded.";
        private const string ssoEpilogue = "+* END-SSO";
        /// <summary>
        /// Login body templates that get an "+IM LOGIN-SSO" region when MergeUpdateBodyLoginCaptcha
        /// is set, and lose it on REFRESH.
        /// </summary>
        private static readonly string[] BodyLoginCaptchaTemplates = [
            "BODY-LOGIN-RECAPTCHA",
            "BODY-LOGIN-HCAPTCHA",
            "BODY-LOGIN-CLOUDFLARE"
        ];

        /// <summary>
        /// Returns true when the file is absent, when the action is IGNORE, or when the action
        /// succeeds. Returns false on a parse error, an invalid email, a connection failure or an
        /// action error.
        /// </summary>
        public bool Start()
        {
            // A non-null MergeOverride path takes precedence over the default file name.
            string initFile = initMerge.MergeOverride ?? configInitFile;
            if (!File.Exists(initFile))
            {
                Serilog.Log.Information("Init file {path} doesn't exist. Skipped.", initFile);
                // A missing merge file is not an error, so startup continues normally.
                return true;
            }

            // The path is read as given, relative to the working directory or absolute, with the
            // same base as the File.Exists check above.
            string text = FileUtils.ReadAllTextChecked(initFile);
            Serilog.Log.Information("Found {initFile}. Start processing...", initFile);

            RawInitMerge rawMerge;
            MailAddress mailAddress;
            try
            {
                // Deserialize returns null for a JSON literal null. That case is turned into a
                // JsonException so it gets the same explanation as malformed JSON.
                rawMerge = JsonSerializer.Deserialize<RawInitMerge>(text, JsonUtils.JsonSerializerOptions)
                    ?? throw new JsonException();

                // IGNORE is checked before the email, so an ignored file needs no valid address.
                if (rawMerge.Action == InitAction.IGNORE)
                {
                    Serilog.Log.Information("Ignoring {initFile}", initFile);
                    return true;
                }

                // Only the parsed Address is passed on, not the raw string from the file.
                if (!MailAddress.TryCreate(rawMerge.Email, out mailAddress))
                {
                    Serilog.Log.Error("Email address is invalid: {addr}", rawMerge.Email);
                    return false;
                }
            }
            catch (JsonException ex)
            {
                // This handler is listed before the general one so JSON errors get the detailed
                // explanation and not just the exception message.
                JsonUtils.Explain(ex, initFile);
                return false;
            }
            catch (Exception e)
            {
                Serilog.Log.Error("Failed to load {initFile}.", initFile);
                Serilog.Log.Error("{msg}", e.Message);
                return false;
            }

            TcpguiClient tcpguiPM = new(config.TcpguiHost, config.TcpguiPort, mailAddress.Address, rawMerge.Password, config);

            try
            {
                // Init reports failure through its return value and an out exception rather than
                // by throwing. The exception may be null, which is why the message is read with ?.
                if (!tcpguiPM.Init(out var tcpguiEx, 3))
                {
                    Serilog.Log.Error(
                        "Initialization has not been performed.\r\n    " +
                        "Cannot establish an authenticated connection with LISTSERV ({host}:{port}).\r\n    " +
                        "{ex}", 
                        config.TcpguiHost, config.TcpguiPort, tcpguiEx?.Message);
                    return false;
                }

                try
                {
                    // Only the actions that register a user set this flag. Template-only actions
                    // never trigger a restart.
                    bool restartRequired = false;

                    // The user is created first. If CreateSsoUser returns false, the templates are
                    // left untouched and the merge file is kept.
                    if (rawMerge.Action is InitAction.INITAUTO or InitAction.INIT)
                    {
                        Serilog.Log.Information("Initializing SAML.");

                        if (!CreateSsoUser(config, tcpguiPM))
                            return false;

                        UpdateSsoTemplates(tcpguiPM);

                        UpdateJsGlobalTemplate(tcpguiPM);

                        restartRequired = true;
                    }
                    else if (rawMerge.Action == InitAction.ADDUSER)
                    {
                        Serilog.Log.Information("Adding SSO user.");

                        // overwrite is true here, so an already saved user is replaced with
                        // freshly generated credentials.
                        if (!CreateSsoUser(config, tcpguiPM, true))
                            return false;

                        restartRequired = true;
                    }
                    else if (rawMerge.Action == InitAction.UPDATE)
                    {
                        // UPDATE rewrites the SSO templates and JS-GLOBAL but does not touch the
                        // user and needs no restart.
                        UpdateSsoTemplates(tcpguiPM);
                        UpdateJsGlobalTemplate(tcpguiPM);
                    }

                    else if (rawMerge.Action == InitAction.UPDATE_SSO)
                    {
                        UpdateSsoTemplates(tcpguiPM);
                    }

                    else if (rawMerge.Action == InitAction.UPDATE_JS)
                    {
                        UpdateJsGlobalTemplate(tcpguiPM);
                    }

                    else if (rawMerge.Action 
                        is InitAction.REFRESHAUTO
                        or InitAction.REFRESH)
                    {
                        // The captcha login bodies are reverted only when the same flag that makes
                        // UpdateSsoTemplates edit them is set.
                        ResetLsvTemplates(tcpguiPM);
                        if (config.Inner.MergeUpdateBodyLoginCaptcha)
                            UpdateBodyLoginCaptchaTemplates(tcpguiPM, revert: true);
                    }

                    if (restartRequired && config.Inner.AutoRestartLsv)
                    {
                        Serilog.Log.Information("Triggering LISTSERV restart.");
                        // The stop command goes through the one-shot send rather than the
                        // authenticated session used for the template calls.
                        tcpguiPM.SendTcpguiWMOneshot(["STOP REBOOT"]);
                    }
                    else if (restartRequired)
                    {
                        Serilog.Log.Information(
                            "LISTSERV restart is suppressed (AutoRestartLsv=false).\r\n" +
                            "Manual restart is required for changes to take effect.");
                    }

                    Serilog.Log.Information("SAML initialization completed.");
                }
                catch (Exception ex)
                {
                    // Any exception from the selected action ends up here. The merge file is kept
                    // so that the same action can be run again.
                    if (ex is XException xex)
                    {
                        xex.LogError();
                        Serilog.Log.Error("Error was encountered during initialization.");
                    }
                    else if (ex is TcpguiTimeoutException)
                    {
                        Serilog.Log.Error("LISTSERV connection timed out during initialization.\n\t{msg}", ex.Message);
                    }
                    else
                    {
                        Serilog.Log.Error("Initilaization failed.\n\t{msg}", ex.Message);
                    }
                    Serilog.Log.Information("{initFile} is not deleted due to the error encountered.", initFile);
                    return false;
                }

                // Deletion is only reached after the action has succeeded.
                if (config.KeepSamlMerge)
                {
                    Serilog.Log.Information("{initFile} not deleted (KeepSamlMerge=true).", initFile);
                }
                else
                {
                    Serilog.Log.Information("Deleting file {initFile}.", initFile);
                    // An override path is always left in place. Only the default saml.merge.json
                    // is deleted.
                    if (initMerge.MergeOverride == null)
                        try
                        {
                            File.Delete(initFile);
                        }
                        catch (Exception e)
                        {
                            // A failed delete is only a warning, and Start still returns true
                            // because the action itself succeeded.
                            Serilog.Log.Warning(
                                "Error encountered when deleting {file}.  " +
                                "The merge file needs to be moved manually." +
                                "\n\t{msg}", initFile, e.Message);
                        }
                }
                return true;
            }
            finally
            {
                // The client is disposed on every path after construction, including early returns
                // and failures.
                tcpguiPM?.Dispose();
            }
        }

        /// <summary>
        /// A new user is generated when none exists, or when one is already saved and overwrite is
        /// requested. An existing unsaved user is only written to the file, and a saved user with
        /// overwrite false is kept as is. Either way, the allowed-user settings are applied
        /// afterwards.
        /// </summary>
        private static bool CreateSsoUser(SamlConfig conf, TcpguiClient tcpguiPM, bool overwrite = false)
        {
            string ssoUserEmail;
            if (conf.SsoUser == null
                || conf.SsoUser.IsSaved && overwrite)
            {
                // Without a configured name, the email is "ssouser-" followed by five random
                // characters uppercased, "@" and the host of WaUri.
                ssoUserEmail = string.IsNullOrEmpty(conf.Inner.SsoUser)
                    ? "ssouser-" + GenAlphaNumString(5).ToUpperInvariant() + "@" + conf.WaUri.Host
                    : conf.Inner.SsoUser;
                // IsSaved is false so that the block below writes the new credentials to
                // ssoUserFile.
                conf.SsoUser = new SsoUser
                {
                    Email = ssoUserEmail,
                    Password = GenAlphaNumString(24),
                    IsSaved = false
                };

                // The response must both start with "***OK*** 0" and contain the success text. If
                // it doesn't, conf.SsoUser has already been replaced but the file is not written,
                // because the exception reaches Start.
                string response = tcpguiPM.SendTcpguiWM(
                    "QUIET PWC REP " + conf.SsoUser.Email + " " + conf.SsoUser.Password);

                if (!response.StartsWith("***OK*** 0", StringComparison.Ordinal)
                    || !response.Contains("Password registered successfully", StringComparison.Ordinal))
                {
                    throw new UnknownLSVResponseException(response);
                }
            }

            try
            {
                // Only a FileException turns into a false result. Any other exception propagates
                // to Start's handler.
                if (conf.SsoUser.IsSaved is false)
                {
                    SsoUser.ToFile(conf.SsoUser, ssoUserFile);
                }
            }
            catch (FileException fex)
            {
                Serilog.Log.Error("An error occurred when encrypting SSO user to file.\n\t{msg}", fex.Message);
                return false;
            }

            // The allowed users are set either directly on the server through SYSCFG or, with
            // NoSyscfgSet, written to a local SSO.CFG file that has to be included by hand.
            if (conf.Inner.NoSyscfgSet is false)
            {
                string response;
                response = tcpguiPM.SendTcpguiWM(
                    "SYSCFG ***GUI*** SET LOGIN_AS_ALLOWED_USERS " +
                    conf.SsoUser.Email);

                if (!response.StartsWith("***OK*** 0", StringComparison.Ordinal))
                {
                    throw new UnknownLSVResponseException(response);
                }

                // Postmaster login through SSO is enabled only when PostmasterNoSSO is false.
                if (conf.PostmasterNoSSO is false)
                {
                    response = tcpguiPM.SendTcpguiWM(
                        "SYSCFG ***GUI*** SET LOGIN_AS_POSTMASTER_ALLOWED 1");

                    if (!response.StartsWith("***OK*** 0", StringComparison.Ordinal))
                    {
                        throw new UnknownLSVResponseException(response);
                    }
                }
            }
            else
            {
                // When PostmasterNoSSO is true, the postmaster line starts with "* ", the same
                // prefix as the header lines written below.
                string pmLine = conf.PostmasterNoSSO ? "* " : "";
                string cfgPath = "SSO.CFG";
                using FileStream fs = new FileStream(cfgPath, File.Exists(cfgPath) ? FileMode.Truncate : FileMode.OpenOrCreate);
                Serilog.Log.Information("You need to include {FILENAME} manually!", cfgPath);
                // Encoding.ASCII writes any non-ASCII character in the email as '?'.
                fs.Write(Encoding.ASCII.GetBytes($"""
* This file is managed by SAML. Do not modify directly.
* SSO service user - {DateTime.Today.ToString("yyyy-MM-dd")} by LSAML
LOGIN_AS_ALLOWED_USERS={conf.SsoUser.Email}
* typically the customer doesn't have PM access
{pmLine}LOGIN_AS_POSTMASTER_ALLOWED=1
"""));
            }

            return true;
        }

        /// <summary>
        /// Sends X-PUTTPL with no body for each of the three SSO templates, and the log line treats
        /// that as a revert. A non-OK response throws and stops the remaining steps. JS-GLOBAL is
        /// rebuilt without the SSO region so that its other content survives.
        /// </summary>
        private static void ResetLsvTemplates(TcpguiClient tcpguiPM)
        {
            void RevertAndVerify(string template)
            {
                Serilog.Log.Information("Reverting web template {template}.", template);
                string response = tcpguiPM.SendTcpguiWM("X-PUTTPL SITE WWW:" + template);
                if (!response.IsSuccessful())
                    throw new UnknownLSVResponseException(response);
            }

            RevertAndVerify("CONFIG-SSO");
            RevertAndVerify("LOGIN-SSO");
            RevertAndVerify("JS-SSO");

            UpdateJsGlobalTemplate(tcpguiPM, revert: true);
            
            Serilog.Log.Information("All web templates reverted.");
        }

        /// <summary>
        /// Fetches CONFIG-SSO and flips SSO_ENABLED_NOPW if it disagrees with NoLsvLogin. It then
        /// rebuilds JS-SSO, optionally the captcha bodies, and LOGIN-SSO, the last only when IdP
        /// profiles exist. This is an instance method because it reads config.
        /// </summary>
        private void UpdateSsoTemplates(TcpguiClient pmClient)
        {
            string response = pmClient.SendTcpguiWM("X-GETTPL SITE WWW:CONFIG-SSO");
            // Both separators are listed so that CRLF and LF responses split into the same lines.
            string[] crlf = ["\r\n", "\n"];

            void SwitchNoLSVLogin(string response)
            {
                // Flips whichever value is present. The caller invokes this only on a mismatch, so
                // the flip always yields the wanted value. Example: NoLsvLogin true and "0" in the
                // template gives "1".
                if (response.Contains("+SE SSO_ENABLED_NOPW 0", StringComparison.Ordinal))
                {
                    response = response.Replace("+SE SSO_ENABLED_NOPW 0",
                        "+SE SSO_ENABLED_NOPW 1", StringComparison.Ordinal);
                }
                else
                {
                    response = response.Replace("+SE SSO_ENABLED_NOPW 1",
                        "+SE SSO_ENABLED_NOPW 0", StringComparison.Ordinal);
                }

                var newString = new StringBuilder();
                foreach (string line in response.Split(crlf, StringSplitOptions.None))
                {
                    // Drops the status line and the bare SITE and DEFAULT lines so that only the
                    // template body is encoded and sent back, joined with "\n".
                    if (!line.Contains("***OK***", StringComparison.Ordinal)
                        && !line.Trim().Equals("SITE", StringComparison.Ordinal)
                        && !line.Trim().Equals("DEFAULT", StringComparison.Ordinal))
                    {
                        newString.Append($"{line}\n");
                    }
                }

                string tomodify = FormatLsvTpl(newString.ToString());

                response = pmClient.SendTcpguiWM("X-PUTTPL SITE WWW:CONFIG-SSO " + tomodify);
                if (!response.IsSuccessful())
                    throw new UnknownLSVResponseException(response);

                Serilog.Log.Information("Updated LISTSERV template {tpl}.", "CONFIG-SSO");
            }

            // Checked before anything else. A non-OK status or a ***NF*** marker throws before any
            // template is changed.
            AssertValidTemplateResponse(response, "CONFIG-SSO");

            // A missing setting is only logged and processing continues, so neither branch of the
            // switch below will match.
            if (!response.Contains("+SE SSO_ENABLED_NOPW", StringComparison.Ordinal))
            {
                Serilog.Log.Error("An error occurred when loading CONFIG-SSO web template");
                Serilog.Log.Error("Recomendations: Make sure that you have LISTSERV 17.5 (or above) and revert the web template CONFIG-SSO to site default.");
            }

            // The wanted value is 1 when NoLsvLogin is true and 0 when it is false. The template
            // is rewritten only if it holds the opposite value.
            if ((config.NoLsvLogin && response.Contains("+SE SSO_ENABLED_NOPW 0", StringComparison.Ordinal))
                || (!config.NoLsvLogin && response.Contains("+SE SSO_ENABLED_NOPW 1", StringComparison.Ordinal)))
            {
                SwitchNoLSVLogin(response);
            }

            UpdateJsSsoTemplate(pmClient);

            if (config.Inner.MergeUpdateBodyLoginCaptcha)
            {
                UpdateBodyLoginCaptchaTemplates(pmClient);
            }

            // Without IdP profiles, LOGIN-SSO is left as it is.
            if (config.IdpProfiles.Count <= 0)
                return;

            response = pmClient.SendTcpguiWM("X-GETTPL SITE WWW:LOGIN-SSO");
            AssertValidTemplateResponse(response, "LOGIN-SSO");

            string newTemplate;
            {
                StringBuilder sb = new();
                string brokerApi = config.AppUrl.JoinPath(config.BrokerRoute + "/api");
                // With the $$ prefix, single braces stay literal JavaScript and only double-brace
                // holes are interpolated. In the logout branch, an SSO session without
                // SAML_REDIRECTED is sent to the broker logout. Otherwise, an SSO session without
                // error elements polls the broker API up to three times, waiting one second after
                // each 503 and following the redirect on a 200, while the login box is hidden
                // behind a spinner.
                sb.AppendLine($$"""
Login Page - SSO
+BB &+IN_LOGOUT;
<script type="text/javascript">
if (document.cookie.includes("SSOLOGIN=1") &&&& !document.cookie.includes("SAML_REDIRECTED=1")) {
window.location.replace("{{config.AppUrl.JoinPath(config.BrokerRoute + "/logout")}}");
}
</script>
+ELSE
<script type="text/javascript">
const brokerApi = "{{brokerApi}}";

async function brokerLogchk() {
  for (let brokerAttempts = 0; brokerAttempts < 3; brokerAttempts++) {
    const r = await fetch(
      `${brokerApi}?ref=${encodeURIComponent(document.URL)}`,
       { credentials: "same-origin" }
    );
    if (r.status == 503) {
      await new Promise(it => setTimeout(it, 1000));
      continue;
    }
    else if (r.status == 200) {
      const { redirect } = await r.json();
      window.location = redirect;
      break;
    }
  }
}

if (document.cookie.includes("SSOLOGIN=1") &&&& $(".error").length == 0) {
  brokerLogchk();
  
  const box = document.getElementById('flexbox');
  const boxWrap = box.parentElement;
  const spinner = document.createElement('div');
  spinner.id = 'spinner';
  const loading = document.createElement('div');
  loading.id = 'loading';
  
  boxWrap.appendChild(spinner);
  boxWrap.appendChild(loading);
  box.style.display = 'none';
  
  showSpinner();
}
</script>
+EB
<p />
<hr style="width: 20%; margin-left: auto; margin-right: auto;">
""");

                sb.AppendLine("<div style=\"display: flex; justify-content: center; align-items: center;\">");
                sb.AppendLine("<table>");

                // Only enabled profiles get a link. If every profile is disabled, the table stays
                // empty.
                foreach (var idpProfile in config.IdpProfiles)
                {
                    if (idpProfile.Enabled)
                    {
                        sb.Append($"""
<tr><td>
<a href="{idpProfile.SpUri}">Single Sign-On ({idpProfile.Name})</a>
</td></tr>
""");
                    }
                }
                sb.Append("</table></div>");
                newTemplate = FormatLsvTpl(sb.ToString());
            }

            pmClient.PutTemplate("SITE", 
                "WWW:LOGIN-SSO", 
                newTemplate, true);

            if (!response.IsSuccessful())
                throw new UnknownLSVResponseException(response);

            Serilog.Log.Information("Updated LISTSERV template {tpl}.", "LOGIN-SSO");
        }

        /// <summary>
        /// If a template can't be fetched, the builder starts empty, so an update writes only the
        /// SSO region and a revert writes an empty template.
        /// </summary>
        private static void UpdateBodyLoginCaptchaTemplates(TcpguiClient pmClient, bool revert = false)
        {
            foreach (string tpl in BodyLoginCaptchaTemplates)
            {
                string whole = "WWW:" + tpl;
                bool valid = pmClient.GetTemplate("SITE", whole, out var lines);
                LengthPrefixedEncoding.Builder builder = new();

                if (valid)
                    CopyCommons(builder, lines);

                if (!revert)
                {
                    // Region written: the prelude marker, an include of LOGIN-SSO, then the end
                    // marker, which CopyCommons strips on the next pass.
                    builder.AppendLine(ssoPrelude.AsSpan())
                        .AppendLine("+IM LOGIN-SSO".AsSpan())
                        .AppendLine(ssoEnd.AsSpan());
                }

                pmClient.PutTemplate("SITE", whole, builder.ToString(), true);

                if (revert) Serilog.Log.Information("Reverted web template {tpl}.", tpl);
                else Serilog.Log.Information("Updated LISTSERV template {tpl}.", tpl);
            }
        }

        private void UpdateJsSsoTemplate(TcpguiClient pmClient)
        {
            // If the template can't be fetched, a new one starts with a single heading line
            // instead of copied content.
            bool valid = pmClient.GetTemplate("SITE", "WWW:JS-SSO", out var lines);
            LengthPrefixedEncoding.Builder newTpl = new();

            if (valid is true)
                CopyCommons(newTpl, lines);
            else
                newTpl.AppendLine("JavaScript for SSO".AsSpan());

            // The STRICT variant is used by the script for the forms listed in requireReload.
            string brokerLogck       = config.AppUrl.JoinPath(config.BrokerRoute + "/logck");
            string brokerLogckStrict = config.AppUrl.JoinPath(config.BrokerRoute + "/logck?STRICT");
            string waLogon           = config.WaLogonUrl;

            newTpl.AppendLine(ssoPrelude.AsSpan());

            // For SSO sessions, the script intercepts the first form submission. It reads SSORENEW
            // as seconds and treats it as expired five seconds early: 1700000000 gives
            // 1700000000000 ms minus 5000. When the cookie is missing, expired or the form is
            // strict, it calls the broker; a non-200 reply goes to the WA logon page, and if the
            // reply body has n set, its x replaces the form field X.
            string js = $$"""
<script>
function saveCustomChanges() {
  showSpinner();
  $.post("&+SCRIPT;", $("#custom").serialize() + "&+OPTXY;", function () { reloadPage(); });
}
var logchked = false;
const debugSso = false;
const requireReload = ["lcmd", "syscfg-restart"];

function overrideSubmit(_node, _submit) {
  return () => {
    if (debugSso)
      console.log("submit function is called.")
    if (logchked) {
      _submit.call(_node);
    } else {
      logchked = true;
      validateX(_node).then((_) => { _submit.call(_node); });
    }
  };
}
async function validateX(form) {
  const xVal = form.X;
  if (xVal) {
    let cookies = document.cookie.split("; ");
    let validUntil;
    cookies.forEach((cookie) => {
      let capture = /SSORENEW=(\d+)/.exec(cookie);
      if (capture) validUntil = capture[1];
    });
    const requireStrict = requireReload.includes(form.id);
    if ((!validUntil || Date.now() >= parseInt(validUntil) * 1000 - 5000) ||
        requireStrict) {
      showSpinner();
      const response = await fetch(
        requireStrict
          ? "{{brokerLogckStrict}}"
          : "{{brokerLogck}}",
        { credentials: "same-origin" }
      );
      if (response.status != 200) {
        window.location.replace(
          "{{waLogon}}"
        );
      }
      const body = await response.json();
      if (body['n']) {
        form.X.value = body['x']
      }
      hideSpinner();
    } else {
      if (debugSso)
        console.log("logck bypassed.")
    }
  }
}

addEventListener("load", () => {
  if (document.cookie.includes("SSOLOGIN=1")) {
    for (const node of document.forms) {
      node.submit = overrideSubmit(node, node.submit);
    }
    addEventListener("submit", async (event) => {
      if (debugSso)
        console.log("submit event has been captured.");
      const submitter = event.submitter;
      const form = submitter.form;
      let doSubmit = false;
      if (!logchked) {
        event.preventDefault();
        doSubmit = true;
        logchked = true;
        await validateX(form);
        if (debugSso)
          console.log("logchk is done");
      }
      if (debugSso)
        console.log(`do submit in the handler? ${doSubmit}`);
      if (doSubmit) {
        if (debugSso)
          console.log(`form has onsubmit? ${form.onsubmit}`);
        if (form.onsubmit) {
          if (debugSso) console.log(`submit`);
          form.onsubmit();
        } else {
          if (debugSso) console.log(`request submit: ${submitter}`);
          form.requestSubmit(submitter);
        }
      }
    }, { once: true });
  }
});
</script>
""";

            // The script is split on CRLF or LF, as LengthPrefixedEncoding.Encode does, so each
            // script line reaches AppendLine on its own.
            foreach (string line in js.Split(StringUtils.crlf, StringSplitOptions.None))
            {
                newTpl.AppendLine(line.AsSpan());
            }

            // The end marker closes the region so that the next CopyCommons run removes the whole
            // block.
            newTpl.AppendLine(ssoEnd.AsSpan());
            pmClient.PutTemplate("SITE", "WWW:JS-SSO", newTpl.ToString(), true);
            Serilog.Log.Information("Updated LISTSERV template {tpl}.", "JS-SSO");
        }

        /// <summary>
        /// The region adds an include of JS-SSO to JS-GLOBAL, and a revert keeps every other line.
        /// If the fetch fails, the template becomes only the region, or empty on a revert.
        /// </summary>
        private static void UpdateJsGlobalTemplate(TcpguiClient pmClient, bool revert = false)
        {
            bool valid = pmClient.GetTemplate("SITE", "WWW:JS-GLOBAL", out var lines);
            LengthPrefixedEncoding.Builder newTpl = new();

            if (valid is true)
            {
                CopyCommons(newTpl, lines);
            }

            if (!revert)
            {
                newTpl.AppendLine(ssoPrelude.AsSpan())
                    .AppendLine("+IM JS-SSO".AsSpan())
                    .AppendLine(ssoEnd.AsSpan());
            }

            pmClient.PutTemplate("SITE", "WWW:JS-GLOBAL", newTpl.ToString(), true);
            if (revert)
                Serilog.Log.Information("Reverted web template {tpl}.", "JS-GLOBAL");
            else
                Serilog.Log.Information("Updated LISTSERV template {tpl}.", "JS-GLOBAL");
        }

        /// <summary>
        /// Phase one discards every line up to and including the first one starting with DEFAULT or
        /// SITE. If there is none, the span is used up and nothing is copied. Phase two copies the
        /// rest but drops marker lines and everything between them, and an unclosed BEGIN drops all
        /// following lines. Example: "SITE", "a", BEGIN, "x", END, "b" copies "a" and "b".
        /// </summary>
        private static void CopyCommons(LengthPrefixedEncoding.Builder builder, ReadOnlySpan<char> span)
        {
            bool ssoSkip = false;

            while (StringUtils.PartitionLine(ref span, out var line))
            {
                if (line.StartsWith("DEFAULT".AsSpan()) || line.StartsWith("SITE".AsSpan()))
                    break;
            }

            while (StringUtils.PartitionLine(ref span, out var line))
            {
                if (line.StartsWith(ssoBegin.AsSpan()))
                    ssoSkip = true;
                else if (line.StartsWith(ssoEnd.AsSpan()))
                    ssoSkip = false;
                else if(!ssoSkip)
                    builder.AppendLine(line);
            }
        }

        /// <summary>
        /// Each character is drawn independently from the 62-character alphabet with
        /// RandomNumberGenerator.GetInt32. A length of 0 gives an empty string.
        /// </summary>
        private static string GenAlphaNumString(int length)
        {
            char[] chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789".ToCharArray();
            StringBuilder stringBuilder = new StringBuilder(length);
            foreach (int _ in Enumerable.Range(0, length))
            {
                stringBuilder.Append(chars[RandomNumberGenerator.GetInt32(chars.Length)]);
            }
            return stringBuilder.ToString();
        }

        private static void AssertValidTemplateResponse(string response, string tplName)
        {
            // The OK prefix is checked first, so a ***NF*** marker inside an OK response raises
            // MissingTemplateException instead.
            if (!response.StartsWith("***OK***", StringComparison.Ordinal))
                throw new UnknownLSVResponseException(response);

            if (response.Contains("***NF***", StringComparison.Ordinal))
                throw new MissingTemplateException(tplName);
        }

        private static string FormatLsvTpl(string content)
        {
            // Content is passed through unchanged to the length-prefixed encoding that template
            // uploads use.
            return LengthPrefixedEncoding.Encode(content);
        }
    }
}
