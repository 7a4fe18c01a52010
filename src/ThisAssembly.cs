using System;
using System.Diagnostics.CodeAnalysis;

[System.CodeDom.Compiler.GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.6.139.59561")]
[ExcludeFromCodeCoverage]
internal static class ThisAssembly
{
    internal const string AssemblyConfiguration = "Release";

    internal const string AssemblyFileVersion = "2.16.1.1";

    internal const string AssemblyInformationalVersion = "2.16.1.1+53f9e92aa0";

    internal const string AssemblyName = "CMS.DataPersistence.SQL.Sqlkata";

    internal const string AssemblyTitle = "CMS.DataPersistence.SQL.Sqlkata";

    internal const string AssemblyVersion = "2.16.0.0";

    /// <summary>
    /// Gets the commit ID for the source that this build was produced from.
    /// </summary>
    internal const string GitCommitId = "53f9e92aa0d7ef3e0de5c8ef7836f2865cc098e7";

    internal const bool IsPrerelease = false;

    internal const bool IsPublicRelease = true;

    internal const string RootNamespace = "CMS.DataPersistence.SQL.Sqlkata";

    internal static readonly DateTime GitCommitDate = new DateTime(638584512980000000L, DateTimeKind.Utc);
}
