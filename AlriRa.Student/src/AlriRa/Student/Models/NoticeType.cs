namespace AlriRa.Student.Models {
    /// <summary>
    /// 提示的级别。
    /// </summary>
    public enum NoticeType {
        Warning,
    }
}
