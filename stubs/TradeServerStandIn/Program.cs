// Stand-in for the trade server: answers heartbeats and the client's function messages over
// Communication's TCPServer, with the message types and version of TCPSingleton.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using Galnelix.Framework.Communication;
using Galnelix.Framework.WinFormMVC;
using Galnelix.Trade.Server.Model;
using Galnelix.Trade.TradeClient.Configure;

namespace Galnelix.Trade.TradeServerStandIn
{
    public static class Program
    {
        /// <summary>
        /// TradeServerStandIn.exe [port]; without a port the setting Port is used
        /// </summary>
        public static void Main(string[] args)
        {
            int port = int.Parse(args.Length > 0 ? args[0] : ConfigurationManager.AppSettings["Port"]);
            string dataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
            Dictionary<string, ServerController> controllers = new Dictionary<string, ServerController>
            {
                { "ProductCategoryLoader", new ListFileController<ProductCategoryModel_out>(dataFolder, "categories.json") },
                { "ProductLoader", new ListFileController<ProductModel_out>(dataFolder, "products.json") },
                { "KlineLoader", new KlineLoaderController(dataFolder) },
            };
            TCPServer server = new TCPServer(port, 100, TCPSingleton.Version);
            server.ReceiveData += (skt, data, speed) =>
            {
                if (data.Type == TCPSingleton.HeartBeatType)
                {
                    server.Send(skt, TCPSingleton.HeartBeatType, "");
                }
                else if (data.Type == TCPSingleton.FuncType)
                {
                    server.Send(skt, TCPSingleton.FuncType, Answer(controllers, ParseQuery(data.Data)));
                }
            };
            Console.WriteLine("Trade server stand-in listening on port " + port);
            server.Listen();
        }

        /// <summary>
        /// 按 Sys_Controller 选控制器，绑定请求并处理，应答带上请求的 Sys_Timestamp
        /// </summary>
        private static string Answer(Dictionary<string, ServerController> controllers, Dictionary<string, string> request)
        {
            string name, timestamp;
            request.TryGetValue("Sys_Controller", out name);
            request.TryGetValue("Sys_Timestamp", out timestamp);
            ServerController controller;
            ModelOutBase reply;
            if (name == null || !controllers.TryGetValue(name, out controller))
            {
                reply = new ErrorModel_out { ErrorCode = "404", ErrorMsg = "没有该功能:" + name };
            }
            else
            {
                ErrorModel_out error;
                ModelInBase model = controller.DictionaryToModelIn(request, out error);
                reply = model == null ? error : controller.Process(model);
            }
            reply.Timestamp = timestamp;
            return reply.ToJson();
        }

        private static Dictionary<string, string> ParseQuery(string query)
        {
            Dictionary<string, string> request = new Dictionary<string, string>();
            foreach (string pair in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                request[Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1));
            }
            return request;
        }
    }
}
