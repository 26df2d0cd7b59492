using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Windows;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;

namespace AlriRa.Logger;

/// <summary>
/// 表示记录通道。
/// </summary>
public abstract class Channel
{
    #region 抽象方法
    /// <summary>
    /// 获取通道即将记录的日志等级。
    /// </summary>
    internal abstract Level Level { get; }

    /// <summary>
    /// 获取通道即将记录的日志实际使用的输出器。
    /// </summary>
    internal abstract IEnumerable<IAppender> Appenders { get; }
    #endregion
    #region Initializer
    /// <summary>
    /// 初始化 <see cref="AlriRa.Logger.Channel"/> 类的新实例。
    /// </summary>
    protected Channel()
    {
    }
    #endregion
    #region 其它方法
    /// <summary>
    /// 返回即将记录的日志文件名。
    /// </summary>
    /// <param name="infix"></param>
    /// <returns></returns>
    protected string GetFileName(string? infix = default) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs\\", Path.GetFileName(AppDomain.CurrentDomain.FriendlyName).Replace("|vstolocal", default, StringComparison.OrdinalIgnoreCase) + (Environment.UserInteractive ? default : ".svc") + infix + ".log");

    /// <summary>
    /// 获取日志默认的输出器。
    /// </summary>
    /// <param name="infix"></param>
    /// <returns></returns>
    protected IAppender GetDefaultAppender(string? infix = default) => new RollingFileAppender
    {
        Encoding = Encoding.UTF8,
        AppendToFile = true,
        File = GetFileName(infix),
        LockingModel = new FileAppender.ExclusiveLock(),
        Layout = GetDefaultLayout(),
        MaximumFileSize = "6MB",
        MaxSizeRollBackups = 1,
        PreserveLogFileNameExtension = true,
        RollingStyle = RollingFileAppender.RollingMode.Size,
        StaticLogFileName = true,
    };

    /// <summary>
    /// 获取日志的默认布局。
    /// </summary>
    /// <returns></returns>
    protected static ILayout GetDefaultLayout() => new PatternLayout("[%date][%2thread][%5level]%message%newline");

    /// <summary>
    /// 返回通道的名称。
    /// </summary>
    /// <remarks>
    /// 在大多数情况下可以直接将该通道隐式转换为字符串使用。
    /// </remarks>
    /// <param name="channel"></param>
    public static implicit operator string(Channel channel) => $"log4net.{channel.GetType().FullName}.logger";

    /// <summary>
    /// 返回当前通道的实例通道名称。
    /// </summary>
    public override string ToString() => this;
    #endregion
}
