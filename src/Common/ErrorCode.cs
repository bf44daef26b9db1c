namespace DORVINIX.SAT.CommunicationFramework.Fapi.FapiUtilities.Common
{
    public enum ErrorCode
    {
        FileNotValid,
        ImageIsNotValid,
        ImageIsTooSmall,
        EncodingSchemeIsInvalid
    }
}
