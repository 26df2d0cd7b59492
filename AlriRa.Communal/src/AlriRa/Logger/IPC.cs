/*
 * Defines a channel that logs every level only to a separate file whose name carries the ".IPC"
 * infix.
 */
using log4net.Appender;
using log4net.Core;
using System.Collections.Generic;

namespace AlriRa.Logger
{
    public sealed class IPC : Channel
    {
        internal override Level Level => Level.All;
        internal override IEnumerable<IAppender> Appenders => new[]
        {
            GetDefaultAppender(".IPC")
        };
    }
}
