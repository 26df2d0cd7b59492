namespace AlriRa.Teacher.Models
{
    /// <summary>
    /// 客户端推送给 Web 页面的命令号（cefcalljs），与学生端的相同。
    /// </summary>
    public enum Bs
    {
        /// <summary>
        /// 页面转到某个模块
        /// </summary>
        GoTo = 1,
    }
}
