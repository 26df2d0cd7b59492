namespace AlriRa.Teacher.Models.RemoteLive
{
    /// <summary>
    /// 提示的级别（Toast.Show 的 level）
    /// </summary>
    public enum ToastType
    {
        Warning,
    }

    /// <summary>
    /// 提示的级别（Toast.Show 的 level）
    /// </summary>
    public enum ToastMessageLevel
    {
        Msg,
    }
}
