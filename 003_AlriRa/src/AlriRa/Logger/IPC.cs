/*
 * Channel that accepts every level and writes only to its own rolling log file, whose name carries
 * the ".IPC" infix.
 */
using System.Collections.Generic;
using log4net.Appender;
using log4net.Core;

namespace AlriRa.Logger;

/// <summary>
/// 表示进程间通信（Inter-Process Communication, IPC）输出通道。此类不能被继承。
/// </summary>
public sealed class IPC : Channel
{
    internal override Level Level => Level.All;

    internal override IEnumerable<IAppender> Appenders => new IAppender[]
    {
        GetDefaultAppender(".IPC")
    };
}
