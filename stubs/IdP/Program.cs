// Starts the IdP stand-in on loopback:
//   IdP --url http://127.0.0.1:5100 [--entity-id <id>] [--bindings Redirect,POST] [--want-signed false]
//       [--sign Response|Assertion] [--slo true] [--sp-slo <the SP's single-logout URL>]
using IdP;

var options = new Dictionary<string, string>();
for (var i = 0; i + 1 < args.Length; i += 2) options[args[i].TrimStart('-')] = args[i + 1];
var url = options.GetValueOrDefault("url", "http://127.0.0.1:5100");
await using var idp = await IdpServer.Start(new IdpOptions
{
    Url = url,
    EntityId = options.GetValueOrDefault("entity-id", url + "/metadata"),
    Bindings = options.GetValueOrDefault("bindings", "Redirect,POST").Split(','),
    WantSigned = bool.Parse(options.GetValueOrDefault("want-signed", "false")),
    SignAssertion = options.GetValueOrDefault("sign", "Response") == "Assertion",
    Slo = bool.Parse(options.GetValueOrDefault("slo", "true")),
    SpSloUrl = options.GetValueOrDefault("sp-slo"),
});
Console.WriteLine($"IdP stand-in: metadata at {url}/metadata");
await idp.WaitForShutdown();
