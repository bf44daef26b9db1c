using System;

namespace DORVINIX.SAT.CommunicationFramework.Fapi.FapiUtilities.Common
{
    public class CodingException : Exception
    {
        public CodingException(ErrorCode errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public ErrorCode ErrorCode { get; }
    }
}
