/*
 * A base for handlers that turn a request dictionary into an input model, or an error output,
 * through DictionaryToModelIn, and then map that model to an output through Process. It holds the
 * client Socket and IP string as settable properties.
 */
using System.Net.Sockets;
using System.Collections.Generic;

namespace Galnelix.Framework.WinFormMVC
{
    public abstract class ServerController
    {
        public abstract ModelOutBase Process(ModelInBase model);
        public abstract ModelInBase DictionaryToModelIn(Dictionary<string, string> dict, out ErrorModel_out validateErrorMsg);

        private Socket clientSocket;
        public Socket ClientSocket
        {
            get { return clientSocket; }
            set { clientSocket = value; }
        }

        private string ip;
        public string IP
        {
            get { return ip; }
            set { ip = value; }
        }
    }

}
