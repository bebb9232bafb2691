/*
 * Supplies the LAN addresses that stubs/lan.sh exports as environment variables. It also provides
 * a wait loop that keeps this thread's WPF dispatcher running until a condition holds or time runs
 * out.
 */
using System;
using System.Diagnostics;
using System.Windows.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TriggerCh1.Tests
{
    /// <summary>
    /// stubs/lan.sh 建的局域网里的地址，以及给 DispatcherTimer 用的消息循环
    /// </summary>
    static class Lan
    {
        public static string PC_IP { get { return Env("PC_IP"); } }
        public static string BOARD_IP { get { return Env("BOARD_IP"); } }
        /// <summary>
        /// int.Parse throws a FormatException if BOARD_PORT is not a number.
        /// </summary>
        public static int BOARD_PORT { get { return int.Parse(Env("BOARD_PORT")); } }
        public static string BOARD_MAC { get { return Env("BOARD_MAC"); } }

        static string Env(string name)
        {
            string value = Environment.GetEnvironmentVariable(name);
            if (string.IsNullOrEmpty(value))
            {
                // A missing or empty variable fails at once with a hint, instead of letting tests
                // run with a null address.
                throw new InvalidOperationException(name + " not set: run the tests through stubs/lan.sh");
            }
            return value;
        }

        /// <summary>
        /// 在本线程上运行 Dispatcher，直到 done() 为真或超时
        /// </summary>
        public static bool Pump(Func<bool> done, int nTimeout = 5000)
        {
            DispatcherFrame frame = new DispatcherFrame();
            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(20) };
            Stopwatch sw = Stopwatch.StartNew();
            timer.Tick += delegate
            {
                // The condition is checked on each 20 ms tick. A wait can therefore overrun
                // nTimeout by up to one tick, and even a condition that is already true costs one
                // tick.
                if (done() || sw.ElapsedMilliseconds > nTimeout)
                {
                    timer.Stop();
                    frame.Continue = false;
                }
            };
            timer.Start();
            // PushFrame blocks here, running queued dispatcher work, until the tick handler clears
            // frame.Continue.
            Dispatcher.PushFrame(frame);
            // Checking again gives false after a timeout and true once the condition is met.
            return done();
        }
    }
}
