/*
 * A three-value enum; the page sends these member names for task actions.
 */
namespace AlriRa.Teacher.Models.Material
{
    /// <summary>
    /// 页面对传输任务的操作（按名称传来，不区分大小写）
    /// </summary>
    public enum TaskControlType
    {
        Open,
        OpenFolder,
        Delete,
    }
}
