/*
 * Stand-in for Solid Edge's Revision Manager automation (RevisionManager): an application that
 * opens a document by file name and quits.
 */
namespace RevisionManager
{
    public interface Application
    {
        object Open(string FileName);
        void Quit();
    }

    public class ApplicationClass : Application
    {
        public object Open(string FileName) { return new Document(); }
        public void Quit() { }
    }

    public class Document { }
}
