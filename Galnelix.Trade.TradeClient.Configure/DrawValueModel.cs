/*
 * Pairs a data value with its vertical pixel position; DrawStrick reads Y, cast to float, as each
 * bar's end.
 */
namespace Galnelix.Trade.TradeClient.Configure
{
    public class DrawValueModel
    {
        private decimal _value;

        public decimal Value
        {
            get { return _value; }
            set { _value = value; }
        }

        private decimal _y;
        public decimal Y
        {
            get { return _y; }
            set { _y = value; }
        }
    }
}
