/*
 * A callback type that takes one change code and two name strings, plus the enum of those codes.
 */
using System;

namespace WinShell
{
	public delegate void ShellChangeEventHandler(ShellChangeID id, String Name1, String Name2);
	/// <summary>
	/// Plain sequential values from 0 to 14, not bit flags, so they cannot be combined.
	/// </summary>
	public enum ShellChangeID
	{
	    ShellChangeID_RenameFolder = 0,
	    ShellChangeID_CreateFolder = 1,
	    ShellChangeID_RemoveFolder = 2,
	    ShellChangeID_RenameFile = 3,
	    ShellChangeID_CreateFile = 4,
	    ShellChangeID_RemoveFile = 5,
	    ShellChangeID_DriveAdd = 6,
	    ShellChangeID_DriveRemove = 7,
	    ShellChangeID_MediaInsert = 8,
	    ShellChangeID_MediaRemove = 9,
	    ShellChangeID_UpdateDir = 10,
	    ShellChangeID_MediaLibraryAdd = 11,
	    ShellChangeID_MediaLibraryRemove = 12,
	    ShellChangeID_MediaLibraryRename = 13,
	    ShellChangeID_MediaLibraryUpdate = 14
	}
}
