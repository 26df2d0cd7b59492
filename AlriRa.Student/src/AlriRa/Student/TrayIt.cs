/*
 * Keeps one tray icon for the whole process, built when the class is first used, with a
 * custom-drawn right-click menu and the running executable's icon and product name. A left click
 * or the Open item brings the main WPF window forward. Exit refuses to quit while any open window
 * reports a reason to stay; otherwise it hides the icon and shuts the application down. Show and
 * Hide only toggle visibility, so the icon appears only after Show is called.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using AlriRa.Student;

namespace AlriRa.Student
{
    /// <summary>
    /// 表示要在任务栏托盘显示託盘图标的类。
    /// </summary>
    internal static class TrayIt
    {
        /// <summary>
        /// Created once by the static initializer and shared by every member; it is never replaced,
        /// so Show and Hide always act on the same icon.
        /// </summary>
        private static readonly NotifyIcon notifyIcon = CreateNotifyIcon();
        /// <summary>
        /// 将托盘图标设为可见。
        /// </summary>
        internal static void Show() => notifyIcon.Visible = true;
        /// <summary>
        /// 将托盘图标设为不可见。
        /// </summary>
        internal static void Hide() => notifyIcon.Visible = false;
        private static NotifyIcon CreateNotifyIcon()
        {
            var notifyIcon = new NotifyIcon();
            var contextMenu = new ContextMenuStrip();
            // 添加事件处理程序
            notifyIcon.Click += NotifyIcon_Click;
            // 添加上下文菜单
            notifyIcon.ContextMenuStrip = contextMenu;
            contextMenu.Font = new Font("Microsoft YaHei", 10);
            contextMenu.Renderer = new ContextMenuStripRenderer();
            contextMenu.ShowImageMargin = false;
            contextMenu.DropShadowEnabled = false;
            contextMenu.Items.Add("  打开    ", null, OpenMenuItem_Click);
            contextMenu.Items.Add("-");
            contextMenu.Items.Add("  退出    ", null, ExitMenuItem_Click);
            // 添加图标
            notifyIcon.SetIcon();
            return notifyIcon;
        }
        private static void NotifyIcon_Click(object sender, EventArgs e)
        {
            // Click also fires for the right button, which opens the context menu, so only a left
            // click opens the main window.
            if (e is MouseEventArgs arguments && arguments.Button is MouseButtons.Left)
            {
                Open();
            }
        }
        private static void OpenMenuItem_Click(object sender, EventArgs e) => Open();
        private static void ExitMenuItem_Click(object sender, EventArgs e)
        {
            var application = System.Windows.Application.Current;
            // The first open window implementing IPreventable blocks exiting: its Reason is shown
            // as a toast and the application keeps running.
            if (application.Windows.OfType<AlriRa.Windows.IPreventable>().FirstOrDefault() is AlriRa.Windows.IPreventable preventable)
            {
                AlriRa.Windows.Controls.Toast.Show(preventable.Reason, 2048);
            }
            else
            {
                // The icon is hidden before Shutdown so that it is taken out of the tray before
                // the process ends.
                Hide();
                application.Shutdown();
            }
        }
        private static void Open()
        {
            try
            {
                // Only the first MainWindow among the open windows is shown, and if there is none
                // nothing happens; any exception is logged as a warning instead of reaching the
                // click handler.
                var main = System.Windows.Application.Current.Windows.OfType<MainWindow>().FirstOrDefault();
                if (main is not null)
                {
                    main.Show();
                    main.Activate();
                    // fix windows 10 taskbar not flash orange.
                    main.SwitchToThisWindow();
                }
            }
            catch (Exception exc)
            {
                AlriRa.Logger.Log<AlriRa.Logger.Default>.Warn("显示主窗口时产生异常：", exc);
            }
        }
        private static void SetIcon(this NotifyIcon notifyIcon)
        {
            try
            {
                // 自定义托盘图标
                using var process = Process.GetCurrentProcess();
                using var module = process.MainModule;
                // The tooltip text and icon come from the main executable's version info and
                // associated icon; if a step throws, the failure is logged and later steps are
                // skipped.
                notifyIcon.Text = module.FileVersionInfo.ProductName;
                notifyIcon.Icon = Icon.ExtractAssociatedIcon(module.FileName);
            }
            catch (Exception exc)
            {
                AlriRa.Logger.Log<AlriRa.Logger.Default>.Warn("获取应用图标时产生异常：", exc);
            }
        }
        sealed class ContextMenuStripRenderer : ToolStripRenderer, IDisposable
        {
            private readonly SolidBrush selected = new(Color.FromArgb(255, 227, 227, 227));
            private readonly Pen separator = new(Color.FromArgb(255, 230, 230, 230));
            private readonly Pen border = new(Color.FromArgb(255, 196, 196, 196));
            protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
            {
                e.Graphics.Clear(Color.White);
                // Subtracting one from width and height keeps the one-pixel border inside the
                // area, since DrawRectangle covers one pixel past the given size.
                e.Graphics.DrawRectangle(border, 0, 0, e.AffectedBounds.Width - 1, e.AffectedBounds.Height - 1);
            }
            protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
            {
                var bounds = e.TextRectangle;
                e.TextColor = System.Drawing.Color.Black;
                // Text starts at x 16 and is centred vertically in the clip; with a clip height of
                // 24 and a text height of 17 the top is (24 - 17) / 2 = 3.5, truncated to 3.
                e.TextRectangle = new System.Drawing.Rectangle(16, (int)((e.Graphics.VisibleClipBounds.Height - bounds.Height) / 2), bounds.Width, bounds.Height);
                base.OnRenderItemText(e);
            }
            protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e)
            {
                var bounds = e.Item.Size;
                var y = (bounds.Height - 1) / 2;
                e.Graphics.Clear(Color.White);
                e.Graphics.DrawLine(separator, 0, y, bounds.Width, y);
            }
            protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
            {
                var bounds = e.Item.Size;
                // The fill starts at x 2 and is 3 pixels narrower than the item, so the grey
                // highlight of a selected item leaves the menu's edges clear.
                e.Graphics.FillRectangle(e.Item.Selected ? selected : System.Drawing.Brushes.White, 2, 0, bounds.Width - 3, bounds.Height);
            }
            public void Dispose()
            {
                selected.Dispose();
                separator.Dispose();
                border.Dispose();
            }
        }
    }
}
