using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using AlriRa.Net.Gateways;
using AlriRa.QCloud.TIM;
using AlriRa.Teacher.Properties;

namespace AlriRa.Teacher
{
    /// <summary>
    /// 网关的授权提供者：令牌取自设置，令牌的更新与失效交由 <see cref="Teacher.Authentication"/>。
    /// </summary>
    internal sealed class AuthorizationProvider : IAuthorizationProvider
    {
        public AuthorizationProvider()
        {
            // Signed in elsewhere: the IM service (the messages module signs in to it) kicks this
            // client off, which ends the login like a refused token.
            TIManager.Kicked += (_, _) => Unauthorized(null);
        }

        /// <summary>
        /// 授权头（未登录时为 null）
        /// </summary>
        public AuthenticationHeaderValue? Authentication
        {
            get
            {
                // Read on every request, so a token saved by InvalidateToken is sent from the next
                // request on.
                if (Settings.Default.TokenScheme is { Length: > 0 } scheme && Settings.Default.Token is { Length: > 0 } token)
                {
                    return new AuthenticationHeaderValue(scheme, token);
                }
                return null;
            }
        }

        /// <summary>
        /// 服务器下发的新令牌
        /// </summary>
        public void Invalidate(string? value) => Teacher.Authentication.InvalidateToken(value);

        /// <summary>
        /// 服务器拒绝了令牌（HTTP 401）
        /// </summary>
        public void Unauthorized(string? message)
        {
            // The gateway calls this on a pool thread; the message box and the restart run on the
            // UI thread.
            _ = Task.Factory.StartNew(() => Teacher.Authentication.Unauthorized(message), CancellationToken.None, TaskCreationOptions.None, App.UIScheduler);
        }
    }
}
