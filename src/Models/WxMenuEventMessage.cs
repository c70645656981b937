/*
 * Menu event that carries the key of the pressed menu item. The factory replaces its VIEW default
 * for Event with the kind named in the XML.
 */
namespace TravelWXLib.Models
{
    /// <summary>
    /// 读响应：用户在点击菜单后，微信会把点击事件推送给开发者，请注意，点击菜单弹出子菜单，不会产生上报。
    /// </summary>
    public class WxMenuEventMessage
        : WxEventMessage
    {
        /// <summary>
        /// 事件KEY值，与创建菜单时的key值对应
        /// </summary>
        public string EventKey { get; set; }

        public WxMenuEventMessage() : this(string.Empty) { }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="eventKey">与自定义菜单接口中KEY值对应</param>
        public WxMenuEventMessage(string eventKey)
        {
            this.Event = WxEventConst.VIEW;
            this.EventKey = eventKey;
        }
    }
}
