/*
 * Pairs a command string with its request string, both set in the constructor and read-only
 * outside it.
 */
namespace Velledex.UIPHosting
{
    public class TransferData
    {
        public string Command { get; private set; }
        public string Request { get; private set; }

        public TransferData(string command, string request)
        {
            Command = command;
            Request = request;
        }
    }
}
