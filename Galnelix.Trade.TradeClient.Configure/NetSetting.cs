using System;
using Galnelix.Framework.Communication;
using Galnelix.Framework.WinFormMVC;
using Galnelix.Trade.Server.Model;

namespace Galnelix.Trade.TradeClient.Configure
{
    /// <summary>
    /// 功能: 周线数据文件操作类
    /// </summary>
    public class WeekPeriodFile : PeriodFile
    {
        /// <summary>
        /// A week is 604800 seconds (7 * 24 * 3600), which is the period length passed to the base
        /// class.
        /// </summary>
        public WeekPeriodFile()
            : base(1, 604800)
        {
            // Weekly data is kept in its own Week folder, apart from the other periods.
            this.filePath = "\\Week\\";
        }

        /// <summary>
        /// Fixed index 6 names the weekly period among the period files; it must stay distinct from
        /// the index every other period file returns.
        /// </summary>
        public override int GetTypeIndex()
        {
            return 6;//硬编码
        }

        /// <summary>
        /// 取得时间戳的标准值
        /// </summary>
        public override UInt32 GetStandTime(UInt32 time)
        {
            var date = Utilitys.UnixToTime(time);
            // Moves back to the Monday of the same week, then .Date drops the time of day.
            // Example: a Wednesday is day 3, so it adds 1 - 3 = -2 days; a Sunday is day 7, so it
            // adds -6 days, keeping Sunday in the week that began the Monday before.
            date = date.AddDays(1 - DayOfWeek(date)).Date;
            return Utilitys.ToUnixTimp(date);
        }

        /// <summary>
        /// Same Monday-first numbering as the DateTime overload, but takes a Unix timestamp and
        /// converts it first.
        /// </summary>
        private int DayOfWeek(uint time)
        {
            var date = Utilitys.UnixToTime(time);
            var result = (int)date.DayOfWeek;
            if (result == 0)
            {
                result = 7;
            }
            return result;
        }

        /// <summary>
        /// Renumbers DayOfWeek so Monday is 1 and Sunday is 7 instead of 0; the Monday snap above
        /// relies on Sunday being last, not first.
        /// </summary>
        private int DayOfWeek(DateTime date)
        {
            var result = (int)date.DayOfWeek;
            if (result == 0)
            {
                result = 7;
            }
            return result;
        }
    }

    /// <summary>
    /// K线和柱形总计图枚举
    /// </summary>
    public enum KLineType
    { 
        KType = 0,//K线
        Bamboo,//柱形总计
        Line//曲线图
    }

    public enum AddChartResult
    { 
        AlreadyExist = 0,//已经存在这个指标
        Enough,//已经达到上限
        Success//添加成功
    }

    /// <summary>
    /// 行情刷新回调
    /// </summary>
    public delegate void PriceReceiveHandler(PriceCache price);

    /// <summary>
    /// 服务器强制停止服务
    /// </summary>
    public delegate void ServiceStopHandler();
    /// <summary>
    /// 心跳停止
    /// </summary>
    public delegate void HeartStopHandler();

    /// <summary>
    /// 发送失败
    /// </summary>
    public delegate void SendFailHandler();

    /// <summary>
    /// 传输速度
    /// </summary>
    public delegate void TransferSpeedHandler(decimal speed);

    /// <summary>
    /// 交易记录变化
    /// </summary>
    public delegate void TradeRecordChangeHandler(int type);

    /// <summary>
    /// 交易员通知
    /// </summary>
    public delegate void NoticeHandler(string msg);

    /// <summary>
    /// 成功连接
    /// </summary>
    public delegate void ConnectSuccHandler();

    /// <summary>
    /// 连接失败
    /// </summary>
    public delegate void ConnectFailHandler();

    /// <summary>
    /// 登录成功
    /// </summary>
    public delegate void ReloginSuccHandler();

    /// <summary>
    /// 别处登录
    /// </summary>
    public delegate void ReLoginOtherPlaceHandler(string IP);

    /// <summary>
    /// 新闻数据加载完成，事件
    /// </summary>
    public delegate void NewsLoadFinishHandler(PageResultModel_out<NewsListModel_out> model);

    /// <summary>
    /// 新闻推送事件
    /// </summary>
    public delegate void NewsPushHandler(int MaxId);

    /// <summary>
    /// Called when the data for a request comes back.
    /// </summary>
    public delegate void DataReceive(ReceiveData data);//请求数据回来后的调用方法

    /// <summary>
    /// 模版改变事件
    /// </summary>
    public delegate void TemplateChangeHandler(string name);

    /// <summary>
    /// 转换走势事件
    /// </summary>
    public delegate void LineTypeChangeHandler(KLineType type);

    /// <summary>
    /// 是否显示网格
    /// </summary>
    public delegate void GridStatusChangeHandler(bool isGrid);

    /// <summary>
    /// 是否显示十字光标
    /// </summary>
    public delegate void CrossStatusChangeHandler(bool isCross);

    /// <summary>
    /// 改变时间周期
    /// </summary>
    public delegate void PeriodChangeHandler(int periodType);

    /// <summary>
    /// 改变产品
    /// </summary>
    public delegate void ProductChangeHandler(int productId,int index);

    /// <summary>
    /// 错误回调
    /// </summary>
    public delegate void FuncErrorHandler(ErrorModel_out error);

    /// <summary>
    /// 成功返回结果回调
    /// </summary>
    public delegate void FuncResultHandler<T>(T result);

    /// <summary>
    /// 头部选择Tab改变
    /// </summary>
    public delegate void ChangeTabSelectHandler(int index);

    /// <summary>
    /// 心跳数据接收
    /// </summary>
    public delegate void HeartBeartRecvHandler();

    /// <summary>
    /// 余额变化
    /// </summary>
    public delegate void MoneyChangedHandler();

    /// <summary>
    /// 初始化增加分割区
    /// </summary>
    public delegate void InitSectionNumHandler(int num);

    /// <summary>
    /// Raised when a trade notice model arrives for the client.
    /// </summary>
    public delegate void TradeClientNoticeHandler(TradeNoticeModel_out model);

    /// <summary>
    /// Receives the name of the indicator being added to the chart.
    /// </summary>
    public delegate void AddChartHandler(string name);

    /// <summary>
    /// Receives the name of the line being asked to be drawn.
    /// </summary>
    public delegate void DrawLineRequireHandler(string name);
    
}
