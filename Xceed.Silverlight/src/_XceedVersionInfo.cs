/*
 * Build constants; Licenser reads BaseVersion for its product version.
 */
using System;

internal static class _XceedVersionInfo
{
  public const string BaseVersion = "1.4";
  public const string Version = "1.4.11525.15520";
  public const string PublicKeyToken = "ba83ff368b7563c6";
  public static System.Version BuildVersion = new System.Version( "1.4.11525.15520" );
}
