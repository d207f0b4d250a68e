/*
 * Carries one trading-list record as a plain property bag of nineteen private fields, each exposed
 * through a get/set property with no validation, plus a ToJson override that turns the whole
 * object into JSON text. Nothing in the class computes or checks values, so callers fill the
 * properties and then call ToJson. The file also declares an integer-backed enum of notice kinds
 * numbered 0 to 6.
 */
using Galnelix.Framework.WinFormMVC;
using System;

namespace Galnelix.Trade.Server.Model
{
    public class TradingListModel_out : ModelOutBase
    {
        /// <summary>
        /// Until a setter runs, numbers hold 0, the two strings hold null and the two dates hold
        /// DateTime.MinValue, and ToJson writes those defaults out as they are.
        /// </summary>
        private int _id;
        private int _productId;
        private string _productName;
        private string _productDataCode;
        private decimal _beginPrice;
        private DateTime _beginTime;
        private decimal _clearPrice;
        private DateTime _clearDate;
        /// <summary>
        /// Trade count is a decimal rather than an int, so fractional quantities are kept exactly.
        /// </summary>
        private decimal _tradeCount;
        /// <summary>
        /// Type and status are bare ints with no mapping to named values here, so any integer is
        /// accepted and passed through.
        /// </summary>
        private int _type;
        private int _status;
        private decimal _stopLoss;
        private decimal _earnings;
        private decimal _payedCharge;
        private decimal _allPayedMoney;
        private decimal _buyAddMoney;
        private decimal _dayPayedMoney;
        private decimal _frozeMoney;
        private decimal _moveMoney;

        public int Id
        {
            get
            {
                return _id;
            }

            set
            {
                _id = value;
            }
        }

        public int ProductId
        {
            get
            {
                return _productId;
            }

            set
            {
                _productId = value;
            }
        }

        public string ProductName
        {
            get
            {
                return _productName;
            }

            set
            {
                _productName = value;
            }
        }

        public string ProductDataCode
        {
            get
            {
                return _productDataCode;
            }

            set
            {
                _productDataCode = value;
            }
        }

        /// <summary>
        /// Begin and clear prices are stored independently, and no gain or loss is derived from
        /// them in this class, so Surplus has to be set by the caller.
        /// </summary>
        public decimal BeginPrice
        {
            get
            {
                return _beginPrice;
            }

            set
            {
                _beginPrice = value;
            }
        }

        public DateTime BeginTime
        {
            get
            {
                return _beginTime;
            }

            set
            {
                _beginTime = value;
            }
        }

        public decimal ClearPrice
        {
            get
            {
                return _clearPrice;
            }

            set
            {
                _clearPrice = value;
            }
        }

        public DateTime ClearDate
        {
            get
            {
                return _clearDate;
            }

            set
            {
                _clearDate = value;
            }
        }

        public decimal TradeCount
        {
            get
            {
                return _tradeCount;
            }

            set
            {
                _tradeCount = value;
            }
        }

        public int Type
        {
            get
            {
                return _type;
            }

            set
            {
                _type = value;
            }
        }

        public int Status
        {
            get
            {
                return _status;
            }

            set
            {
                _status = value;
            }
        }

        public decimal StopLoss
        {
            get
            {
                return _stopLoss;
            }

            set
            {
                _stopLoss = value;
            }
        }

        /// <summary>
        /// Surplus reads and writes the _earnings field, and because serialization goes by property
        /// name, the JSON key is Surplus.
        /// </summary>
        public decimal Surplus
        {
            get
            {
                return _earnings;
            }

            set
            {
                _earnings = value;
            }
        }

        public decimal PayedCharge
        {
            get
            {
                return _payedCharge;
            }

            set
            {
                _payedCharge = value;
            }
        }

        public decimal AllPayedMoney
        {
            get
            {
                return _allPayedMoney;
            }

            set
            {
                _allPayedMoney = value;
            }
        }

        public decimal BuyAddMoney
        {
            get
            {
                return _buyAddMoney;
            }

            set
            {
                _buyAddMoney = value;
            }
        }

        public decimal DayPayedMoney
        {
            get
            {
                return _dayPayedMoney;
            }

            set
            {
                _dayPayedMoney = value;
            }
        }

        /// <summary>
        /// The money properties accept any decimal, including negatives, with no range check.
        /// </summary>
        public decimal FrozeMoney
        {
            get
            {
                return _frozeMoney;
            }

            set
            {
                _frozeMoney = value;
            }
        }

        public decimal MoveMoney
        {
            get
            {
                return _moveMoney;
            }

            set
            {
                _moveMoney = value;
            }
        }

        /// <summary>
        /// Json.NET serializes the object's public readable properties, including inherited ones,
        /// and skips the private fields, so keys match property names such as Id, BeginPrice and
        /// ClearDate.
        /// </summary>
        override public string ToJson()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }

    }

    /// <summary>
    /// 交易发送手机端通知枚举
    /// </summary>
    public enum TradeNoticeType
    {
        /// <summary>
        /// 不自动委托
        /// </summary>
        UnAutoDepute = 0,

        /// <summary>
        /// 自动委托
        /// </summary>
        AutoDepute = 1,

        /// <summary>
        /// 自动止赢止损
        /// </summary>
        AutoLossSurplus = 2,

        /// <summary>
        /// 强平
        /// </summary>
        ForceClose = 3,

        /// <summary>
        /// 递延
        /// </summary>
        DayPayed = 4,

        /// <summary>
        /// 平仓委托
        /// </summary>
        ClearDepute = 5,

        /// <summary>
        /// 下单成功
        /// </summary>
        Trade = 6
    }
}
