namespace DORVINIX.SAT.CommunicationFramework.Fapi.FapiUtilities.Contracts
{
    public interface IFapiAccessoryDecoder
    {
        byte[] RetrieveMessage(string inputFile);
    }
}
