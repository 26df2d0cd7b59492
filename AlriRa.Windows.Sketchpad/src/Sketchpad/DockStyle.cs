namespace AlriRa.Windows.Sketchpad;

/// <summary>
/// 面板的停靠方式。
/// </summary>
public enum DockStyle
{
    /// <summary>
    /// 不停靠。
    /// </summary>
    None,

    /// <summary>
    /// 停靠在左侧。
    /// </summary>
    Left,

    /// <summary>
    /// 停靠在右侧。
    /// </summary>
    Right,
}
