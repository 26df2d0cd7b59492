/*
 * Spin lock over one int, where 0 means free and 1 means held. Entering spins until an atomic
 * exchange to 1 returns the old value 0, and Exit stores 0 whatever thread calls it.
 */
using System;
using System.Threading;

namespace AlriRa.Threading
{
    public sealed class Interlocker
    {
        private int location;

        public void Enter()
        {
            SpinWait.SpinUntil(WaitOne);
        }

        public void Exit()
        {
            Interlocked.Exchange(ref location, 0);
        }

        public bool TryEnter(int millisecondsTimeout)
        {
            return SpinWait.SpinUntil(WaitOne, millisecondsTimeout);
        }

        public bool TryEnter(TimeSpan timeout)
        {
            return SpinWait.SpinUntil(WaitOne, timeout);
        }

        private bool WaitOne()
        {
            // The exchange returns the prior value, so only the caller that saw 0 gains the lock.
            return Interlocked.Exchange(ref location, 1) == 0;
        }
    }
}
