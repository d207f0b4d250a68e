/*
 * Gives one shared hub for application-wide notifications. Senders call a Set or Change method,
 * and it raises the matching event with its argument. When no handler is attached, the call does
 * nothing. Handlers run synchronously in subscription order, and an exception from one stops the
 * rest and reaches the caller. Senders and receivers must use the instance from CreateInstance to
 * reach each other.
 */
namespace Galnelix.Trade.TradeClient.Configure
{
    public class GlobalEventSingleton
    {
        private static GlobalEventSingleton _instance = null;
        private GlobalEventSingleton() { }
        /// <summary>
        /// The first call creates the instance; every later call returns that same object.
        /// </summary>
        public static GlobalEventSingleton CreateInstance()
        {
            if (_instance == null)
            {
                _instance = new GlobalEventSingleton();

            }
            return _instance;
        }

        #region 事件定义
        public event CrossStatusChangeHandler CrossStatusChange;
        public void SetCross(bool isCross)
        {
            if (CrossStatusChange != null)
            {
                CrossStatusChange(isCross);
            }
        }

        public event GridStatusChangeHandler GridStatusChange;
        public void SetGrid(bool isGrid)
        {
            if (GridStatusChange != null)
            {
                GridStatusChange(isGrid);
            }
        }

        public event LineTypeChangeHandler LineTypeChange;
        public void SetLineType(KLineType type)
        {
            if (LineTypeChange != null)
            {
                LineTypeChange(type);
            }
        }

        public event PeriodChangeHandler PeriodChange;
        public void SetPeriod(int periodType)
        {
            // 记录当前所选的周期
            GlobalSingleton.CreateInstance().CurrentPeriodType = periodType;
            // The period is stored before the event fires, so handlers that read CurrentPeriodType
            // during PeriodChange already see the new value.
            if (PeriodChange != null)
            {
                PeriodChange(periodType);
            }
        }

        public event ProductChangeHandler ProductChange;
        /// <summary>
        /// index defaults to 0 and reaches the handlers unchanged, along with productId.
        /// </summary>
        public void ChangeProduct(int productId, int index = 0)
        {
            if (ProductChange != null)
            {
                ProductChange(productId, index);
            }
        }

        public event TradeRecordChangeHandler TradeRecordChange;
        public void SetTradeRecordChange(int type)
        {
            if (TradeRecordChange != null)
            {
                TradeRecordChange(type);
            }
        }
        /// <summary>
        /// 这个方法用于设置切换页签的索引值
        /// </summary>
        public event ChangeTabSelectHandler ChangeTabSelectedIndex;
        public void SetTabSelectedIndex(int index)
        {
            if (this.ChangeTabSelectedIndex != null)
            {
                this.ChangeTabSelectedIndex(index);
            }
        }

        public event InitSectionNumHandler InitSectionNum;
        public void SetSectionNum(int num)
        {
            if (this.InitSectionNum != null)
            {
                this.InitSectionNum(num);
            }

        }

        public event DrawLineRequireHandler DrawLineRequire;
        public void SetDrawLineRequire(string name)
        {
            if (this.DrawLineRequire != null)
            {
                this.DrawLineRequire(name);
            }

        }

        public event AddChartHandler AddChart;
        public void SetAddChart(string name)
        {
            if (this.AddChart != null)
            {
                this.AddChart(name);
            }

        }


        public event TemplateChangeHandler TemplateChange;
        public void SetTemplateChange(string name)
        {
            if (this.TemplateChange != null)
            {
                this.TemplateChange(name);
            }

        }


        public event ReloginSuccHandler ReloginSucc;
        /// <summary>
        /// The only notification here that carries no argument.
        /// </summary>
        public void SetReloginSucc()
        {
            if (this.ReloginSucc != null)
            {
                this.ReloginSucc();
            }

        }

        #endregion
    }
}
