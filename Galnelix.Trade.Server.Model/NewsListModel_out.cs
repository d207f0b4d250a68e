using Galnelix.Framework.WinFormMVC;

namespace Galnelix.Trade.Server.Model
{
    /// <summary>
    /// 新闻列表
    /// </summary>
    public class NewsListModel_out : ModelOutBase
    {
    }

    /// <summary>
    /// 交易通知
    /// </summary>
    public class TradeNoticeModel_out : ModelOutBase
    {
    }
}
