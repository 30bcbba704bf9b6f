/*
 * Exception for graphics failures: it passes messages and their parameter pairs to CsException and
 * keeps the details, files and lines lists exactly as given.
 */
using System.Collections.Generic;
using System;

namespace Rennetor.Util
{
    public class GraphicsException : CsException
    {
        public List<string> Details { get; private set; }
        public List<string> Files { get; private set; }
        public List<string> Lines { get; private set; }

        public GraphicsException(List<string> messages, List<List<Tuple<string, string>>> parameterPairs,
            List<string> details, List<string> files, List<string> lines) : base(messages, parameterPairs)
        {
            Details = details;
            Files = files;
            Lines = lines;
        }
    }
}
