namespace AlriRa.Teacher.Models.LoginRegister
{
    /// <summary>
    /// Members have implicit values from zero; if sent by name or number, reordering or inserting
    /// changes what is sent.
    /// </summary>
    public enum CaptchaType
    {
        /// <summary>
        /// 登录/注册类型验证码
        /// </summary>
        LOGIN_REGISTER,
        /// <summary>
        /// 修改密码类型
        /// </summary>
        CHANGE_PASSWORD,
        /// <summary>
        /// 修改手机号类型
        /// </summary>
        CHANGE_CELLPHONE,
        /// <summary>
        /// 绑定手机号类型
        /// </summary>
        BIND_CELLPHONE,
    }
}
