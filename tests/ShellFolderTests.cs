/*
 * Builds a temporary directory for each test, since xUnit creates a new instance per test, points
 * WINSHELL_DESKTOP at it and browses it through ShellFolder; Dispose deletes it. Folders named
 * with a parsing name stand for Recycle Bin, Control Panel and Computer, and one named Device sits
 * under Computer. The tests check which children show under which flags, bHasSubDirectory, Reset,
 * a missing desktop, and that handles give back each reference once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using WinShell;
using Xunit;

namespace WinShell.Tests
{
    // The shell32 stand-in browses the directory that WINSHELL_DESKTOP names
    public class ShellFolderTests : IDisposable
    {
        private const String Computer = "::{20D04FE0-3AEA-1069-A2D8-08002B30309D}";
        private const String Recycle = "::{645FF040-5081-101B-9F08-00AA002F954E}";
        private const String ControlPanel = "::{21EC2020-3AEA-1069-A2DD-08002B30309D}";
        private const String Device = "::{2227A280-3AEA-1069-A2DE-08002B30309D}";

        private readonly String _Desktop = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        [DllImport("shell32")]
        unsafe private static extern Int32 SHGetDesktopFolder(IShellFolder** ppshf);

        public ShellFolderTests()
        {
            // Directory.CreateDirectory also creates the parents, so "Dir1/Sub" makes Dir1 with
            // one subfolder, and Computer gets C and Device.
            foreach (String folder in new[] { "Dir1/Sub", "Dir2", "x.zip/Sub", Recycle, ControlPanel, Computer + "/C", Computer + "/" + Device })
                Directory.CreateDirectory(Path.Combine(_Desktop, folder));
            File.WriteAllText(Path.Combine(_Desktop, "a.txt"), "");
            // The variable is process-wide; the constructor sets it again for every test, so
            // AMissingDesktopHasNoItems changing it reaches no later test.
            Environment.SetEnvironmentVariable("WINSHELL_DESKTOP", _Desktop);
        }

        public void Dispose()
        {
            Directory.Delete(_Desktop, true);
        }

        /// <summary>
        /// Keys each child by its last path component; Dictionary.Add throws if two children share
        /// one.
        /// </summary>
        private static Dictionary<String, ShellItem> Children(ShellFolder folder)
        {
            Dictionary<String, ShellItem> children = new Dictionary<String, ShellItem>();
            foreach (ShellItem item in folder.ChildItems)
                children.Add(Path.GetFileName(item.ParsingName), item);
            return children;
        }

        /// <summary>
        /// Ordinal order puts parsing names first, as ':' (0x3A) sorts before any letter, and upper
        /// case before lower, so Dir2 comes before a.txt.
        /// </summary>
        private static IEnumerable<String> Names(ShellFolder folder)
        {
            return Children(folder).Keys.OrderBy(name => name, StringComparer.Ordinal);
        }

        [Fact]
        public void BrowsesTheDesktopAndItsFolders()
        {
            ShellFolder desktop = new ShellFolder();
            Dictionary<String, ShellItem> children = Children(desktop);
            // Before any Flags are set, Recycle Bin and Control Panel stay hidden while Computer,
            // having no flag, shows.
            Assert.Equal(new[] { Computer, "Dir1", "Dir2", "a.txt", "x.zip" }, Names(desktop));
            Assert.True(children["Dir1"].bHasSubDirectory);
            Assert.False(children["Dir2"].bHasSubDirectory);
            Assert.False(children["x.zip"].bHasSubDirectory);
            Assert.Equal(new[] { "Sub" }, Names(new ShellFolder(children["Dir1"])));

            // Changing Flags on the same ShellFolder changes what the next enumeration of
            // ChildItems returns.
            desktop.Flags = EnumObjectFlags.EnumObject_ShowRecycle | EnumObjectFlags.EnumObject_ShowControlPanel;
            Assert.Equal(new[] { Computer, ControlPanel, Recycle, "Dir1", "Dir2", "a.txt", "x.zip" }, Names(desktop));
        }

        [Fact]
        public void DevicesUnderComputerShowOnlyWithTheirFlag()
        {
            ShellFolder computer = new ShellFolder(Children(new ShellFolder())[Computer]);
            Assert.Equal(new[] { "C" }, Names(computer));
            computer.Flags = EnumObjectFlags.EnumObject_ShowDeviceInMyComputer;
            Assert.Equal(new[] { Device, "C" }, Names(computer));
        }

        [Fact]
        public void ResetEnumeratesAgain()
        {
            IEnumerator items = new ShellFolder().ChildItems.GetEnumerator();
            while (items.MoveNext())
            {
            }
            items.Reset();
            Assert.True(items.MoveNext());
        }

        [Fact]
        public void AMissingDesktopHasNoItems()
        {
            Environment.SetEnvironmentVariable("WINSHELL_DESKTOP", Path.Combine(_Desktop, "missing"));
            Assert.Empty(Children(new ShellFolder()));
        }

        [Fact]
        unsafe public void HandlesReleaseTheirObjectOnce()
        {
            // The folder and list handles each hold the one reference their call returned, so the
            // first AddRef on each gives 2, and the third folder reference is the one the mutex is
            // given. Disposing twice takes the list to 1 and the folder to 1, so the final
            // Releases reach 0 only if each owner released exactly once; the empty
            // ShellLibraryHandle must release nothing.
            ShellFolderHandle folder = new ShellFolderHandle();
            SHGetDesktopFolder(folder.op_AddressOf());
            IShellFolder* pFolder = folder.op_Implicit();
            EnumIdListHandle list = new EnumIdListHandle();
            pFolder->EnumObjects(null, 0x60u, list.op_AddressOf());
            IUnknown* pList = (IUnknown*)list.op_Implicit();
            IUnknown* pFolderObject = (IUnknown*)pFolder;
            Assert.Equal(2u, pList->AddRef());
            Assert.Equal(2u, pFolderObject->AddRef());
            Assert.Equal(3u, pFolderObject->AddRef());
            DriveMutexAutoRelease mutex = new DriveMutexAutoRelease(pFolderObject);

            // The handle that held one reference of each gave back exactly that one
            foreach (IDisposable handle in new IDisposable[] { folder, list, mutex, new ShellLibraryHandle() })
            {
                handle.Dispose();
                handle.Dispose();
            }
            Assert.Equal(0u, pList->Release());
            Assert.Equal(0u, pFolderObject->Release());
        }
    }
}
