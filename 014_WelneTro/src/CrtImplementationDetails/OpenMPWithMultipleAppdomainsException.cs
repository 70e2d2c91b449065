/*
 * Exception type with no members of its own; deserialization calls its protected constructor to
 * rebuild it from SerializationInfo.
 */
namespace CrtImplementationDetails
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    internal class OpenMPWithMultipleAppdomainsException : Exception
    {
        public OpenMPWithMultipleAppdomainsException()
        {
        }

        protected OpenMPWithMultipleAppdomainsException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
