/*
 * Holds a name, a color and one decimal value as plain get/set properties. Nothing checks the
 * values, so a null name or default color passes through unchanged.
 */
namespace Galnelix.Trade.TradeClient.Configure
{
    public class DrawWordModel
    {
        private string _name;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        private System.Drawing.Color _drawColor;
        /// <summary>
        /// 绘图的颜色
        /// </summary>
        public System.Drawing.Color DrawColor
        {
            get { return _drawColor; }

            set { _drawColor = value; }
        }

        private decimal _value;
        /// <summary>
        /// 绘图中需要的值
        /// </summary>
        public decimal Value
        {
            get
            {
                return _value;
            }

            set
            {
                _value = value;
            }
        }
    }
}
