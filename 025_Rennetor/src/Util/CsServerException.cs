/*
 * Server-side error that prefixes "#" to each message and parameter key before CsException stores
 * it and looks it up through FlLocale.getString. StackTrace returns the trace text received from
 * the server instead of the local one.
 */
using System;
namespace Rennetor.Util
{
    [Serializable]
    public class CsServerException : CsException
    {
        /// <summary>
        /// Server stack trace.
        /// </summary>
        private string serverStackTrace;

        /// <summary>
        /// Exception class at server.
        /// </summary>
        public String ServerFlExceptionClass { get; private set; }


        public CsServerException(string message, string serverFlExceptionClass, string messageResource, string serverStackTrace)
            : base(message, messageResource)
        {
            this.serverStackTrace = serverStackTrace;
            ServerFlExceptionClass = serverFlExceptionClass;
        }

        public override void AppendMessage(string errorMessage, string[][] parameterPairs)
        {
            if (parameterPairs == null)
            {
                // With no pairs, only the message text gets the "#" prefix.
                base.AppendMessage("#" + errorMessage, null);
                return;
            }

            // Copy parameter pairs and prepend keys with #
            String[][] wrappedPairs = new String[parameterPairs.Length][];

            // Each inner array is copied so the caller's arrays keep their original keys; only the
            // first element, the key, is prefixed, e.g. {"size","3"} is stored as {"#size","3"}.
            for (int i = 0; i < parameterPairs.Length; i++)
            {
                String[] pairs = parameterPairs[i];

                if (pairs != null)
                {
                    wrappedPairs[i] = new String[pairs.Length];
                    Array.Copy(pairs, wrappedPairs[i], pairs.Length);

                    if (pairs != null && pairs[0] != null)
                    {
                        wrappedPairs[i][0] = "#" + pairs[0];
                    }
                }
            }

            base.AppendMessage("#" + errorMessage, wrappedPairs);
        }



        /// <summary>
        /// Returns the server stack trace contained in this exception.
        /// Overrides the Exception.StackTrace property.
        /// </summary>
        public override string StackTrace
        {
            get
            {
                // Returns exactly the string given to the constructor, null included.
                return serverStackTrace;
            }
        }


    }

}
