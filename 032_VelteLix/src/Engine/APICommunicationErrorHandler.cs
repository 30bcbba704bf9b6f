using Rennetor.Communication;
using Rennetor.Logging;
using Rennetor.Util;
using System;

namespace VelteLix.Engine
{
	/// <summary>
	///   A simple implementation of ICommunicationErrorHandler interface.</summary>
	internal class APICommunicationErrorHandler : ICommunicationErrorHandler
	{
		public void HandleLicenseExpired(string url)
		{
			// The license has expired, connection is down and
			// cannot be started
			throw new CsException("The_license_has_expired");
		}

		public void HandleException(Exception ex)
		{
			Logger.Log(ex.Message); // this will show as an API error in the M-code
			throw ex; // this exception will end up as an MATLAB error exception
		}
	}
}
