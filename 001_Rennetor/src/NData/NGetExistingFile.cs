/*
 * Carries the client, server, model and search paths and a search flag for an existing file, as an
 * NFileTransfer.
 */
namespace Rennetor.NData
{
	public class NGetExistingFile : NFileTransfer
	{

		public string ClientPath { get; set; }
        public string ServerPath { get; set; }
        public string ModelDir { get; set; }
        public string SearchPath { get; set; }
        public bool Search { get; set; }
	}
}
