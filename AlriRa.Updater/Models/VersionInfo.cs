using System.Diagnostics;
using Newtonsoft.Json;
namespace AlriRa.Updater.Models
{
    /// <summary>
    /// 程序版本描述
    /// </summary>
    [DebuggerDisplay("Version: {Version}, Revision: {Revision}, Minimum: {Minimum}, Config: {Config}, Location: {Location}")]
    public sealed class VersionInfo
    {
        #region 版本字符串
        /// <summary>
        /// 版本字符串
        /// </summary>
        [JsonProperty( "name" )]
        public string Version { get; private set; }
        #endregion

        #region 次版本号
        /// <summary>
        /// 次版本号
        /// </summary>
        [JsonProperty( "no" )]
        public int Revision { get; private set; }
        #endregion

        #region 最小次版本号
        /// <summary>
        /// 最小次版本号
        /// </summary>
        [JsonProperty( "minNo" )]
        public int Minimum { get; private set; }
        #endregion

        #region 配置文件路径
        /// <summary>
        /// 配置文件路径
        /// </summary>
        [JsonProperty( "configPath" )]
        public string Config { get; private set; }
        #endregion

        #region 远端地址
        /// <summary>
        /// 远端地址
        /// </summary>
        [JsonProperty( "location" )]
        public string Location { get; private set; }
        #endregion

        #region 备注
        /// <summary>
        /// 备注
        /// </summary>
        [JsonProperty( "remark" )]
        public string Remark { get; private set; }
        #endregion
    }
}
