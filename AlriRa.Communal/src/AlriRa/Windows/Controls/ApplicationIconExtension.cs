using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media.Imaging;

namespace AlriRa.Windows.Controls
{
    /// <summary>
    /// 图标文件当前面。
    /// </summary>
    [MarkupExtensionReturnType(typeof(BitmapSource))]
    public sealed partial class ApplicationIconExtension : MarkupExtension
    {
        /// <summary>
        /// 内部类型，用于执行外部调用。
        /// </summary>
        private static class NativeMethods
        {
            /// <summary>
            /// Windows API 使用特定大小从文件中提取图标。
            /// </summary>
            /// <param name="lpszFile">
            /// 文件。
            /// </param>
            /// <param name="nIconIndex">
            /// 图标索引。
            /// </param>
            /// <param name="cxIcon">
            /// 图标宽度。
            /// </param>
            /// <param name="cyIcon">
            /// 图标高度。
            /// </param>
            /// <param name="hIcon">
            /// 图标句柄。
            /// </param>
            /// <param name="iconID">
            /// 图标 Id。
            /// </param>
            /// <param name="nIcons">
            /// 图标数量。
            /// </param>
            /// <param name="flags">
            /// 要提取的功能位图。
            /// </param>
            /// <returns>成功为 1，否则为 0。</returns>
            [DllImport("User32.dll", CharSet = CharSet.Unicode)]
            public static extern int PrivateExtractIcons(
                string lpszFile,
                int nIconIndex,
                int cxIcon,
                int cyIcon,
                out IntPtr hIcon,
                out int iconID,
                int nIcons,
                int flags);

            /// <summary>
            /// 销毁具有该句柄的图标，并释放该图标可能使用的所有内存。
            /// </summary>
            /// <param name="hIcon">
            /// 句柄。
            /// </param>
            /// <returns>
            /// <see langword="bool"/>。
            /// </returns>
            [DllImport("User32.dll")]
            public static extern bool DestroyIcon(IntPtr hIcon);
        }

        /// <summary>
        /// 程序集路径。
        /// </summary>
        private static readonly string fileName = GetFileName();

        /// <summary>
        /// 使用 256 尺寸并提取第 1 个图标的初始化对象 <see cref="ApplicationIconExtension"/> 类的新实例。
        /// </summary>
        public ApplicationIconExtension()
        {
            // Defaults to the first icon at 256 pixels, the largest standard icon size.
            Size = 256;
            Index = 0;
        }

        /// <summary>
        /// 使用指定尺寸和位置初始化 <see cref="ApplicationIconExtension"/> 类的新实例。
        /// </summary>
        /// <param name="size">
        /// 提取图标的尺寸。
        /// </param>
        /// <param name="index">
        /// 要提取图标的位置。
        /// </param>
        public ApplicationIconExtension(int size, int index)
        {
            Size = size;
            Index = index;
        }

        /// <summary>
        /// 获取或设置要提取图标的尺寸。
        /// </summary>
        public int Size { get; set; }

        /// <summary>
        /// 获取或设置要提取图标的位置。
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// 获取程序集路径。得到的是当前程序文件的完整路径
        /// </summary>
        /// <returns>
        /// 返回当前的应用程序文件名。
        /// </returns>
        private static string GetFileName()
        {
            static string helper()
            {
                // Both the process and module objects are disposed once the path is read.
                using var current = Process.GetCurrentProcess();
                using var module = current.MainModule!;
                return module.FileName;
            }

            return helper();
        }
    }
}
