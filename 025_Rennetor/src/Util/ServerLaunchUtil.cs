/*
 * Checks local TCP listeners through IPGlobalProperties. GetNextAvailablePortNumber picks a port
 * that has no active listener. WaitForPort polls until a given port has a listener or the time
 * runs out.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Linq;

namespace Rennetor.Util
{
    public class ServerLaunchUtil
    {
        public static int GetNextAvailablePortNumber(int start)
        {
            // Candidates are start through start+999; for start 8000 that is 8000 to 8999.
            var range = Enumerable.Range(start, 1000);

            try
            {
                var ipProperties = IPGlobalProperties.GetIPGlobalProperties();

                var listeners = ipProperties.GetActiveTcpListeners();
                var reserved =
                    listeners.Where(ipEndPoint => ipEndPoint.Port >= start && ipEndPoint.Port <= (start + 1000))
                             .Select(ipEndPoint => ipEndPoint.Port);

                // Except gives the lowest candidate without a listener. If all 1000 candidates are
                // taken, First throws, and the catch returns -1.
                start = range.Except(reserved).First();
            }
            catch (Exception)
            {
                return -1;
            }

            return start;
        }

        public static void WaitForPort(int port)
        {
            // Ten polls one second apart, so about ten seconds at most.
            var maxWaitCount = 10;
            try
            {
                var ipProperties = IPGlobalProperties.GetIPGlobalProperties();
                for (var j = 0; j < maxWaitCount; j++)
                {
                    IPEndPoint[] listeners = ipProperties.GetActiveTcpListeners();
                    foreach (var ipEndPoint in listeners)
                        if (ipEndPoint.Port == port)
                            return;
                    // Returning after the last poll looks the same to the caller as a found port.
                    Thread.Sleep(1000);
                }
            }
            catch (Exception)
            {
                //nothing to do
            }
        }
    }
}
