/*
 * Holds the app's login credential as an HTTP authorization header and keeps it in step with the
 * persisted settings. The instance created at startup stores itself in a static field, and the
 * static GetToken, Invalidate and Unauthorized helpers route through it; they do nothing until it
 * exists. Invalidate accepts a new header string, saves it when auto-login is on and sets the
 * AppCenter user from the JWT payload, while an unparsable value clears everything. Unauthorized,
 * also triggered when TIManager reports a kick, clears the credential, shows one message and
 * restarts the app.
 */
using System;
using System.Linq;
using System.Text;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using AlriRa.Net.Gateways;
using DesktopUniversalCustomControl.CustomView.MsgDlg;
using AlriRa.Student.Communal;
using AlriRa.Student.Properties;
using AlriRa.QCloud.TIM;
using AlriRa.Windows;
using Microsoft.AppCenter;
using Newtonsoft.Json.Linq;

namespace AlriRa.Student
{
    sealed class AuthorizationProvider : IAuthorizationProvider
    {
        /// <summary>
        /// Last constructed instance; the static helpers forward to it and do nothing while it is
        /// null.
        /// </summary>
        private static IAuthorizationProvider? authorizationProvider;
        /// <summary>
        /// 1 while the unauthorized dialog is up, 0 otherwise; swapped atomically so overlapping
        /// calls show a single dialog.
        /// </summary>
        private static int showing = 0;

        /// <summary>
        /// 授权头
        /// </summary>
        public AuthenticationHeaderValue? Authentication { get; private set; }

        /// <summary>
        /// 授权者
        /// </summary>
        [Obsolete("Non User Code", true)]
        public AuthorizationProvider()
        {
            // Publishing the instance first lets the static helpers reach it. A saved token is
            // restored only when auto-login is on and it parses as a header.
            authorizationProvider = this;
            TIManager.Kicked += TIManager_Kicked;
            // 读取登录的凭证
            if (Settings.Default.IsAutoLogin
                && Settings.Default.Token is string value
                && value.Length > 0
                && AuthenticationHeaderValue.TryParse(value, out var authentication))
                Authentication = authentication;
        }

        private void TIManager_Kicked(object? sender, EventArgs e)
        {
            // Hands the unauthorized path to App.UIScheduler because it shows a dialog and
            // restarts the app.
            Task.Factory.StartNew<string?>(Unauthorized, null, App.UIScheduler);
        }

        /// <summary>
        /// 清楚授权
        /// </summary>
        void IAuthorizationProvider.Unauthorized(string? message)
        {
            // Exchange returns the previous flag, so only the caller that finds 0 proceeds; calls
            // arriving while the dialog is open are dropped, not queued.
            if (Interlocked.Exchange(ref showing, 1) == 0)
            {
                // Invalidate with no value fails to parse, so it clears the header and the saved
                // token and turns auto-login off.
                Invalidate();
                TrayIt.Hide();
                MessageDialog.Show(message is { Length: > 0 } ? message : "登录信息失效，请重新登录...");
                // The flag is cleared after Show returns and before the restart.
                Interlocked.Exchange(ref showing, 0);
                SingletonManager.Restart();
            }
        }

        /// <summary>
        /// 验证JWT，如果失效，则<see cref="Authentication"/>会设置null值
        /// </summary>
        void IAuthorizationProvider.Invalidate(string? value)
        {
            // Locking Settings.Default serializes token writes; a null or malformed value takes
            // the else branch.
            lock (Settings.Default) if (AuthenticationHeaderValue.TryParse(value, out AuthenticationHeaderValue? authorization))
                {
                    // The AppCenter user is refreshed on every valid value, even when the header
                    // is unchanged.
                    SetUserID(authorization.Parameter);
                    // Settings are written only when the header changes and auto-login is on, so a
                    // session-only login leaves no token stored.
                    if (!authorization.Equals(Authentication))
                    {
                        Authentication = authorization;
                        if (Settings.Default.IsAutoLogin)
                        {
                            Settings.Default.Token = value;
                            Settings.Default.Save(nameof(Settings.Default.IsAutoLogin), nameof(Settings.Default.Token));
                        }
                    }
                }
                else
                {
                    Authentication = null;
                    Settings.Default.Token = null;
                    Settings.Default.IsAutoLogin = false;
                    Settings.Default.Save(nameof(Settings.Default.IsAutoLogin), nameof(Settings.Default.Token));
                }
        }

        /// <summary>
        /// 帮助获取处理好编码的令牌
        /// </summary>
        /// <returns>均是UTF8字符串</returns>
        public static object? GetToken()
        {
            // For Scheme "Bearer" and Parameter "abc" the authorization field is "Bearer abc";
            // null when no header is set.
            return authorizationProvider?.Authentication is { } authentication ?
                new { authorization = authentication.Scheme +
                " " + authentication.Parameter, scheme = authentication.Scheme, parameter = authentication.Parameter } : null;
        }

        /// <summary>
        /// 清楚授权
        /// </summary>
        public static void Unauthorized(string? message = null)
        {
            authorizationProvider?.Unauthorized(message);
        }

        /// <summary>
        /// 验证JWT，如果失效，则<see cref="Authentication"/>会设置null值
        /// </summary>
        public static void Invalidate(string? value = null)
        {
            authorizationProvider?.Invalidate(value);
        }

        /// <summary>
        /// Any failure, including a header without a parameter or a payload that is not JSON, is
        /// swallowed so Invalidate is never interrupted.
        /// </summary>
        private static void SetUserID(string jwt)
        {
            try
            {
                if (Decode(jwt) is { } jwtBody
                    && JObject.Parse(jwtBody) is { } body
                    && body.Value<string>("user_name") is { } userName)
                    AppCenter.SetUserId(userName);
            }
            catch (Exception) { }
        }

        private static string? Decode(string jwt)
        {
            // The payload is the second dot-separated segment; a string with no dot yields null.
            if (jwt.Split('.').ElementAtOrDefault(1) is string jwtBody)
            {
                // urilsafe_base64.decode(str)
                jwtBody = jwtBody.Replace('-', '+').Replace('_', '/');
                // Base64url omits padding, so it is restored from the length: 10 characters leave
                // remainder 2 and get "==" to reach 12; remainder 1 cannot come from valid input
                // and throws.
                switch (jwtBody.Length % 4) // Pad with trailing '='s
                {
                    case 0: // No pad chars in this case
                        break;
                    case 2: // Two pad chars
                        jwtBody += "==";
                        goto case 0;
                    case 3: // One pad char
                        jwtBody += "=";
                        goto case 0;
                    default:
                        throw new FormatException("Illegal base64url string.");
                }

                // base64.b64decode(str)
                // 标准的base64要求长度是4的倍数
                // 标准的base64最后一个可能是一到两个‘=’
                return Encoding.UTF8.GetString(Convert.FromBase64String(jwtBody));
            }
            return null;
        }
    }
}
