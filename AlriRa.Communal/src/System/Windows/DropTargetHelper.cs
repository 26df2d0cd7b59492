using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Interop;

using IComDataObject = System.Runtime.InteropServices.ComTypes.IDataObject;

namespace System.Windows;

/// <summary>
///     提供供注册 <see cref="DragEventArgs" /> 的实用方法。
/// </summary>
public static partial class DropTargetHelper
{
    #region 私有只读字段

    /// <summary>
    ///     获取 <see cref="DragEventArgs" /> 中放置点私有字段的委托。
    /// </summary>
    private static readonly Func<DragEventArgs, Point> dropPointGetter = typeof(DragEventArgs).GetField("_dropPoint", BindingFlags.NonPublic | BindingFlags.Instance)!
                                                                                              .CompileGetter<DragEventArgs, Point>();

    /// <summary>
    ///     获取 <see cref="IDropTargetHelper" /> 的实例。
    /// </summary>
    private static readonly IDropTargetHelper dropTargetHelper = (IDropTargetHelper) new DragDropHelper();

    #endregion

    #region Nested type: DropDescription

    /// <summary>
    ///     描述放置格式结构体。
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct DropDescription
    {
        /// <summary>
        ///     包含放置提示窗口的图像 <see cref="DragDropImage" />。
        /// </summary>
        public DragDropImage type;

        /// <summary>
        ///     格式字符串。
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string? szMessage;

        /// <summary>
        ///     放置提示窗口的格式字符串中 <c>%1</c> 的替换文本。
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string? szInsert;

        /// <summary>
        ///     初始化 <see cref="DropDescription" /> 的新实例。
        /// </summary>
        /// <param name="type">
        ///     包含放置提示窗口的图像 <see cref="DragDropImage" />。
        /// </param>
        /// <param name="szMessage">
        ///     格式字符串。
        /// </param>
        /// <param name="szInsert">
        ///     放置提示窗口的格式字符串中 <c>%1</c> 的替换文本。
        /// </param>
        public DropDescription(DragDropImage type, string? szMessage, string? szInsert)
        {
            // ByValTStr truncates strings to 259 characters plus the terminator;
            // SetDropDescription checks lengths for this reason.
            this.type     = type;
            this.szMessage = szMessage;
            this.szInsert  = szInsert;
        }
    }

    #endregion

    #region Nested type: Win32Point

    /// <summary>
    ///     以整数坐标表示的点结构体，与本机 <c>POINT</c> 布局一致。
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct Win32Point
    {
        public int x;
        public int y;
    }

    /// <summary>
    ///     将 <see cref="Point" /> 转换为 <see cref="Win32Point" />。
    /// </summary>
    private static Win32Point ToWin32Point(Point point)
    {
        return new Win32Point { x = (int) point.X, y = (int) point.Y };
    }

    #endregion

    #region Nested type: NativeMethods

    /// <summary>
    /// RegisterClipboardFormat returns the same id for the same name, so registering on every call
    /// is harmless.
    /// </summary>
    private static class NativeMethods
    {
        #region 共享方法

        /// <summary>
        ///     注册一个新的剪贴板格式。此格式随后可用作有效的剪贴板格式。
        /// </summary>
        /// <param name="lpszFormatName">
        ///     指向要注册的新格式名称的指针。
        /// </param>
        /// <returns>
        ///     如果成功，则返回该格式的标识符；如果操作失败，则为零。若要获取更多错误信息，请调用
        ///     <see cref="Marshal.GetLastWin32Error()" />。
        /// </returns>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        internal static extern short RegisterClipboardFormat(string lpszFormatName);

        #endregion
    }

    #endregion

    #region Nested type: IDropTargetHelper

    /// <summary>
    ///     为具有放置帮助器功能的对象定义接口。定义和使用放置帮助其的应用程序通过使用
    ///     <c>IDropTargetHelper</c> 方法来管理拖放图像。
    /// </summary>
    [ComImport, Guid("4657278B-411B-11D2-839A-00C04FD918D0"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    private interface IDropTargetHelper
    {
        /// <summary>
        ///     使用拖拽图像的帮助在拖拽操作中扮演着拖拽线索的角色，当光标拖拽到应用程序的某个允许拖拽的范围内。
        /// </summary>
        /// <param name="hWndTarget">
        ///     拖拽操作中包含拖拽光标的窗口句柄。但当目前光标不包含任何窗口，此处不得为
        ///     <see cref="IntPtr.Zero" />。
        /// </param>
        /// <param name="dataObject">
        ///     拖拽的数据对象。
        /// </param>
        /// <param name="point">
        ///     光标包含的 <see cref="Point" />（相对于 <see cref="Screen" /> 屏幕坐标）。
        /// </param>
        /// <param name="effects">
        ///     拖拽数据对象的数据操作 <see cref="DragDropEffects" />。
        /// </param>
        void DragEnter([In] nint hWndTarget, [In, MarshalAs(UnmanagedType.Interface)] IComDataObject dataObject, [In] ref Win32Point point,
                       [In] DragDropEffects effects);

        /// <summary>
        ///     拖拽图像的帮助在拖拽操作中扮演着拖拽线索的角色，当光标离开应用程序的某个允许拖拽的范围内后。
        /// </summary>
        void DragLeave();

        /// <summary>
        ///     使用拖拽图像的帮助在拖拽操作中扮演着拖拽线索的角色，当光标拖拽到应用程序的某个允许拖拽的范围内。
        /// </summary>
        /// <param name="point">
        ///     光标包含的 <see cref="Point" />（相对于 <see cref="Screen" /> 屏幕坐标）。
        /// </param>
        /// <param name="effects">
        ///     拖拽图像包含的要显示的数据操作 <see cref="DragDropEffects" />，此类型与
        ///     <see cref="DragEnter(nint, IComDataObject, ref Win32Point, DragDropEffects)" /> 设置的类型一致。
        /// </param>
        void DragOver([In] ref Win32Point point, [In] DragDropEffects effects);

        /// <summary>
        ///     使用拖拽图像的帮助在拖拽操作中扮演着拖拽线索的角色，当光标完成了有效的释放操作。
        /// </summary>
        /// <param name="dataObject">
        ///     拖拽的数据对象。
        /// </param>
        /// <param name="point">
        ///     光标包含的 <see cref="Point" />（相对于 <see cref="Screen" /> 屏幕坐标）。
        /// </param>
        /// <param name="effects">
        ///     拖拽数据对象的数据操作 <see cref="DragDropEffects" />。
        /// </param>
        void Drop([In, MarshalAs(UnmanagedType.Interface)] IComDataObject dataObject, [In] ref Win32Point point, [In] DragDropEffects effects);

        /// <summary>
        ///     修改在拖拽图像切换到帮手控制的拖拽数据剪切后。
        /// </summary>
        /// <param name="show">
        ///     有效为 <c>true</c> 时，表示有拖拽图像存在且已准备好放置；否则为 <c>false</c>。
        /// </param>
        void Show([In] bool show);
    }

    #endregion

    #region 共享方法

    /// <summary>
    ///     显示拖拽光标以指定的拖拽数据放到目标控件中。
    /// </summary>
    /// <param name="e">
    ///     一个 <see cref="DragEventArgs" />，该对象提供有关该事件的数据。
    /// </param>
    /// <param name="effects">
    ///     该目标控件的拖放操作作。
    /// </param>
    /// <returns>
    ///     一个 <see cref="DragEventArgs" />，该对象提供有关该事件的数据。
    /// </returns>
    public static DragEventArgs DragEnter(this DragEventArgs e, DragDropEffects effects)
    {
        // Handled stops the event routing further, so outer handlers do not override the effects.
        e.Handled = true;

        // Effects is limited to what the source allows; effects outside AllowedEffects are
        // dropped.
        e.Effects = e.AllowedEffects & effects;
        // The point comes from a private field of the event arguments and is passed to the shell
        // helper as the cursor position.
        var point = ToWin32Point(e.GetDropPoint());
        // The data is cast to the COM interface with as, so null is passed if the data is not a
        // COM data object.
        dropTargetHelper.DragEnter(e.EnsureTargetHandle(), e.Data as IComDataObject, ref point, e.Effects);

        return e;
    }

    /// <summary>
    ///     隐藏拖拽光标，当移出目标控件。
    /// </summary>
    /// <param name="e">
    ///     一个 <see cref="DragEventArgs" />，该对象提供有关该事件的数据。
    /// </param>
    /// <returns>
    ///     一个 <see cref="DragEventArgs" />，该对象提供有关该事件的数据。
    /// </returns>
    public static DragEventArgs DragLeave(this DragEventArgs e)
    {
        // Must pair with DragEnter, or the helper keeps drawing the drag image.
        e.Handled = true;

        dropTargetHelper.DragLeave();

        return e;
    }

    /// <summary>
    ///     更新目标控件中的拖拽图像。
    /// </summary>
    /// <param name="e">
    ///     一个 <see cref="DragEventArgs" />，该对象提供有关该事件的数据。
    /// </param>
    /// <param name="effects">
    ///     该目标控件的拖放操作作。
    /// </param>
    /// <returns>
    ///     一个 <see cref="DragEventArgs" />，该对象提供有关该事件的数据。
    /// </returns>
    public static DragEventArgs DragOver(this DragEventArgs e, DragDropEffects effects)
    {
        e.Handled = true;

        // Effects is restricted to AllowedEffects, but the native call below receives the unmasked
        // effects argument.
        e.Effects = e.AllowedEffects & effects;
        var point = ToWin32Point(e.GetDropPoint());
        dropTargetHelper.DragOver(ref point, effects);

        return e;
    }

    /// <summary>
    ///     执行拖拽放置，将指定的拖动数据放到目标控件中。
    /// </summary>
    /// <param name="e">
    ///     一个 <see cref="DragEventArgs" />，该对象提供有关该事件的数据。
    /// </param>
    /// <param name="effects">
    ///     该目标控件的拖放操作作。
    /// </param>
    /// <returns>
    ///     一个 <see cref="DragEventArgs" />，该对象提供有关该事件的数据。
    /// </returns>
    public static DragEventArgs Drop(this DragEventArgs e, DragDropEffects effects)
    {
        e.Handled = true;

        // The native Drop below also receives the raw effects, not the masked e.Effects.
        e.Effects = e.AllowedEffects & effects;
        var data  = e.Data as IComDataObject;
        var point = ToWin32Point(e.GetDropPoint());
        dropTargetHelper.Drop(data, ref point, effects);

        return e;
    }

    /// <summary>
    ///     设置拖拽数据中 <c>DropDescription</c> 格式的放置提示内容。
    /// </summary>
    /// <param name="e">
    ///     一个 <see cref="DragEventArgs" />，该对象提供有关该事件的数据。
    /// </param>
    /// <param name="type">
    ///     包含放置提示窗口的图像的 <see cref="DragDropImage" /> 类型。
    /// </param>
    /// <param name="format">
    ///     显示为放置提示窗口的格式字符串，最大允许 <c>259</c> 个字符。
    /// </param>
    /// <param name="insert">
    ///     放置提示窗口的格式字符串中 <c>%1</c> 的替换文本。
    /// </param>
    /// <returns>
    ///     一个 <see cref="DragEventArgs" />，该对象提供有关该事件的数据。
    /// </returns>
    /// <exception cref="ArgumentException">
    ///     <paramref name="format" /> 或者 <paramref name="insert" /> 中字符超出允许的 <c>259</c> 个字符。
    /// </exception>
    public static DragEventArgs SetDropDescription(this DragEventArgs e, DragDropImage type, string? format = null, string? insert = null)
    {
        // 259 characters plus the terminator fill the 260-character fixed buffer in
        // DropDescription.
        if (!(format is null) && format.Length > 259)
            throw new ArgumentException("超出最大允许的 259 个字符。", nameof(format));
        if (!(insert is null) && insert.Length > 259)
            throw new ArgumentException("超出最大允许的 259 个字符。", nameof(insert));

        // Identifies the shell's DropDescription format; lindex -1 means the whole data item.
        var formate = new FORMATETC
                      {
                          cfFormat = NativeMethods.RegisterClipboardFormat("DropDescription"),
                          dwAspect = DVASPECT.DVASPECT_CONTENT,
                          lindex   = -1,
                          ptd      = nint.Zero,
                          tymed    = TYMED.TYMED_HGLOBAL
                      };
        // The struct is copied into HGLOBAL memory. With release set to true, SetData passes
        // ownership of that memory to the data object.
        var medium = new STGMEDIUM
                     {
                         pUnkForRelease = null,
                         tymed          = TYMED.TYMED_HGLOBAL,
                         unionmember    = new DropDescription(type, format, insert).ToGlobalPointer(false)
                     };

        ((IComDataObject) e.Data).SetData(ref formate, ref medium, true);

        return e;
    }

    /// <summary>
    ///     获取指定拖拽事件的光标包含的 <see cref="Point" />（相对于 <see cref="Screen" /> 屏幕坐标）。
    /// </summary>
    /// <param name="e">
    ///     拖拽事件。
    /// </param>
    /// <returns>
    ///     光标包含的 <see cref="Point" />（相对于 <see cref="Screen" /> 屏幕坐标）。
    /// </returns>
    public static Point GetDropPoint(this DragEventArgs e)
    {
        // Reads a private field of the event arguments, whose layout depends on WPF internals.
        return dropPointGetter.Invoke(e);
    }

    /// <summary>
    ///     获取触发该事件的视觉对象的句柄。
    /// </summary>
    /// <param name="e">
    ///     拖拽事件。
    /// </param>
    /// <returns>
    ///     触发该事件的视觉对象的句柄。
    /// </returns>
    public static nint EnsureTargetHandle(this DragEventArgs e)
    {
        // Returns the handle of the window that hosts the source element, creating it if needed.
        // Sources outside a window give zero.
        if (e.OriginalSource is DependencyObject target)
        {
            var window = Window.GetWindow(target);
            if (window != null)
                return new WindowInteropHelper(window).EnsureHandle();
        }

        return nint.Zero;
    }

    #endregion
}
