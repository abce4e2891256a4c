/// <summary>
/// Holds the library's base and full version strings, public key token and parsed build version.
/// </summary>
static class _XceedVersionInfo {
    public const string BaseVersion = "1.4";
    public const string Version = "1.4.11525.15520";
    public const string PublicKeyToken = "ba83ff368b7563c6";
    public static System.Version BuildVersion = new System.Version("1.4.11525.15520");


}
