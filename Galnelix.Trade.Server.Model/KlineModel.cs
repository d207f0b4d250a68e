/*
 * Plain candle record: an unsigned time value with open, close, high and low decimal prices.
 */
namespace Galnelix.Trade.Server.Model
{
    public class KlineModel
    {
        public uint time { get; set; }

        public decimal Open { get; set; }

        public decimal Close { get; set; }

        public decimal High { get; set; }

        public decimal Low { get; set; }
    }
}
