using System;
using DORVINIX.SAT.CommunicationFramework.Fapi.FapiUtilities.Common;
using DORVINIX.SAT.CommunicationFramework.Fapi.FapiUtilities.Contracts;

namespace DORVINIX.SAT.CommunicationFramework.Fapi.FapiUtilities.Examples
{
    public static class Program
    {
        // Writes the message hidden in the image file args[0] to standard output as it is: UTF-8 text.
        public static int Main(string[] args)
        {
            IFapiAccessoryDecoder decoder = new CommHiAnalyzer();
            try
            {
                var message = decoder.RetrieveMessage(args[0]);
                using (var output = Console.OpenStandardOutput())
                    output.Write(message, 0, message.Length);
                return 0;
            }
            catch (CodingException e)
            {
                Console.Error.WriteLine($"{e.ErrorCode}: {e.Message}");
                return 1;
            }
        }
    }
}
