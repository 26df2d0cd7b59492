/*
 * Keeps the saved login token in application settings and ends the session when authorization
 * fails. InvalidateToken stores a parsed scheme and parameter, or clears both and turns off
 * auto-login, and then saves those three settings. Unauthorized calls it with no value, shows a
 * message, hides the tray icon and restarts the app, all under its own lock.
 */
using System.Net.Http.Headers;
using DesktopUniversalCustomControl.CustomView.MsgDlg;
using AlriRa.Teacher.Communal;
using AlriRa.Teacher.Properties;
using AlriRa.Windows;


namespace AlriRa.Teacher
{
    /// <summary>
    /// 用户鉴权辅助
    /// </summary>
    internal static class Authentication
    {
        private static readonly object sync = new();

        /// <summary>
        /// 重置授权令牌
        /// </summary>
        /// <param name="value">授权令牌信息</param>
        public static void InvalidateToken(string? value = null)
        {
            lock (Settings.Default)
            {
                // A value such as "Bearer abc" splits into scheme "Bearer" and parameter "abc".
                // Null or unparsable text takes the clearing branch instead.
                if (AuthenticationHeaderValue.TryParse(value, out AuthenticationHeaderValue? token))
                {
                    Settings.Default.TokenScheme = token.Scheme;
                    Settings.Default.Token = token.Parameter;
                }
                else
                {
                    Settings.Default.IsAutoLogin = false;
                    Settings.Default.TokenScheme = null;
                    Settings.Default.Token = null;
                }

                Settings.Default.Save(nameof(Settings.Default.IsAutoLogin), nameof(Settings.Default.TokenScheme), nameof(Settings.Default.Token));
            }
        }

        /// <summary>
        /// 验权失败(终止当前登录状态)
        /// </summary>
        public static void Unauthorized(string? message = null)
        {
            lock (sync)
            {
                InvalidateToken();

                _ = MessageDialog.Show(string.IsNullOrEmpty(message) ? "登录信息失效，请重新登录..." : message, MessageButtonCount.Ok);

                TrayIt.Hide();

                SingletonManager.Restart();
            }
        }
    }
}
