namespace AlriRa.Teacher.Models
{
    /// <summary>
    /// Web 页面与客户端之间的命令号：页面以 webcalljs(命令, 参数) 调用客户端，客户端以
    /// cefcalljs(命令, JSON) 推送给页面。0–2 与 9–11 与学生端及资料窗口所用的相同；其余按调用顺序排列。
    /// </summary>
    public enum Is
    {
        RefreshToken = 0,
        SwitchTo = 1,
        OpenTaskWindow = 2,
        Download = 3,
        Upload = 4,
        GetDownloadCollection = 5,
        GetUploadCollection = 6,
        DownloadControl = 7,
        UploadControl = 8,
        OpenWeb = 9,
        Unauthorized = 10,
        InvalidateToken = 11,
        UpdateAvatar = 12,
        DownloadProgress = 13,
        UploadProgress = 14,
    }
}
