/*
 * Checks the installed program files against signed catalog files at startup and stops the process
 * when the check fails. Verify first skips everything in a development environment and prepares an
 * error dialog. It then asks Cataloging for the catalog tree, requires every catalog in it to be
 * signed by the certificate matching Thumbprint, and asks the tree for a report. Only an empty
 * report returns normally; every other outcome shows the dialog, may open the about URL, and ends
 * in Environment.FailFast.
 */
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace System.Security
{
    /// <summary>
    /// 程序文件的完整性校验。
    /// </summary>
    public static class Integrality
    {
        private const string Variable = "ELRIREN_DOTNET_ENVIRONMENT";
        private const string Thumbprint = "FB0FC24AF8242CB409E52F94EDDBE656B9FD781B";

        /// <summary>
        /// 校验指定工作目录下的文件与自签名目录文件是否一致，不一致时提示并终止进程。
        /// </summary>
        /// <param name="workingDirectory">要校验的目录，为 <c>null</c> 时使用应用程序的基目录。</param>
        public static void Verify(string workingDirectory = null)
        {
            // Setting the user-level environment variable named by Variable to "Development"
            // bypasses the whole check.
            if (IsIgnore()) return;

            // The dialog is built before checking so that each failure branch below only has to
            // overwrite its heading, text and details.
            var page = new TaskDialogPage
            {
                SizeToContent = true,
                Caption = "启动失败",
                Heading = "已损坏或被篡改",
                Icon = TaskDialogIcon.ShieldErrorRedBar,
                Text = "文件或文件的哈希值不在指定的安全目录文件中，此软件可能已损坏或被篡改。".PadRight(48, ' '),
                Expander = new TaskDialogExpander(),
            };

            page.Buttons.Add(TaskDialogButton.Close);
            page.Buttons.Add(new TaskDialogCommandLinkButton("重新安装", "从官网下载并安装最新版本。", true, true));

            try
            {
                var catalogInfo = Cataloging.Verify(workingDirectory ?? AppContext.BaseDirectory);
                // A null tree or any unsigned catalog is treated as severe damage, and no file
                // list is shown.
                if (catalogInfo != null && IsSigned(catalogInfo))
                {
                    if (catalogInfo.Verify(out var report)) return;

                    page.Expander.Text = report;
                }
                else
                {
                    page.Heading = "已被严重损坏";
                    page.Text = "该软件已被严重损坏，请重新下载并安装。".PadRight(48, ' ');
                }
            }
            catch (Exception ex)
            {
                page.Heading = "产生异常";
                page.Text = "校验文件哈希值时产生异常，请稍后重试...".PadRight(48, ' ');
                page.Expander.Text = ex.ToString();
                page.Footnote = new TaskDialogFootnote("如果此情况持续发生，请尝试重新下载并安装。") { Icon = TaskDialogIcon.Information };
            }

            // Choosing anything but Close, such as the reinstall link, opens the URLInfoAbout
            // metadata value when the assembly defines one.
            if (TaskDialog.ShowDialog(page, TaskDialogStartupLocation.CenterOwner) != TaskDialogButton.Close)
            {
                var url = GetMetadata("URLInfoAbout");
                if (url != null)
                {
                    NativeMethods.ShellExecute(IntPtr.Zero, null, "explorer", url, null, 1);
                }
            }

            // The process terminates here in every failure case, whichever button was pressed,
            // carrying the dialog text and details.
            Environment.FailFast(page.Text, new BadImageFormatException(Environment.NewLine + page.Expander.Text));
        }

        private static bool IsIgnore()
        {
            return Environment.GetEnvironmentVariable(Variable, EnvironmentVariableTarget.User) == "Development";
        }

        private static bool IsSigned(this CatalogInfo catalogInfo)
        {
            if (catalogInfo?.Signature?.Signer is { } signer && signer.Thumbprint == Thumbprint)
            {
                bool signed = true;
                // Every child is visited without short-circuiting, and a single unsigned
                // descendant makes the result false.
                foreach (var child in catalogInfo.Children)
                {
                    signed &= IsSigned(child);
                }

                return signed;
            }

            return false;
        }

        private static string GetMetadata(string key = "URLInfoAbout")
        {
            foreach (var attribute in typeof(Integrality).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>())
            {
                if (attribute.Key == key) return attribute.Value;
            }

            return null;
        }

        private static class NativeMethods
        {
            [DllImport("shell32.dll", EntryPoint = "ShellExecute", CharSet = CharSet.Unicode)]
            internal static extern int ShellExecute(IntPtr hWnd, string lpOperation, string lpFile, string lpParameters, string lpDirectory = null, int nShowCmd = 1);
        }
    }
}
