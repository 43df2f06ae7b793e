/*
 * Finds the "Process" performance-counter instance name that belongs to a given process. It does
 * this by reading each candidate instance's process ID counter.
 */
using System;
using System.Diagnostics;
using System.Linq;
using ZENMETRA.Common.Utils.Extensions;

namespace ZENMETRA.Common.Utils.Diagnostics.Counters
{
    internal static class PerfCounterUtils
    {
        public static string GetCounterInstanceName(Process process = null)
        {
            if (process.NotAssigned())
                process = Process.GetCurrentProcess();

            string processName = process.ProcessName;

            PerformanceCounterCategory processCat = new PerformanceCounterCategory("Process");
            // A prefix match can also catch other processes whose names start the same way; the ID
            // check below picks the right instance.
            string[] procSearchArr = 
                processCat.GetInstanceNames().Where(inst => 
                        inst.StartsWith(processName)).ToArray();

            foreach (var procInstName in procSearchArr)
            {
                // The counter is opened read-only and disposed after each check.
                using (var procCng = new PerformanceCounter(
                                "Process", "ID Process", procInstName, true))
                {
                    if (process.Id == (int)procCng.RawValue)
                    {
                        return procInstName;
                    }
                }
            }

            // An empty string means no instance had a matching ID.
            return string.Empty;
        }
    }
}
