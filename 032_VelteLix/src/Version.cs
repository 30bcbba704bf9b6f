/// <summary>
/// Builds dotted version strings from constant parts, joined at compile time.
/// </summary>
public struct Version {

	private const string name = "5.1";
	private const string major = "0";
	private const string build = "234";

	public const string MajorVersion = name + "." + major;
	public const string FullVersion = MajorVersion + "." + build;
}
