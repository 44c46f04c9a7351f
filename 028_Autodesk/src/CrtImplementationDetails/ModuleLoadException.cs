/*
 * A serializable exception for failures while a C++ module loads. Nested holds the message for a
 * second exception raised after the first one.
 */
using System;
using System.Runtime.Serialization;

namespace CrtImplementationDetails
{
	[Serializable()]
	class ModuleLoadException : Exception
	{
		public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";


		protected ModuleLoadException(SerializationInfo info, StreamingContext context) : base(info, context) { }

		public ModuleLoadException(System.String message, Exception innerException) : base(message, innerException) { }

		public ModuleLoadException(System.String message) : base(message) { }
	}
}
