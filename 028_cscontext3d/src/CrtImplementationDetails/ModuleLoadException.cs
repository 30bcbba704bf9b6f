/*
 * Raised when a native module fails to load. It adds only constructors, so the message and inner
 * exception come from Exception itself.
 */
using System;
using System.Runtime.Serialization;

namespace CrtImplementationDetails
{
	[Serializable]
	internal class ModuleLoadException : Exception
	{
		/// <summary>
		/// Fixed text for a failure that happened while handling the first one.
		/// </summary>
		public const string Nested = "A nested exception occurred after the primary exception that caused " +
																			"the C++ module to fail to load.\n";

		// This constructor is needed for serialization.
		protected ModuleLoadException (SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public ModuleLoadException (string message, Exception innerException) : base(message, innerException)
		{
		}

		public ModuleLoadException (string message) : base(message)
		{
		}
	}
}
