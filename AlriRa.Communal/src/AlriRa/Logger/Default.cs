/*
 * Supplies the default channel, which accepts every level and writes to the unsuffixed rolling log
 * file and to a colored console.
 */
using log4net.Appender;
using log4net.Core;
using System;
using System.Collections.Generic;

namespace AlriRa.Logger
{
    public sealed class Default : Channel
    {
        internal override Level Level => Level.All;

        internal override IEnumerable<IAppender> Appenders
        {
            get
            {
                var layout = GetDefaultLayout();
                // Each read of Appenders builds new appender objects. Levels without a mapping
                // here, such as Trace, use the console's default colors.
                var console = new ManagedColoredConsoleAppender { Layout = layout };
                console.AddMapping(new ManagedColoredConsoleAppender.LevelColors { Level = Level.Info, ForeColor = ConsoleColor.Green });
                console.AddMapping(new ManagedColoredConsoleAppender.LevelColors { Level = Level.Warn, ForeColor = ConsoleColor.Yellow });
                console.AddMapping(new ManagedColoredConsoleAppender.LevelColors { Level = Level.Error, ForeColor = ConsoleColor.DarkRed });
                console.AddMapping(new ManagedColoredConsoleAppender.LevelColors { Level = Level.Fatal, ForeColor = ConsoleColor.Magenta });
                console.AddMapping(new ManagedColoredConsoleAppender.LevelColors { Level = Level.Debug, ForeColor = ConsoleColor.Cyan });

                // No infix is passed, so this file appender writes to the base log name.
                return new IAppender[] { GetDefaultAppender(), console };
            }
        }
    }
}
