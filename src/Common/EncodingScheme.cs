namespace DORVINIX.SAT.CommunicationFramework.Fapi.FapiUtilities.Common
{
    public enum EncodingScheme
    {
        TwoBitsPerChannel,
        Custom
    }
}
