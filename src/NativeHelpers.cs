using System;
using System.Runtime.InteropServices;

namespace WinShell
{
    // Opaque handle types, as DECLARE_HANDLE makes them in the Windows headers
    public struct HWND__
    {
    }

    public struct HDC__
    {
    }

    // An ID list is read only by the shell that made it
    public struct _ITEMIDLIST
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 264)]
    unsafe public struct STRRET
    {
        public UInt32 uType;
        public Char* pOleStr;
    }

    // COM interfaces as their vtables: each method calls its slot, as p->Method() does in C++.
    // Only the slots that WinShell calls are declared.
    unsafe public struct IUnknown
    {
        private void** lpVtbl;

        public UInt32 AddRef()
        {
            fixed (IUnknown* p = &this)
                return ((delegate* unmanaged[Stdcall]<IUnknown*, UInt32>)lpVtbl[1])(p);
        }

        public UInt32 Release()
        {
            fixed (IUnknown* p = &this)
                return ((delegate* unmanaged[Stdcall]<IUnknown*, UInt32>)lpVtbl[2])(p);
        }
    }

    unsafe public struct IShellFolder
    {
        private void** lpVtbl;

        public Int32 EnumObjects(HWND__* hwnd, UInt32 grfFlags, IEnumIDList** ppenumIDList)
        {
            fixed (IShellFolder* p = &this)
                return ((delegate* unmanaged[Stdcall]<IShellFolder*, HWND__*, UInt32, IEnumIDList**, Int32>)lpVtbl[4])(p, hwnd, grfFlags, ppenumIDList);
        }

        public Int32 BindToObject(_ITEMIDLIST* pidl, void* pbc, Guid* riid, void** ppv)
        {
            fixed (IShellFolder* p = &this)
                return ((delegate* unmanaged[Stdcall]<IShellFolder*, _ITEMIDLIST*, void*, Guid*, void**, Int32>)lpVtbl[5])(p, pidl, pbc, riid, ppv);
        }

        public Int32 GetAttributesOf(UInt32 cidl, _ITEMIDLIST** apidl, UInt32* rgfInOut)
        {
            fixed (IShellFolder* p = &this)
                return ((delegate* unmanaged[Stdcall]<IShellFolder*, UInt32, _ITEMIDLIST**, UInt32*, Int32>)lpVtbl[9])(p, cidl, apidl, rgfInOut);
        }

        public Int32 GetDisplayNameOf(_ITEMIDLIST* pidl, UInt32 uFlags, STRRET* pName)
        {
            fixed (IShellFolder* p = &this)
                return ((delegate* unmanaged[Stdcall]<IShellFolder*, _ITEMIDLIST*, UInt32, STRRET*, Int32>)lpVtbl[11])(p, pidl, uFlags, pName);
        }
    }

    unsafe public struct IEnumIDList
    {
        private void** lpVtbl;

        public Int32 Next(UInt32 celt, _ITEMIDLIST** rgelt, UInt32* pceltFetched)
        {
            fixed (IEnumIDList* p = &this)
                return ((delegate* unmanaged[Stdcall]<IEnumIDList*, UInt32, _ITEMIDLIST**, UInt32*, Int32>)lpVtbl[3])(p, celt, rgelt, pceltFetched);
        }

        public Int32 Reset()
        {
            fixed (IEnumIDList* p = &this)
                return ((delegate* unmanaged[Stdcall]<IEnumIDList*, Int32>)lpVtbl[5])(p);
        }
    }

    // Nothing calls a library method yet; the handle only releases it through IUnknown
    public struct WS_IShellLibrary
    {
    }

    unsafe internal static class NativeHelpers
    {
        // The slots behind the handles are plain memory, so the managed heap serves them
        unsafe public static void* @new(UInt64 size)
        {
            return (void*)Marshal.AllocHGlobal((IntPtr)(Int64)size);
        }

        unsafe public static void delete(void* p)
        {
            Marshal.FreeHGlobal((IntPtr)p);
        }

        // Releases the interface that a handle's slot holds, if any, and frees the slot
        unsafe public static void ReleaseSlot(void* slot)
        {
            if (slot == null)
                return;
            IUnknown* pUnknown = *(IUnknown**)slot;
            if (pUnknown != null)
                pUnknown->Release();
            delete(slot);
        }

        [DllImport("ole32")]
        unsafe public static extern void CoTaskMemFree(void* pv);

        [DllImport("vcruntime140")]
        unsafe public static extern void _CxxThrowException(void* pExceptionObject, void* pThrowInfo);

        [DllImport("kernel32")]
        unsafe public static extern Int32 TerminateProcess(void* hProcess, UInt32 uExitCode);

        [DllImport("kernel32")]
        unsafe public static extern void* GetCurrentProcess();

        [DllImport("kernel32")]
        public static extern UInt32 SetThreadExecutionState(UInt32 esFlags);

        [DllImport("user32")]
        unsafe public static extern Int32 SystemParametersInfoW(UInt32 uiAction, UInt32 uiParam, void* pvParam, UInt32 fWinIni);

        [DllImport("user32")]
        unsafe public static extern HDC__* GetDC(HWND__* hWnd);

        [DllImport("user32")]
        unsafe public static extern Int32 ReleaseDC(HWND__* hWnd, HDC__* hDC);

        [DllImport("gdi32")]
        unsafe public static extern Int32 GetDeviceCaps(HDC__* hdc, Int32 index);

        [DllImport("shell32")]
        unsafe public static extern Int32 SHGetDesktopFolder(IShellFolder** ppshf);
    }
}

namespace WinShell.ATL
{
    // The 8-byte slots behind the handles, each holding one interface pointer
    internal struct ShellFolderSlot
    {
    }

    internal struct ShellLibrarySlot
    {
    }

    internal struct EnumIdListSlot
    {
    }
}
