namespace Galnelix.Trade.TradeClient.Configure.Chart
{
    /// <summary>
    /// 输入参数
    /// </summary>
    public class InputParameter
    {
        /// <summary>
        /// 参数对应名称
        /// </summary>
        public string Name { get; set; } //参数对应名称
        public decimal Min { get; set; } //参数可选取的最小值
        public decimal Max { get; set; } //参数可选取的最大值
        public decimal Default { get; set; } //参数系统默认值
        /// <summary>
        /// Compute reads this value. Most indicators cast it to int, which drops any fraction.
        /// </summary>
        public decimal Value { get; set; } //参数自定义后的值
    }
}
