/*
 * Uploads a local image as the user's avatar in three steps: it asks the backend for a temporary
 * storage credential for the file's extension, uploads the file with that credential, and then
 * posts the credential's URL to the avatar endpoint. The caller gets that URL on success and null
 * on any failure, and each failure is logged as a warning rather than thrown.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

using AlriRa.Logger;
using AlriRa.Net.Gateways;
using AlriRa.QCloud.COS;
using AlriRa.Student.Models.QCloud.COS;
using AlriRa.Student.Net.Http;

namespace AlriRa.Student.Communal
{
    /// <summary>
    /// 用户头像管理
    /// </summary>
    public static class AvatarManager
    {
        /// <summary>
        /// 上传指定文件为用户头像
        /// </summary>
        /// <param name="fileName">头像文件位置</param>
        /// <returns>头像文件位置</returns>
        public static async Task<string> UploadAsync(string fileName)
        {
            // Every failure path ends in the final return null, including exceptions from the
            // credential request, the upload or the avatar call.
            try
            {
                // 获取临时密钥
                var credential = await GetSessionCredentialAsync(new SessionCredentialParameter("fz-user-provider", System.IO.Path.GetExtension(fileName))).ConfigureAwait(false);
                // Without a credential there is no upload target, so nothing else is attempted.
                if (credential is null)
                {
                    // 未能成功获取临时密钥凭证
                    return null;
                }

                var uploadTaskResult = await new UploadTask(credential, fileName).StartAsync().ConfigureAwait(false);
                // Only HTTP 200 counts as a successful upload, and any other code skips the avatar
                // update.
                if (uploadTaskResult.httpCode == 200)
                {
                    // 上传成功，尝试更新用户头像
                    var setResult = await GatewayFactory.PostAsync<bool>(URLs.User.SetAvatarUrl, new
                    {
                        Avatar = credential.Url
                    }).ConfigureAwait(false);

                    // The URL returned to the caller is the credential's URL, and it is returned
                    // only after the backend has accepted it as the avatar.
                    if (setResult)
                    {
                        // 头像设置成功
                        return credential.Url;
                    }
                    else
                    {
                        // 头像设置失败
                        Log.Warn($"用户头像上传成功，但设置失败：{setResult}");
                    }
                }
                else
                {
                    Log.Warn("将用户头像上传至 COS 时发生错误：" + uploadTaskResult.GetResultInfo());
                }
            }
            catch (Exception ex)
            {
                Log.Warn("上传用户头像时产生异常：", ex);
            }
            return null;
        }

        /// <summary>
        /// 从后台获取一个临时密钥凭证
        /// </summary>
        /// <param name="parameter">凭证请求参数</param>
        /// <returns>临时密钥</returns>
        private static async Task<SessionCredential> GetSessionCredentialAsync(SessionCredentialParameter parameter)
        {
            // 向后台请求临时密钥
            var tempCredentialsRequestResult = await GatewayFactory
                .PostAsync<SessionCredential>(URLs.Exercises.GetTempCredentials, parameter.ToStringContent())
                .ConfigureAwait(false);

            // The request result is tested directly as a condition, and its Data is read only when
            // that test passes.
            if (tempCredentialsRequestResult)
            {
                // 返回临时访问密钥
                return tempCredentialsRequestResult.Data;
            }
            else
            {
                Log.Warn($"获取 COS 临时密钥凭证时发生错误：{tempCredentialsRequestResult}");
            }
            // A null credential is what makes UploadAsync stop before uploading.
            return null;
        }
    }
}
