/*
 * Tests the power, DPI, process-exit and external-message helpers of WinShell. The exit and crash
 * cases would end the test process, so Run starts WinShellExample.exe under mono as a child and
 * reads its output and exit code.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using WinShell;
using Xunit;

namespace WinShell.Tests
{
    public class ShellHelperTests
    {
        [DllImport("kernel32")]
        private static extern UInt32 SetThreadExecutionState(UInt32 esFlags);

        private static Int32 Run(String fileName, String arguments, out String output)
        {
            ProcessStartInfo start = new ProcessStartInfo(fileName, arguments);
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            using (Process process = Process.Start(start))
            {
                // Reading all output before WaitForExit keeps the child from blocking on a full
                // output pipe.
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        [Fact]
        public void PowerManagementSetsAndPutsBackTheExecutionState()
        {
            PowerManagement.StartPowerManagement(true, true);
            // In SetThreadExecutionState, 0x80000000 is ES_CONTINUOUS, 0x1 system required, 0x2
            // display required and 0x40 away mode; from major version 6 on, the expected state
            // adds away mode and display to continuous and system.
            Assert.True(PowerManagement.IsDisableHibernating);
            // Each call returns the state before it, so this one reads what StartPowerManagement set
            Assert.Equal(Environment.OSVersion.Version.Major >= 6 ? 0x80000043u : 0x80000001u, SetThreadExecutionState(0x80000001u));

            PowerManagement.EndPowerManagement();
            Assert.False(PowerManagement.IsDisableHibernating);
            // After EndPowerManagement the state is ES_CONTINUOUS alone, so no requirement is
            // held.
            Assert.Equal(0x80000000u, SetThreadExecutionState(0x80000000u));
        }

        [Fact]
        public void DPIIsTheScreens()
        {
            // The README's test command starts Xvfb with -dpi 120, not its default of 100
            Assert.Equal(120, DPIManagement.GetDPIX());
            Assert.Equal(120, DPIManagement.GetDPIY());
        }

        [Fact]
        public void FastExitEndsTheProcessWithItsCodeAndNoCleanup()
        {
            String output;
            Assert.Equal(7, Run("mono", "WinShellExample.exe exit 7", out output));
            Assert.Contains("exiting with 7", output);
            Assert.DoesNotContain("finally", output);
        }

        [Fact]
        public void UnexpectedExceptionEndsTheProcessAbnormally()
        {
            Assert.NotEqual(0, Run("mono", "WinShellExample.exe crash", out _));
        }

        [Fact]
        public void MessageShowsInAnotherProcessAfterTheCallReturns()
        {
            ShellHelper.ShowMessageInExternalProcess("WinShell test message", "Shown by another process");
            String windows = "";
            // Polls up to 100 times, 200 ms apart, so for about 20 seconds, until the X window
            // tree lists a window named "WinShell test message".
            for (Int32 i = 0; i < 100 && !windows.Contains("\"WinShell test message\""); i++)
            {
                Thread.Sleep(200);
                Run("xwininfo", "-root -tree", out windows);
            }
            // Under Mono the stand-in's process is named mono-sgen, so it is found by its command line
            Run("pkill", "-f \"ShowMessage WinShell test message\"", out _);
            // The pkill above closes the message before this assert, so a failing run leaves no
            // window behind either.
            Assert.Contains("\"WinShell test message\"", windows);
        }
    }
}
