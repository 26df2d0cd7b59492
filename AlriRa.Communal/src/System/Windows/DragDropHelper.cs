using System.Runtime.InteropServices;

namespace System.Windows;

/// <summary>
///     放置提示窗口的图像（Shell 的 DROPIMAGETYPE）。
/// </summary>
public enum DragDropImage
{
    Invalid = -1,
    None = 0,
    Copy = 1,
    Move = 2,
    Link = 4,
    Label = 6,
    Warning = 7,
    NoImage = 8,
}

public static partial class DropTargetHelper
{
    /// <summary>
    ///     Shell 的拖放帮助器组件（CLSID_DragDropHelper），实现 <see cref="IDropTargetHelper" />。
    /// </summary>
    [ComImport, Guid("4657278A-411B-11D2-839A-00C04FD918D0")]
    private class DragDropHelper
    {
    }
}
