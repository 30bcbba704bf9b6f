/*
 * Carries the client and server paths of a file to save, as an NFileTransfer.
 */
namespace Rennetor.NData
{
	public class NSaveFile : NFileTransfer
	{
		public string ClientPath { get; set; }

        public string ServerPath { get; set; }
	}
}
