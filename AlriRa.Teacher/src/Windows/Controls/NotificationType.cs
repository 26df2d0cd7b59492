namespace AlriRa.Teacher.Windows.Controls
{
    /// <summary>
    /// 提示的级别（Toast.Show 的 level）
    /// </summary>
    public enum NotificationType
    {
        Error,
    }
}
