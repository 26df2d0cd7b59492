/*
 * The single member WINDOWS_STU has the value 0.
 */
namespace AlriRa.Student.Models.LoginRegister {
    /// <summary>
    /// 登录的客户端类型，按名称发送。
    /// </summary>
    internal enum ClientType {
        WINDOWS_STU,
    }
}
