/*
 * Bit flags for session-wide policies; values combine, and Mute aliases the first bit.
 */
using System;

namespace AlriRa.Live.Messenger
{
    [Flags]
    public enum Policy
    {
        无 = 0,
        全体禁言 = 1,
        Mute = 全体禁言,
        全体闭麦 = 2,
        全体关摄 = 4
    }
}
