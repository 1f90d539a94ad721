[System.CodeDom.Compiler.GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.4.194.9857")]
[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
internal static class ThisAssembly
{
    internal const string AssemblyConfiguration = "Release";
    internal const string AssemblyFileVersion = "0.4.0.2";
    internal const string AssemblyInformationalVersion = "0.4.0+a88c671bde";
    internal const string AssemblyName = "Ben.Demystifier";
    internal const string AssemblyTitle = "Ben.Demystifier";
    internal const string AssemblyVersion = "0.4.0.0";
    internal const string GitCommitId = "a88c671bde0c6395206a80523b495ed3b0a03031";
    internal static readonly System.DateTime GitCommitDate = new System.DateTime(637547362400000000, System.DateTimeKind.Utc);
    internal const bool IsPrerelease = false;
    internal const bool IsPublicRelease = true;
    internal const string PublicKey = "00240000048000009400000006020000002400005253413100040000010001005532489e147c0de0c5872048d20f7acf99d172a599d217950eba8fdbd1f98fa5ac47901b076d2bd7da8d436e6b5d6292694902e9748514bb0c3b17e6a0e0386f22447847c1c5cd9e034f79a8fe1c120a12785f7f79617414e63861cf13d6fd1cbb4211b87202c6a52c1e22962a6bd310413c37ca440fad14ab8422707517fbae";
    internal const string PublicKeyToken = "a6d206e05440431a";
    internal const string RootNamespace = "Ben.Demystifier";
}
