/*
 * Keeps a control point as price and time rather than pixels; the drawing classes convert it
 * through TimeToX and ValueToY each time, so the point stays on its bar and price.
 */
namespace Galnelix.Trade.TradeClient.Configure.DrawLine
{
    /// <summary>
    /// 定义的线条控制点的信息 ，包括日期，价格等，便于保持线条位置的准确性
    /// </summary>
    public class HandPoint
    {
        private decimal _value;
        /// <summary>
        /// 所处的价格
        /// </summary>
        public decimal Value
        {
            get { return _value; }

            set { _value = value; }
        }

        private uint _time;
        /// <summary>
        /// 时间必须为KLineModel中定义的时间
        /// </summary>
        public uint time
        {
            get { return _time; }

            set { _time = value; }
        }
    }
}
