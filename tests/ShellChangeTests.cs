/*
 * Checks, one case per row, which ShellChangeID and names ShellFolder._ShellWindowNotifyProc
 * raises for a notification ID and its two names. The rows show library files under the
 * application-data Libraries folder becoming MediaLibrary changes named under
 * ShellLibraryParsingName. The same names elsewhere keep the plain file or folder change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WinShell;
using Xunit;

namespace WinShell.Tests
{
    public class ShellChangeTests
    {
        private const String Libraries = "::{031E4825-7B94-4DC3-B131-E946B44C8DD5}";

        /// <summary>
        /// Each row is the ID, the two names given, then the expected change and its two names, or
        /// three nulls when nothing may be raised.
        /// </summary>
        public static IEnumerable<Object[]> Notifications()
        {
            String appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            String music = Path.Combine(appData, "Libraries", "Music.library-ms");
            String songs = Path.Combine(appData, "Libraries", "Songs.library-ms");
            // ID, names given, and the change raised with its names; no change for an unlisted ID
            yield return new Object[] { 0x1u, "/d/a", "/d/b", ShellChangeID.ShellChangeID_RenameFile, "/d/a", "/d/b" };
            yield return new Object[] { 0x2u, "/d/a", "", ShellChangeID.ShellChangeID_CreateFile, "/d/a", "" };
            yield return new Object[] { 0x2u, music, "", ShellChangeID.ShellChangeID_MediaLibraryAdd, Libraries + @"\Music.library-ms", "" };
            // A library file outside the application-data Libraries folder stays a plain
            // CreateFile with its name unchanged.
            yield return new Object[] { 0x2u, "/d/Music.library-ms", "", ShellChangeID.ShellChangeID_CreateFile, "/d/Music.library-ms", "" };
            yield return new Object[] { 0x4u, "/d/a", "", ShellChangeID.ShellChangeID_RemoveFile, "/d/a", "" };
            yield return new Object[] { 0x8u, "/d/a", "", ShellChangeID.ShellChangeID_CreateFolder, "/d/a", "" };
            yield return new Object[] { 0x10u, "/d/a", "", ShellChangeID.ShellChangeID_RemoveFolder, "/d/a", "" };
            yield return new Object[] { 0x10u, music, "", ShellChangeID.ShellChangeID_MediaLibraryRemove, Libraries + @"\Music.library-ms", "" };
            yield return new Object[] { 0x20u, "/media/cd", "", ShellChangeID.ShellChangeID_MediaInsert, "/media/cd", "" };
            yield return new Object[] { 0x40u, "/media/cd", "", ShellChangeID.ShellChangeID_MediaRemove, "/media/cd", "" };
            yield return new Object[] { 0x80u, "/mnt/d", "", ShellChangeID.ShellChangeID_DriveRemove, "/mnt/d", "" };
            yield return new Object[] { 0x100u, "/mnt/d", "", ShellChangeID.ShellChangeID_DriveAdd, "/mnt/d", "" };
            yield return new Object[] { 0x1000u, "/d", "", ShellChangeID.ShellChangeID_UpdateDir, "/d", "" };
            yield return new Object[] { 0x1000u, music, "", ShellChangeID.ShellChangeID_MediaLibraryUpdate, Libraries + @"\Music.library-ms", "" };
            yield return new Object[] { 0x20000u, "/d/a", "/d/b", ShellChangeID.ShellChangeID_RenameFolder, "/d/a", "/d/b" };
            // A rename becomes MediaLibraryRename only when both names are library files; with
            // only the first one, as in the next row, it stays RenameFolder with both names as
            // given.
            yield return new Object[] { 0x20000u, music, songs, ShellChangeID.ShellChangeID_MediaLibraryRename, Libraries + @"\Music.library-ms", Libraries + @"\Songs.library-ms" };
            yield return new Object[] { 0x20000u, music, "/d/b", ShellChangeID.ShellChangeID_RenameFolder, music, "/d/b" };
            // 0x3 combines the rename and create bits yet raises nothing, so a combined ID is not
            // split into its bits.
            yield return new Object[] { 0x3u, "/d/a", "/d/b", null, null, null };
        }

        [Theory]
        [MemberData(nameof(Notifications))]
        public void NotificationRaisesItsShellChange(UInt32 nID, String s1, String s2, ShellChangeID? id, String name1, String name2)
        {
            List<Object[]> raised = new List<Object[]>();
            ShellChangeEventHandler handler = (changeId, changeName1, changeName2) => raised.Add(new Object[] { changeId, changeName1, changeName2 });
            // ShellLibraryParsingName and ShellChange are static, so the handler is removed in
            // finally to keep it from counting events of other cases.
            ShellFolder.ShellLibraryParsingName = Libraries;
            ShellFolder.ShellChange += handler;
            try
            {
                ShellFolder._ShellWindowNotifyProc(nID, s1, s2);
            }
            finally
            {
                ShellFolder.ShellChange -= handler;
            }
            // Assert.Single also fails when more than one change was raised.
            if (id == null)
                Assert.Empty(raised);
            else
                Assert.Equal(new Object[] { id.Value, name1, name2 }, Assert.Single(raised));
        }
    }
}
