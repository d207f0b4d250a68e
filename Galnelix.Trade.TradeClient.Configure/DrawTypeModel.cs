/*
 * Holds the name, color and list of value keys for one drawn series, the same kind of color and
 * key list that DrawStrick.Draw takes.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Galnelix.Trade.TradeClient.Configure
{
    /// <summary>
    /// 用于定义绘图图示的模型
    /// </summary>
    public class DrawTypeModel
    {
        private string _name;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        private Color _drawColor;
        /// <summary>
        /// 绘图的颜色
        /// </summary>
        public Color DrawColor
        {
            get { return _drawColor; }

            set { _drawColor = value; }
        }

        private List<string> _keyCollection;
        /// <summary>
        /// 绘图中需要的值的键名
        /// </summary>
        public List<string> KeyCollection
        {
            get
            {
                return _keyCollection;
            }

            set
            {
                // The list is stored as given, without a copy or a null check.
                _keyCollection = value;
            }
        }
    }
}
