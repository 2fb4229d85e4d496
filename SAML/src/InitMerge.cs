/*
 * A record that carries one optional merge-override string and gives it an explicit single-value
 * deconstructor.
 */
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Text.Json;
using Kotlin;
using Microsoft.AspNetCore.Http.Features;
using SAML.Protocol.Proxy;
using Seriously.Attributes;

namespace SAML;

record InitMerge(string? MergeOverride)
{
    public void Deconstruct(out string? MergeOverride)
        => MergeOverride = this.MergeOverride;
}
