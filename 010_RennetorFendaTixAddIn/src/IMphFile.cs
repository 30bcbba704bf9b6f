/*
 * Reads a file at FilePath that stores other files by name, listing them and extracting one into a
 * directory.
 */
using System.Collections.Generic;

namespace Rennetor.FendaTix.AddIn
{
    public interface IMphFile
    {
        string FilePath { get; }

        void ExtractFile(string fileName, string extractDirectory);

        List<string> GetStoredFileNames();
    }
}
