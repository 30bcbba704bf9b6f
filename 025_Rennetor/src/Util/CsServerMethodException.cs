/*
 * Server exception that collects records, each stored at one index across seven parallel string
 * lists.
 */
using System;
using System.Collections.Generic;
namespace Rennetor.Util
{
    [Serializable]
    public class CsServerMethodException : CsServerException
    {
        public List<string> Titles { get; private set; }
        public List<string> EntityPaths { get; private set; }
        public List<string> Nodes { get; private set; }
        public List<string> Tooltips { get; private set; }
        public List<string> ClassNames { get; private set; }
        public List<string> Methods { get; private set; }
        public List<string> Lines { get; private set; }

        /// <summary>
        /// All seven lists start empty, so a new exception holds zero records.
        /// </summary>
        public CsServerMethodException(string message, string serverFlExceptionClass, string messageResource, string serverStackTrace)
            : base(message, serverFlExceptionClass, messageResource, serverStackTrace)
        {

            Titles = new List<string>();
            EntityPaths = new List<string>();
            Nodes = new List<string>();
            Tooltips = new List<string>();
            ClassNames = new List<string>();
            Methods = new List<string>();
            Lines = new List<string>();
        }

        /// <summary>
        /// Appends one value to every list, so index i in each list describes the same record and
        /// the lists stay equal in length as long as entries are added only here.
        /// </summary>
        public void AddInfo(string title, string entityPath, string node, string tooltip, string className, 
                            string method, string line)
        {
            Titles.Add(title);
            EntityPaths.Add(entityPath);
            Nodes.Add(node);
            Tooltips.Add(tooltip);
            ClassNames.Add(className);
            Methods.Add(method);
            Lines.Add(line);
        }

    }
}
