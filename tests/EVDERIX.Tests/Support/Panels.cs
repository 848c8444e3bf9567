using System;
using System.Threading;

namespace EVDERIX.Tests.Support
{
    /// <summary>Helpers of the panel and pager tests: the stand-ins take frames on their own threads.</summary>
    public static class Panels
    {
        /// <summary>Waits up to a few seconds for a stand-in to reach a state; the caller then asserts on it.</summary>
        public static void Until(Func<bool> condition, int milliseconds = 3000)
        {
            for (var end = DateTime.Now.AddMilliseconds(milliseconds); !condition() && DateTime.Now < end;)
                Thread.Sleep(20);
        }
    }
}
