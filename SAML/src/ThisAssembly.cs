/// <summary>
/// Every member is a const, so its value is copied into any assembly that references it at compile
/// time; callers keep the old values until they are rebuilt. Version parts are strings, not
/// numbers, so they can be joined without formatting. For example, Major, Minor, Patch and
/// DashLabel joined as Major.Minor.Patch plus DashLabel give "0.0.309". DashLabel is either empty
/// or Label with a leading dash, so no stray "-" appears. With Tag and BaseTag empty and Source
/// "Default", SemVer.Patch here matches Commits (309), while BaseVersion stays 0.0.0. IsDirtyString
/// must stay in step with IsDirty by hand.
/// </summary>
class ThisAssembly {
  /// <summary>Git related constants.</summary>
  public static class Git
  {
    /// <summary>The current commit's abbreviated SHA-1.</summary>
    public const string Commit = "20093dc";

    /// <summary>The current commit's SHA-1. If the repo is dirty, it will be suffixed by the date of the last modification, e.g. "1a34e01-dirty-230921-174300".<summary>
    public const string Sha = "20093dc64cac820154067d5c5b7eba1bdf055c57";

    /// <summary>The commit date for the code that is built.</summary>
    public const string CommitDate = "2025-02-21T16:09:29-05:00";

    /// <summary>The commit count for the code that is built. Due to how caching works in the SDK's implementation, this value may be stale by one commit, unless cache is disabled.</summary>
    public const string Commits = "309";

    /// <summary>The branch the code that is built.</summary>
    public const string Branch = "seriously";

    /// <summary>The semantic version of the last applicable tag for the code that is built.</summary>
    public const string Tag = "";

    /// <summary>The base semantic version used to calculate the semantic version for the assembly and the packages, e.g. "2.0.0".</summary>
    public const string BaseTag = "";

    /// <summary>Whether the repo is dirty, i.e. has outstanding changes.</summary>
    public const bool IsDirty = false;

    /// <summary>Exposes <see cref="IsDirty"/> as string, to be used in <see cref="SemVer"/>.</summary>
    public const string IsDirtyString = "false";

    /// <summary>Gets the repository URL from where the code was built.</summary>
    public const string RepositoryUrl = @"\\repo.example\share\saml.git";
    
    /// <summary>Gets the semantic version details for the assembly and components of the package.</summary>
    public static class SemVer
    {
      /// <summary>The major version of the component.</summary>
      public const string Major = "0";

      /// <summary>The minor version of the component.</summary>
      public const string Minor = "0";

      /// <summary>The patch version of the component.</summary>
      public const string Patch = "309";

      /// <summary>The preRelease version of the component (e.g. "beta"), or empty string if the current commit is the tagged one for this version.</summary>
      public const string Label = "";

      /// <summary>The preRelease version of the component (e.g. "-beta"), or empty string if the current commit is the tagged one for this version.</summary>
      public const string DashLabel = "";

      /// <summary>The source of the Major, Minor, Patch and Label values in order of location priority.</summary>
      public const string Source = "Default";
    }
    
    /// <summary>Gets the base semantic version used to calculate the assembly's version.</summary>
    public static class BaseVersion
    {
      /// <summary>The major version used for the assembly's version.</summary>
      public const string Major = "0";

      /// <summary>The minor version used for the assembly's version.</summary>
      public const string Minor = "0";

      /// <summary>The patch version used for the assembly's version.</summary>
      public const string Patch = "0";
    }
  }
}
