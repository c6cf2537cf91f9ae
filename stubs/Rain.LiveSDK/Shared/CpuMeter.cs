// Stand-in for the vendor SDK wrapper: the CPU usage its statistics report, that of this process
// (the stand-in sees no other), as a share of all cores since the last reading.
using System;
using System.Diagnostics;

namespace Rain.LiveSDK
{
    internal sealed class CpuMeter
    {
        private readonly Stopwatch _since = new Stopwatch();
        private TimeSpan _cpuAt;

        /// <summary>
        /// Starts measuring from now.
        /// </summary>
        internal void Restart()
        {
            _cpuAt = Process.GetCurrentProcess().TotalProcessorTime;
            _since.Restart();
        }

        /// <summary>
        /// The percentage of all cores the process used since the last reading (or Restart), 0 to 100; measures on from now.
        /// </summary>
        internal uint Read()
        {
            TimeSpan cpu = Process.GetCurrentProcess().TotalProcessorTime;
            double usage = 100 * (cpu - _cpuAt).TotalMilliseconds / Math.Max(1, _since.ElapsedMilliseconds) / Environment.ProcessorCount;
            _cpuAt = cpu;
            _since.Restart();
            return (uint)Math.Min(100, usage);
        }
    }
}
