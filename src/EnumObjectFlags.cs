/*
 * Bit flags, each a distinct power of two, so any mix of them can be OR-ed into one value.
 */
using System;
using Microsoft.Win32.SafeHandles;

namespace WinShell
{
	[Flags]
	public enum EnumObjectFlags
	{
		EnumObject_ShowDeviceInMyComputer	= 0x01,
		EnumObject_ShowControlPanel			= 0x02,
		EnumObject_ShowNethood				= 0x04,
		EnumObject_ShowNetwork				= 0x08,
		EnumObject_ShowRecycle				= 0x10,
		EnumObject_ShowInternet				= 0x20
	}
}
