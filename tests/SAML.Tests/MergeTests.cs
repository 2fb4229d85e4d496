/*
 * Tests the merge file that the service reads at start. Each test points the settings at its own
 * TcpguiServer and writes saml.merge.json with the postmaster's credentials and an action. After
 * Start, the tests inspect what the server recorded: site templates, system config keys,
 * passwords, login tokens and restarts. They also check whether the merge file was deleted. The
 * service and the server are created per test instance and disposed together. FullMode, meaning
 * the broker's logck route exists, is the sign that a usable SSO user was loaded.
 */
using System.Net;
using Tcpgui;

namespace SAML.Tests;

/// <summary>Setup through the merge file at start, against the TCPGUI stand-in.</summary>
public class MergeTests : IDisposable
{
    const string Postmaster = "postmaster@lists.example";
    readonly TcpguiServer lsv = new(0, Postmaster, "secret", TimeSpan.FromMinutes(14));
    readonly Service service = new();

    /// <summary>
    /// Stops the service process and deletes its folder before the server it talks to shuts down.
    /// </summary>
    public void Dispose()
    {
        service.Dispose();
        lsv.Dispose();
    }

    string MergePath => Path.Combine(service.Dir, "saml.merge.json");

    /// <summary>
    /// WriteSettings splices extra in front of IdpProfiles, so a non-empty extra must end with a
    /// comma, just as the TcpguiPort member does.
    /// </summary>
    void Settings(string extra = "") => service.WriteSettings($"\"TcpguiPort\": {lsv.Port}, {extra}");

    /// <summary>
    /// Each call overwrites the file, so a second Merge replaces the first action.
    /// </summary>
    void Merge(string action, string email = Postmaster)
        => File.WriteAllText(MergePath, $$"""{ "Email": "{{email}}", "Password": "secret", "Action": "{{action}}" }""");

    List<string> Site(string name) => lsv.SiteTemplates[$"WWW:{name}"];

    string SsoUser() => lsv.Syscfg["LOGIN_AS_ALLOWED_USERS"];

    /// <summary>
    /// Uses the given service's client and URL when one is passed; logck answers something other
    /// than 404 only outside safe mode.
    /// </summary>
    bool FullMode(Service? on = null) => (on ?? service).Http.GetAsync((on ?? service).Url + "/saml/broker/logck").Result.StatusCode != HttpStatusCode.NotFound;

    [Fact]
    public void InitRegistersTheSsoUserWritesTheTemplatesAndRestarts()
    {
        // With captcha merging on, INIT must also insert LOGIN-SSO into the captcha login bodies.
        Settings("\"MergeUpdateBodyLoginCaptcha\": true, \"NoLsvLogin\": true,");
        Merge("INIT");
        Assert.True(service.Start(), service.Output.ToString());

        // INIT creates a user whose name starts with ssouser-, sets its password on the server and
        // allows it as the login-as user.
        var user = SsoUser();
        Assert.StartsWith("ssouser-", user);
        Assert.True(lsv.Passwords.ContainsKey(user));
        Assert.Equal("1", lsv.Syscfg["LOGIN_AS_POSTMASTER_ALLOWED"]);
        Assert.Contains("+SE SSO_ENABLED_NOPW 1", Site("CONFIG-SSO"));
        Assert.Contains("function saveCustomChanges() {", Site("JS-SSO"));
        // JS-SSO points the browser at this service's logck with STRICT.
        Assert.Contains(Site("JS-SSO"), line => line.Trim() == $"? \"{service.Url}/saml/broker/logck?STRICT\"");
        // JS-GLOBAL did not exist before, so it holds exactly the marked region that includes
        // JS-SSO.
        Assert.Equal(["+* BEGIN-SSO The following region is auto-generated. Changes will be discarded.", "+IM JS-SSO", "+* END-SSO"], Site("JS-GLOBAL"));
        Assert.Contains("+IM LOGIN-SSO", Site("BODY-LOGIN-RECAPTCHA"));
        Assert.Contains("+IM LOGIN-SSO", Site("BODY-LOGIN-CLOUDFLARE"));
        // INIT triggers exactly one restart; afterwards the merge file is gone and the SSO user is
        // saved under data.
        Assert.Equal(1, lsv.Restarts);
        Assert.False(File.Exists(MergePath));
        Assert.True(File.Exists(Path.Combine(service.Dir, "data", "SsoUser.file")));
        // Full mode: the SSO client logged in as the new user after the restart.
        Assert.True(FullMode());
        Assert.Contains(lsv.Tokens.Values, login => login.User == user);

        // The next start reads the user back from data/SsoUser.file.
        lsv.Tokens.Clear();
        Assert.True(service.Start(), service.Output.ToString());
        Assert.True(FullMode());
        Assert.Contains(lsv.Tokens.Values, login => login.User == user);
        Assert.Equal(1, lsv.Restarts);

        // The file is sealed with this folder's own key: copied alone, it starts no other service.
        using var other = new Service();
        other.WriteSettings($"\"TcpguiPort\": {lsv.Port},");
        Directory.CreateDirectory(Path.Combine(other.Dir, "data"));
        File.Copy(Path.Combine(service.Dir, "data", "SsoUser.file"), Path.Combine(other.Dir, "data", "SsoUser.file"));
        Assert.True(other.Start(), other.Output.ToString());
        // The copy starts, but the service stays in safe mode because it cannot use the file.
        Assert.False(FullMode(other));
    }

    [Fact]
    public void AddUserReplacesTheSavedSsoUser()
    {
        // With AutoRestartLsv off, neither INIT nor ADDUSER restarts the list server.
        Settings("\"AutoRestartLsv\": false,");
        Merge("INIT");
        Assert.True(service.Start(), service.Output.ToString());
        var first = SsoUser();
        // The saved bytes are kept to show that ADDUSER rewrites the file as well as creating a
        // new user.
        var saved = File.ReadAllBytes(Path.Combine(service.Dir, "data", "SsoUser.file"));

        Merge("ADDUSER");
        Assert.True(service.Start(), service.Output.ToString());
        Assert.NotEqual(first, SsoUser());
        Assert.NotEqual(saved, File.ReadAllBytes(Path.Combine(service.Dir, "data", "SsoUser.file")));
        Assert.Contains(lsv.Tokens.Values, login => login.User == SsoUser());
        Assert.Equal(0, lsv.Restarts);
    }

    /// <summary>
    /// An old marked region, which UPDATE and REFRESH must replace or remove while keeping the
    /// lines outside it.
    /// </summary>
    const string Region = "+* BEGIN-SSO old";

    [Fact]
    public void UpdateFromACommandLinePathKeepsSiteLinesAndTheFile()
    {
        Settings();
        // A line longer than one 4096-byte read, its two-byte characters split between reads.
        var wide = new string('é', 3000);
        lsv.SiteTemplates["WWW:JS-GLOBAL"] = ["site line", wide, Region, "+IM OLD", "+* END-SSO"];
        var merge = Path.Combine(service.Dir, "elsewhere.json");
        Merge("UPDATE");
        // The file is moved away from the default name, so only the command-line path can find it.
        File.Move(MergePath, merge);

        // The settings file and the merge path are passed as arguments; UPDATE leaves the file
        // passed this way in place.
        Assert.True(service.Start("samlsettings.json", merge), service.Output.ToString());
        Assert.Equal(["site line", wide], Site("JS-GLOBAL")[..2]);
        // The old region's +IM OLD is gone, and only the new JS-SSO include remains.
        Assert.Equal(["+IM JS-SSO"], Site("JS-GLOBAL").Where(line => line.StartsWith("+IM")));
        Assert.True(lsv.SiteTemplates.ContainsKey("WWW:JS-SSO"));
        Assert.True(File.Exists(merge));
        // UPDATE rewrites templates only and registers no SSO user.
        Assert.False(lsv.Syscfg.ContainsKey("LOGIN_AS_ALLOWED_USERS"));
    }

    [Fact]
    public void RefreshRevertsTheSsoTemplatesAndTheCaptchaPages()
    {
        Settings("\"MergeUpdateBodyLoginCaptcha\": true,");
        // Sets up edited SSO templates, plus pages holding an old region, for REFRESH to revert.
        foreach (var name in new[] { "CONFIG-SSO", "LOGIN-SSO", "JS-SSO" })
            lsv.SiteTemplates["WWW:" + name] = ["changed"];
        foreach (var name in new[] { "JS-GLOBAL", "BODY-LOGIN-RECAPTCHA", "BODY-LOGIN-HCAPTCHA" })
            lsv.SiteTemplates["WWW:" + name] = ["site line", Region, "+IM LOGIN-SSO", "+* END-SSO", "last line"];
        Merge("REFRESH");

        Assert.True(service.Start(), service.Output.ToString());
        // REFRESH deletes the SSO templates outright and strips the region from each page, keeping
        // the lines before and after it.
        Assert.False(lsv.SiteTemplates.ContainsKey("WWW:CONFIG-SSO"));
        Assert.False(lsv.SiteTemplates.ContainsKey("WWW:LOGIN-SSO"));
        Assert.False(lsv.SiteTemplates.ContainsKey("WWW:JS-SSO"));
        Assert.Equal(["site line", "last line"], Site("JS-GLOBAL"));
        Assert.Equal(["site line", "last line"], Site("BODY-LOGIN-RECAPTCHA"));
        Assert.Equal(["site line", "last line"], Site("BODY-LOGIN-HCAPTCHA"));
        Assert.False(File.Exists(MergePath));
    }

    [Fact]
    public void IgnoreChangesNothing()
    {
        Settings();
        Merge("IGNORE");
        Assert.True(service.Start(), service.Output.ToString());
        // IGNORE leaves the server untouched and the merge file in place; with no SSO user the
        // service stays in safe mode.
        Assert.Empty(lsv.SiteTemplates);
        Assert.Empty(lsv.Tokens);
        Assert.True(File.Exists(MergePath));
        Assert.False(FullMode());
    }

    [Fact]
    public void NoSyscfgSetWritesSsoCfgInstead()
    {
        // With NoSyscfgSet the keys go to SSO.CFG in the service folder instead of the server;
        // with PostmasterNoSSO the postmaster key is written with a leading '* '.
        Settings("\"NoSyscfgSet\": true, \"PostmasterNoSSO\": true,");
        Merge("INIT");
        service.Start();
        Assert.Empty(lsv.Syscfg);
        var cfg = File.ReadAllLines(Path.Combine(service.Dir, "SSO.CFG"));
        // Assert.Single both finds the generated user and checks that only one was created.
        var user = Assert.Single(lsv.Passwords.Keys, key => key.StartsWith("ssouser-"));
        Assert.Contains($"LOGIN_AS_ALLOWED_USERS={user}", cfg);
        Assert.Contains("* LOGIN_AS_POSTMASTER_ALLOWED=1", cfg);
    }

    [Fact]
    public void AnInvalidEmailStopsTheStartAndKeepsTheFile()
    {
        Settings();
        // An email that is not an address makes the process exit with a non-zero code before any
        // login, and the merge file stays.
        Merge("INIT", "not an address");
        Assert.False(service.Start());
        Assert.NotEqual(0, service.Process!.ExitCode);
        Assert.True(File.Exists(MergePath));
        Assert.Empty(lsv.Tokens);
    }
}
