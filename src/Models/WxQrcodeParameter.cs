namespace TravelWXLib.Models
{
    /// <summary>
    /// 生成二维码字典参数
    /// </summary>
    public class WxQrcodeParameter
    {
        /// <summary>
        /// 有效秒数，最大1800秒
        /// </summary>
        public int expire_seconds { get; set; }
        /// <summary>
        /// 模式QR_SCENE
        /// </summary>
        public string action_name { get; set; }
        /// <summary>
        /// 场景id，最大1000
        /// </summary>
        public WeixinQrcodeActionInfo action_info { get; set; }

        /// <summary>
        /// Defaults: a temporary QR_SCENE code valid for 1800 seconds with scene id 0.
        /// </summary>
        public WxQrcodeParameter()
        {
            this.expire_seconds = 1800;
            this.action_name = "QR_SCENE";
            this.action_info = new WeixinQrcodeActionInfo();
        }
    }
    /// <summary>
    /// 二维码场景
    /// </summary>
    public class WeixinQrcodeActionInfo
    {
        /// <summary>
        /// 扫码场景
        /// </summary>
        public WeixinQrcodeSceneInfo scene { get; set; }

        /// <summary>
        /// Always creates a scene with id 0, so scene is never null after construction.
        /// </summary>
        public WeixinQrcodeActionInfo() { this.scene = new WeixinQrcodeSceneInfo(); this.scene.scene_id = 0; }
    }
    /// <summary>
    /// 场景id
    /// </summary>
    public class WeixinQrcodeSceneInfo
    {
        /// <summary>
        /// 场景id，最大1000
        /// </summary>
        public int scene_id { get; set; }
    }
}
