/*
 * Exception with a default constructor and the protected constructor that deserialization needs to
 * rebuild it.
 */
using System;
using System.CodeDom.Compiler;
using System.Runtime.Serialization;

namespace CrtImplementationDetails
{
	[Serializable]
	internal class OpenMPWithMultipleAppdomainsException : Exception
	{
		protected OpenMPWithMultipleAppdomainsException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public OpenMPWithMultipleAppdomainsException()
		{
		}
	}
}
