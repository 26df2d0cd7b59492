/*
 * Names whether identity is confirmed by cellphone or by password.
 */
namespace AlriRa.Teacher.Models.PersonalCenter
{
    /// <summary>
    /// 密码验证类型
    /// </summary>
    public enum ValidationType
    {
        CELLPHONE,
        PASSWORD,
    }
}
