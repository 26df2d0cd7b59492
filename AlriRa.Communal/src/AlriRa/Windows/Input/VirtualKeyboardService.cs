using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace AlriRa.Windows.Input
{
    /// <summary>
    /// 虚拟键盘的服务。
    /// </summary>
    public static class VirtualKeyboardService
    {
        /// <summary>
        /// 内部类型，用于执行外部调用。
        /// </summary>
        private static class NativeMethods
        {
            /// <summary>
            /// 以正常大小显示窗口。 Active窗口保持活动状态。
            /// </summary>
            internal const int SW_SHOW = 5;

            /// <summary>
            /// 执行指定文件的操作。 指定的文件是文档文件或可执行文件。
            /// </summary>
            /// <param name="hWnd">
            /// 父窗口的句柄，操作过程中发生的任何消息框都将以此窗口为父窗口。
            /// </param>
            /// <param name="lpOperation">
            /// 要执行的操作，它可以是：open、print 或 null。
            /// </param>
            /// <param name="lpFile">
            /// 要执行的对象，可以是文件、文件夹、搜索标记或 Internet URL。
            /// </param>
            /// <param name="lpParameters">
            /// 传递给应用程序的参数，以 <see langword="null"/> 结尾。
            /// </param>
            /// <param name="lpDirectory">
            /// 默认目录，以 <see langword="null"/> 结尾。
            /// </param>
            /// <param name="nShowCmd">
            /// 一个 <see cref="int"/> 数字。
            /// </param>
            /// <returns>
            /// <see cref="nint"/>。
            /// </returns>
            [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
            internal static extern IntPtr ShellExecute(
                IntPtr hWnd,
                string? lpOperation,
                string lpFile,
                string? lpParameters,
                string? lpDirectory,
                int nShowCmd);
        }

        /// <summary>
        /// 触摸键盘应用的安装目录。
        /// </summary>
        public static readonly string TabTip = Path.Combine(
            Path.GetDirectoryName(Environment.GetFolderPath(Environment.SpecialFolder.Windows))!,
            @"Program Files\Common Files\Microsoft Shared\Ink\TabTip.exe");

        /// <summary>
        /// 标识 IsEnabled 附加属性。
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty
            = DependencyProperty.RegisterAttached(
                name: "IsEnabled",
                propertyType: typeof(bool),
                ownerType: typeof(VirtualKeyboardService),
                defaultMetadata: new PropertyMetadata(default(bool), OnIsEnabledChanged));

        /// <summary>
        /// 获取附加属性的值。
        /// </summary>
        /// <param name="obj">
        /// 要从中获取属性的控件。
        /// </param>
        /// <returns>
        /// <see langword="true"/> 则启用虚拟键盘，否则为 <see langword="false"/>。
        /// </returns>
        public static bool GetIsEnabled(this Window obj)
        {
            return (bool)obj.GetValue(IsEnabledProperty);
        }

        /// <summary>
        /// 设置附加属性的值。
        /// </summary>
        /// <param name="obj">
        /// 要向其设置属性的控件。
        /// </param>
        /// <param name="value">
        /// 要设置的值。
        /// </param>
        public static void SetIsEnabled(this Window obj, bool value)
        {
            obj.SetValue(IsEnabledProperty, value);
        }

        /// <summary>
        /// 是否允许打开虚拟键盘。
        /// </summary>
        /// <param name="element">
        /// 控件或者一般元素。
        /// </param>
        /// <returns>
        /// <see langword="true"/> 允许，否则 <see langword="false"/>。
        /// </returns>
        public static bool CanOpen(UIElement? element)
        {
            // Opens only for touch or stylus input, never for a plain mouse click on a text field.
            return element != null && (element.AreAnyTouchesOver || element.IsStylusOver);
        }

        /// <summary>
        /// 打开。
        /// </summary>
        public static void Open()
        {
            // Launched on a thread-pool thread so the shell call does not block the UI thread; the
            // result is discarded and failures are silent.
            _ = System.Threading.Tasks.Task.Run(() => NativeMethods.ShellExecute(IntPtr.Zero, null, TabTip, null, null, NativeMethods.SW_SHOW));
        }

        /// <summary>
        /// 当 IsEnabled 附加属性的值在源中更改时调用。
        /// </summary>
        /// <param name="d">
        /// 事件源。
        /// </param>
        /// <param name="e">
        /// 有关属性值何时更改以及它是如何更改的信息。
        /// </param>
        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Nothing is hooked in the designer, so no keyboard starts while the view is edited.
            if (d.IsInDesignMode())
            {
                return;
            }

            if (d is Window window)
            {
                if ((bool)e.NewValue)
                {
                    // PreviewMouseUp is used because touch and stylus taps are promoted to mouse
                    // events, and preview runs before the text box handles them.
                    Mouse.AddPreviewMouseUpHandler(window, Window_PreviewMouseUp);
                }
                else
                {
                    Mouse.RemovePreviewMouseUpHandler(window, Window_PreviewMouseUp);
                }
            }
            else
            {
                // Only Window hosts are supported; any other element throws when the property is
                // set.
                throw new NotSupportedException($"仅允许附加到 {typeof(Window).FullName} 对象，而非“{d.GetType().FullName}”对象。");
            }
        }

        /// <summary>
        /// 当窗口的 MouseUp 事件产生时发生。
        /// </summary>
        /// <param name="sender">
        /// 事件源。
        /// </param>
        /// <param name="e">
        /// 事件数据。
        /// </param>
        private static void Window_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Focus has already moved to the tapped field when mouse-up arrives.
            if (Keyboard.FocusedElement is UIElement element)
            {
                if (element is TextBoxBase or PasswordBox)
                {
                    if (CanOpen(element))
                    {
                        Open();
                    }
                }
            }
        }
    }
}
