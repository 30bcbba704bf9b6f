using System;

namespace Rennetor.Util
{
    [Serializable]
    public class UnexpectedServerException : Exception
    {
        /// <summary>
        /// Server stack trace.
        /// </summary>
        private string serverStackTrace;

        /// <summary>
        /// True if there is a log file.
        /// </summary>
        public bool HasLogFile { get; set; }

        /// <summary>
        /// True if exception is related to insufficient server memory.
        /// </summary>
        public bool OutOfMemory { get; set; }

        public UnexpectedServerException(string message, string serverStackTrace)
            : base(message)
        {
            this.serverStackTrace = serverStackTrace;
        }




        /// <summary>
        /// Returns the server stack trace contained in this exception.
        /// Overrides the Exception.StackTrace property.
        /// </summary>
        public override string StackTrace
        {
            get
            {
                return serverStackTrace;
            }
        }
    }
}
