// Stand-in for the trade server: its controllers, answering from the files in Data/.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Galnelix.Framework.WinFormMVC;
using Galnelix.Trade.Server.Model;
using Newtonsoft.Json;

namespace Galnelix.Trade.TradeServerStandIn
{
    /// <summary>
    /// 把请求绑定到 IN；绑定失败时给出 ErrorModel_out
    /// </summary>
    public abstract class StandInController<IN> : ServerController where IN : ModelInBase, new()
    {
        protected string dataFolder;

        protected StandInController(string dataFolder)
        {
            this.dataFolder = dataFolder;
        }

        public override ModelInBase DictionaryToModelIn(Dictionary<string, string> dict, out ErrorModel_out validateErrorMsg)
        {
            string errMsg;
            ModelInBase model = new IN().Bind(dict, out errMsg);
            validateErrorMsg = model == null ? new ErrorModel_out { ErrorCode = "1", ErrorMsg = errMsg } : null;
            return model;
        }
    }

    /// <summary>
    /// Data/ 中一个 JSON 文件里的整个列表
    /// </summary>
    public class ListFileController<T> : StandInController<ModelInBase>
    {
        private string fileName;

        public ListFileController(string dataFolder, string fileName) : base(dataFolder)
        {
            this.fileName = fileName;
        }

        public override ModelOutBase Process(ModelInBase model)
        {
            return JsonConvert.DeserializeObject<ListModel_out<T>>(File.ReadAllText(Path.Combine(dataFolder, fileName)));
        }
    }

    /// <summary>
    /// Code 的 Type 周期K线中时间不早于 StartTime 的部分，文件为 Kline/{Code}_{Type}.csv
    /// </summary>
    public class KlineLoaderController : StandInController<KlineRequestModel_in>
    {
        public KlineLoaderController(string dataFolder) : base(dataFolder) { }

        public override ModelOutBase Process(ModelInBase model)
        {
            KlineRequestModel_in request = (KlineRequestModel_in)model;
            string file = Path.Combine(dataFolder, "Kline", request.Code + "_" + request.Type + ".csv");
            if (!File.Exists(file))
            {
                return new ErrorModel_out { ErrorCode = "2", ErrorMsg = "没有" + request.Code + "的该周期K线" };
            }
            ListModel_out<KlineModel> result = new ListModel_out<KlineModel>();
            foreach (string line in File.ReadAllLines(file))
            {
                string[] v = line.Split(',');
                uint time;
                if (uint.TryParse(v[0], out time) && time >= request.StartTime)
                {
                    result.ItemCollection.Add(new KlineModel { time = time, Open = decimal.Parse(v[1], CultureInfo.InvariantCulture), High = decimal.Parse(v[2], CultureInfo.InvariantCulture), Low = decimal.Parse(v[3], CultureInfo.InvariantCulture), Close = decimal.Parse(v[4], CultureInfo.InvariantCulture) });
                }
            }
            return result;
        }
    }
}
