/*
 * Extends the module-load exception with a second, nested exception stored next to the inner one.
 * The nested exception is written into serialization data under the key NestedException and read
 * back by the serialization constructor. ToString prints it in its own section after the primary
 * one.
 */
using System;
using System.Runtime.Serialization;
using System.Security;

namespace CrtImplementationDetails
{
	[Serializable]
	internal class ModuleLoadExceptionHandlerException : ModuleLoadException
	{
		Exception nestedException;

		// This constructor is needed for serialization.
		protected ModuleLoadExceptionHandlerException (SerializationInfo info, StreamingContext context)
																																				: base(info, context)
		{
			// This must use the same key and type that GetObjectData writes, or a deserialized
			// instance loses its nested exception.
			nestedException = (Exception) info.GetValue("NestedException", typeof(Exception));
		}

		public ModuleLoadExceptionHandlerException (string message, Exception innerException,
																																								Exception nestedException)
																																			: base(message, innerException)
		{
			NestedException = nestedException;
		}

		public Exception NestedException {
			get { return nestedException; }
			set { nestedException = value; }
		}

		/// <summary>
		/// A null inner or nested exception becomes an empty section. For example, with no inner
		/// exception the text between the primary markers is just a blank line.
		/// </summary>
		public override string ToString ()
		{
			string pointerToString, nestedExceptionToString;
			if (InnerException != null)
				pointerToString = InnerException.ToString();
			else
				pointerToString = string.Empty;
			if (NestedException != null)
				nestedExceptionToString = NestedException.ToString();
			else
				nestedExceptionToString = string.Empty;
			const string formatString = "\n{0}: {1}\n" +
																	"--- Start of primary exception ---\n" +
																	"{2}\n" +
																	"--- End of primary exception ---\n\n" +
																	"--- Start of nested exception ---\n" +
																	"{3}\n" +
																	"--- End of nested exception ---\n";
			return String.Format(formatString, GetType(), Message != null ? Message : string.Empty,
																													pointerToString != null ? pointerToString : string.Empty,
																													nestedExceptionToString != null ?
																													nestedExceptionToString : string.Empty);
		}

		[SecurityCritical]
		public override void GetObjectData (SerializationInfo info, StreamingContext context)
		{
			// Base data is written first, so Message and InnerException round-trip along with the
			// added nested value.
			base.GetObjectData(info, context);
			info.AddValue("NestedException", NestedException, typeof(Exception));
		}
	}
}
