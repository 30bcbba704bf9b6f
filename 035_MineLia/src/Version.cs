/*
 * Holds release version strings as compile-time constants for the program.
 */
using System;

public struct Version {
 private const string name = "5.1";
    public const string MajorVersion = "5.1.0";
 private const string major = "0";
    public const string FullVersion = MajorVersion+".234";
    private const string build = "234";
}
