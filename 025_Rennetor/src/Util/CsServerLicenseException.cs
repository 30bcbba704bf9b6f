/*
 * Server exception carrying extra detail lines that are added to the end of GetDetailMessage
 * through the AppendDetailMessage hook.
 */
using System;
using System.IO;

namespace Rennetor.Util
{
    [Serializable]
    public class CsServerLicenseException : CsServerException
    {

        public string[] Details { get; private set; }

        public CsServerLicenseException(string message, string serverFlExceptionClass, string messageResource, string serverStackTrace, string[] details)
            : base(message, serverFlExceptionClass, messageResource, serverStackTrace)
        {
            Details = details;
        }

        protected override void AppendDetailMessage(StringWriter w)
        {
            // With details, writes one blank line and then each non-null line; with none, the
            // detail message is unchanged.
            if (Details != null && Details.Length > 0)
            {
                w.WriteLine();

                foreach (string detailMessage in Details)
                {
                    if (detailMessage != null)
                    {
                        w.WriteLine(detailMessage);
                    }
                }
            }
        }
    }
}
