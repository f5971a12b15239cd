// Stand-in for the host application's SDK (DXP): the host's progress bar. Headless, it writes
// each caption to standard error.
using System;

namespace DXP
{
    public static class Utils
    {
        public static void PercentInit(string caption, int count)
        {
            Console.Error.WriteLine("{0} ({1})", caption, count);
        }

        public static void PercentUpdate()
        {
        }

        public static void PercentFinish()
        {
        }

        public static void PercentBeginUndeterminedOperation(string caption)
        {
            Console.Error.WriteLine(caption);
        }

        public static void PercentEndUndeterminedOperation()
        {
        }
    }
}
