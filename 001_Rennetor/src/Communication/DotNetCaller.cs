namespace Rennetor.Communication
{
	/// <summary>
	/// For testing that Java can call .NET.
	/// </summary>
	public class DotNetCaller
	{
		public DotNetCaller()
		{
		}
		
		public static string CallDotNet(string command)
		{
			return command + "#" + command;
		}
	}
}
