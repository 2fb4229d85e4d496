/*
 * Declares a record holding only the path to a configuration file.
 */
#pragma warning disable CS8625

using System.Text.Json;
using Microsoft.AspNetCore.Http.Extensions;
using Serilog;
using Serilog.Events;
using Seriously.Attributes;

namespace SAML;

internal record SamlConfigFile(
    string ConfigPath
);
