/*
 * Runs one WinShell call chosen by the first argument and prints what it sees. The exit, crash and
 * message commands are the ones the tests start under mono as a separate process, checking its
 * output and exit code.
 */
using System;
using WinShell;

namespace WinShellExample
{
    // Calls WinShell as a program would: one command a job, its result on standard output
    public class Program
    {
        public static void Main(String[] args)
        {
            // With no argument, args[0] throws IndexOutOfRangeException; an unknown command
            // matches no case and prints nothing.
            switch (args[0])
            {
                case "dpi":
                    Console.WriteLine("DPI x {0}, y {1}", DPIManagement.GetDPIX(), DPIManagement.GetDPIY());
                    break;
                case "power":
                    PowerManagement.StartPowerManagement(true, true);
                    Console.WriteLine("started, IsDisableHibernating: {0}", PowerManagement.IsDisableHibernating);
                    PowerManagement.EndPowerManagement();
                    Console.WriteLine("ended, IsDisableHibernating: {0}", PowerManagement.IsDisableHibernating);
                    break;
                // notify ID NAME1 [NAME2]: ID is parsed as hexadecimal, so "1000" gives 0x1000,
                // and a missing NAME2 is passed as an empty string.
                case "notify":
                    Boolean raised = false;
                    ShellFolder.ShellChange += (id, name1, name2) =>
                    {
                        raised = true;
                        Console.WriteLine("{0} {1} {2}", id, name1, name2);
                    };
                    // The ID is a SHCNE_* value in hexadecimal
                    ShellFolder._ShellWindowNotifyProc(Convert.ToUInt32(args[1], 16), args[2], args.Length > 3 ? args[3] : "");
                    // raised is read right after the call, so only a change raised during it
                    // counts.
                    if (!raised)
                        Console.WriteLine("no event");
                    break;
                case "exit":
                    Console.WriteLine("exiting with {0}", args[1]);
                    // The exit test expects code 7 and no "finally block ran" line, so
                    // FastExitProcess must end the process without unwinding into this finally.
                    try
                    {
                        ShellHelper.FastExitProcess(Int32.Parse(args[1]));
                    }
                    finally
                    {
                        Console.WriteLine("finally block ran");
                    }
                    break;
                case "crash":
                    ShellHelper.ThrowUnexpectedException();
                    break;
                case "message":
                    ShellHelper.ShowMessageInExternalProcess(args[1], args[2]);
                    Console.WriteLine("returned while the message shows");
                    break;
                case "browse":
                    Browse(args);
                    break;
            }
        }

        // browse [FLAGS [NAME...]]: lists the desktop, or the folder reached by opening each NAME
        private static void Browse(String[] args)
        {
            // Enum.Parse accepts a member name, comma-separated names or a number; with no FLAGS
            // argument the value is 0, so IsShown hides every virtual item that has a flag.
            EnumObjectFlags flags = args.Length > 1 ? (EnumObjectFlags)Enum.Parse(typeof(EnumObjectFlags), args[1]) : 0;
            ShellFolder folder = new ShellFolder();
            folder.Flags = flags;
            // Each NAME descends one level; a NAME that matches no child leaves folder as it is,
            // and the next NAME is looked for in the same folder.
            for (Int32 i = 2; i < args.Length; i++)
            {
                foreach (ShellItem item in folder.ChildItems)
                {
                    if (System.IO.Path.GetFileName(item.ParsingName) == args[i])
                    {
                        folder = new ShellFolder(item);
                        folder.Flags = flags;
                        break;
                    }
                }
            }
            foreach (ShellItem item in folder.ChildItems)
                Console.WriteLine(item.bHasSubDirectory ? "{0} (has subfolders)" : "{0}", item.ParsingName);
        }
    }
}
