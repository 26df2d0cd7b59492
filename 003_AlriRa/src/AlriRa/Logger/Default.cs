/*
 * Defines the default channel, which accepts every log level and sends each event to two
 * appenders: the rolling log file built by the base class with no file-name infix, and a console
 * appender that colors each level. Every read of Appenders creates new appender objects.
 */
using System;
using System.Collections.Generic;
using log4net.Appender;
using log4net.Core;

namespace AlriRa.Logger;

/// <summary>
/// 表示默认输出通道。此类不能被继承。
/// </summary>
public sealed class Default : Channel
{
    /// <summary>
    /// Level.All is the lowest threshold, so this channel filters out no event by level.
    /// </summary>
    internal override Level Level => Level.All;

    internal override IEnumerable<IAppender> Appenders
    {
        get
        {
            // This layout object is used only by the console appender; GetDefaultAppender builds
            // its own layout for the file appender.
            var layout = GetDefaultLayout();
            var console = new ManagedColoredConsoleAppender
            {
                Layout = layout,
            };
            console.AddMapping(new ManagedColoredConsoleAppender.LevelColors
            {
                Level = Level.Info,
                ForeColor = ConsoleColor.Green,
            });
            console.AddMapping(new ManagedColoredConsoleAppender.LevelColors
            {
                Level = Level.Warn,
                ForeColor = ConsoleColor.Yellow,
            });
            console.AddMapping(new ManagedColoredConsoleAppender.LevelColors
            {
                Level = Level.Error,
                ForeColor = ConsoleColor.DarkRed
            });
            console.AddMapping(new ManagedColoredConsoleAppender.LevelColors
            {
                Level = Level.Fatal,
                ForeColor = ConsoleColor.Magenta,
            });
            console.AddMapping(new ManagedColoredConsoleAppender.LevelColors
            {
                Level = Level.Debug,
                ForeColor = ConsoleColor.Cyan,
            });

            return new IAppender[]
            {
                GetDefaultAppender(),
                console
            };
        }
    }
}
