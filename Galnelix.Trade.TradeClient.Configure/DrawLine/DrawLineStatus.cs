/*
 * Holds the state of one drawing-template action: the chosen drawing type, whether a new object
 * should be created, whether drawing is under way, and the Section it is drawn on. Each property
 * is a plain get/set wrapper with no checks, so null and default values pass straight through.
 */
namespace Galnelix.Trade.TradeClient.Configure.DrawLine
{
    /// <summary>
    /// 定义绘图模板的状态
    /// </summary>
    public class DrawLineStatus
    {
        private string _name;
        /// <summary>
        /// 定义的绘图的类型 
        /// </summary>
        public string Name
        {
            get { return _name; }

            set { _name = value; }
        }

        private bool _isNew;
        /// <summary>
        /// 是否产生新的对象
        /// </summary>
        public bool IsNew
        {
            get { return _isNew; }

            set { _isNew = value; }
        }

        private bool _isDrawing;

        /// <summary>
        /// 是否正在绘图
        /// </summary>
        public bool IsDrawing
        {
            get { return _isDrawing; }

            set { _isDrawing = value; }
        }

        private Section _parentSection;
        /// <summary>
        /// 绘图画板指针
        /// </summary>
        public Section ParentSection
        {
            get { return _parentSection; }

            set { _parentSection = value; }
        }
    }
}
