namespace AlriRa.Teacher.Models
{
    /// <summary>
    /// 滑动验证码发送类型： 0-发送短信. 1-登入注册使用 
    /// </summary>
    public enum SlidingSendType
    {
        /// <summary>
        /// 发送短信
        /// </summary>
        SEND_SMS = 0,
        /// <summary>
        /// 登入注册使用
        /// </summary>
        LOGIN_REGISTER = 1
    }
}
