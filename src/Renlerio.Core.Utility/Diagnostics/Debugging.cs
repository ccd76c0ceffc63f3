/*
 * Blocks the caller until a debugger attaches or the given time passes, and returns whether one
 * attached; a long-running task checks every 100 ms, so a one-second wait checks about ten times.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Renlerio.Core.Utility.Diagnostics
{
    public static class Debugging
    {
        public static bool AwaitAttachment(TimeSpan waitDuration)
        {
            if (Debugger.IsAttached)
                return true;
            else
                return Task.Factory.StartNew(awaitAttachment, TaskCreationOptions.LongRunning).Wait(waitDuration);
        }

        private static void awaitAttachment()
        {
            while (!Debugger.IsAttached)
                Thread.Sleep(100);
        }
    }
}
