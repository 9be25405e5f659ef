/*
 * Wraps Windows shell and Win32 calls for managed code. Native COM interface pointers sit in
 * 8-byte heap slots held by small handle classes. ShellFolder, ShellItems, ShellItemEnum and
 * ShellItem build on those handles to walk the shell namespace from the desktop down; each item
 * keeps its parent folder, its child ID list, its attributes and its parsing name. Every
 * IDisposable here follows one pattern: Dispose() calls Dispose(true), then suppresses
 * finalization, and only the disposing branch touches other managed objects. Static helpers show a
 * message box through RunDLL32, end the process at once, set sleep and screen-saver behaviour,
 * read screen DPI, and turn shell change notifications into ShellChange events.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace WinShell
{
    public partial class DriveMutexAutoRelease : IDisposable
    {
        /// <summary>
        /// The interface pointer that Release acts on when this object is disposed.
        /// </summary>
        unsafe private IUnknown* pIUnknown;

        private void OnDispose()
        {
            Release();
        }

        /// <summary>
        /// Stores p as given and adds no reference of its own; disposing later hands it to Release.
        /// </summary>
        unsafe public DriveMutexAutoRelease(IUnknown* p)
        {
            pIUnknown = p;
        }

        /// <summary>
        /// Only an explicit Dispose releases the pointer; with disposing false this method does
        /// nothing.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                Release();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Declares no members, so it holds and releases nothing.
    /// </summary>
    public class DriveMutex
    {
   
    }
 
    public class ShellHelper
    {
        // No state because static

        public static void ShowMessageInExternalProcess(String Caption, String Body)
        {
            System.Diagnostics.Process process = new System.Diagnostics.Process();
            // Running RunDLL32 as a separate process puts the message box there, and this method
            // returns as soon as the process starts, without waiting for the box to close.
            process.StartInfo.FileName = @"RunDLL32.exe";

            // WinShell.dll is in the directory of the executing process
            String dllPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName), "WinShell.dll");

            // Example: Caption "Hi" and Body "Done" give the arguments
            // "<dir>\WinShell.dll",ShowMessage Hi%%Done. String.Format treats % as plain text, so
            // %% reaches ShowMessage unchanged. The quotes keep a directory path with spaces
            // together as one argument.
            process.StartInfo.Arguments = @"""" + dllPath + @""",ShowMessage " + String.Format("{0}%%{1}", Caption, Body);
            process.Start();
            // Closes only this side's handle to the process; the message box stays up
            process.Dispose();
        }

        // The entry that RunDLL32 calls with the rest of its command line, "Caption%%Body"
        public static void ShowMessage(String CommandLine)
        {
            // Example: "Hi%%Done" gives marker 2, so the body is Substring(4) = "Done" and the
            // caption is Substring(0, 2) = "Hi". Only the first "%%" splits; any later ones stay
            // in the body. With no "%%" at all, marker is -1 and Substring(0, -1) throws
            // ArgumentOutOfRangeException.
            Int32 marker = CommandLine.IndexOf("%%");
            // MessageBox.Show takes the text first and the caption second, which is why the part
            // after the marker comes first.
            System.Windows.Forms.MessageBox.Show(CommandLine.Substring(marker + 2), CommandLine.Substring(0, marker));
        }

        unsafe static public void ThrowUnexpectedException()
        {
            // An attached debugger stops here first, so the managed call stack can still be
            // inspected before the native throw takes over.
            if (System.Diagnostics.Debugger.IsAttached)
                System.Diagnostics.Debugger.Break();
            // Do C++ throw
            NativeHelpers._CxxThrowException(null, null);
        }

        unsafe public static void FastExitProcess(int uExitCode)
        {
            // TerminateProcess on the current-process pseudo-handle ends the process at once, so
            // no finally blocks, finalizers or Dispose calls run. The cast reinterprets a negative
            // code: -1 becomes 0xFFFFFFFF.
            NativeHelpers.TerminateProcess(NativeHelpers.GetCurrentProcess(), (uint)uExitCode);
        }
    }

    // Smart pointer class for IShellFolder
    public partial class ShellFolderHandle : IDisposable
    {
        /// <summary>
        /// Heap slot holding one IShellFolder pointer; the slot is allocated by and belongs to this
        /// handle.
        /// </summary>
        unsafe private ATL.ShellFolderSlot* p;

        unsafe public ShellFolderHandle()
        {
            // Eight bytes hold one 64-bit pointer. Zeroing them makes an empty handle read back as
            // a null interface pointer until something fills the slot.
            p = (ATL.ShellFolderSlot*)NativeHelpers.@new(8ul);
            if (p != null)
                *((Int64*)p) = 0;
        }

        [System.Runtime.CompilerServices.SpecialName]
        // We need implicit operator to access the 'p'
        unsafe public IShellFolder* op_Implicit()
        {
            // Reads whatever pointer is in the slot right now and adds no reference, so the result
            // is only usable while this handle still holds it.
            return (IShellFolder*)*((Int64*)p);
        }
        [System.Runtime.CompilerServices.SpecialName]
        unsafe public IShellFolder** op_AddressOf()
        {
            // Returns the slot's own address, so an out-parameter API such as SHGetDesktopFolder
            // or BindToObject can write the interface pointer straight into it.
            return (IShellFolder**)p;
        }
        [System.Runtime.CompilerServices.SpecialName]
        unsafe public IShellFolder* op_MemberSelection()
        {
            return (IShellFolder*)*((Int64*)p);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // An explicit Dispose calls ReleaseOnDispose, while the finalizer path, with disposing
            // false, calls ReleaseOnFinalize instead.
            if (disposing)
            {
                ReleaseOnDispose();
            }
            else
            {
                ReleaseOnFinalize();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    // Smart pointer class for IShellLibrary
    public partial class ShellLibraryHandle : IDisposable
    {
        /// <summary>
        /// Same 8-byte slot layout as ShellFolderHandle, here for a WS_IShellLibrary pointer.
        /// Without an address-of accessor, the slot cannot be handed out as an out parameter
        /// through this class.
        /// </summary>
        unsafe private ATL.ShellLibrarySlot* p;

        unsafe public ShellLibraryHandle()
        {
            p = (ATL.ShellLibrarySlot*)NativeHelpers.@new(8ul);
            if (p != null)
                *((Int64*)p) = 0;
        }

        [System.Runtime.CompilerServices.SpecialName]
        // We need implicit operator to access the 'p'
        unsafe public WS_IShellLibrary* op_Implicit()
        {
            return (WS_IShellLibrary*)*((Int64*)p);
        }
        [System.Runtime.CompilerServices.SpecialName]
        unsafe public WS_IShellLibrary* op_MemberSelection()
        {
            return (WS_IShellLibrary*)*((Int64*)p);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Same split as ShellFolderHandle: ReleaseOnDispose when disposing, ReleaseOnFinalize
            // otherwise.
            if (disposing)
            {
                ReleaseOnDispose();
            }
            else
            {
                ReleaseOnFinalize();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// One child of a shell folder. It owns its relative ID list and holds its parent folder
    /// through its own ShellFolderHandle.
    /// </summary>
    public class ShellItem : IDisposable
    {
        /// <summary>
        /// Static, so the lock and the bitmap cache are shared by every ShellItem in the process
        /// rather than kept per item.
        /// </summary>
        readonly private static System.Threading.ReaderWriterLock rw = new System.Threading.ReaderWriterLock();
        readonly private static System.Collections.Generic.Dictionary<String,System.Windows.Media.Imaging.BitmapSource> BitmapDictionary = new System.Collections.Generic.Dictionary<String, System.Windows.Media.Imaging.BitmapSource>();

        private readonly ShellFolderHandle _ShellFolder = null;
        
        unsafe private _ITEMIDLIST* _pId = null;
        private String _TypeName = "";
        private String _DisplayName = "";
        private String _ParsingName = "";
        private String _Size = "";
        private String _DateModified = "";
        /// <summary>
        /// Stays 0 when GetAttributesOf fails, which makes every attribute test on this item read
        /// false.
        /// </summary>
        private UInt32 _rgfInOut = 0;
        private System.Windows.Media.Imaging.BitmapSource _BitmapSource = null;        

        readonly private ShellLibraryHandle _WS_ShellLibrary = null;
        public Boolean bIsForceAsDirectory = false;

        unsafe private void Release()
        {
            // Release sets _pId to null after freeing it, so a later call from Dispose or the
            // finalizer frees nothing a second time.
            if (_pId != null)
            {
                NativeHelpers.CoTaskMemFree(_pId);
                _pId = null;
            }
        }

        private void OnDispose()
        {
            Release();
        }

        // Owns pId, the child ID list that the enumerator of pParentFolder handed out
        unsafe internal ShellItem(IShellFolder* pParentFolder, _ITEMIDLIST* pId)
        {
            // Keeps the parent folder in a handle owned by this item. ParentFolder reads it back
            // when ShellFolder(ShellItem) binds to this item.
            _ShellFolder = new ShellFolderHandle(pParentFolder);
            _WS_ShellLibrary = new ShellLibraryHandle();
            _pId = pId;

            // SFGAO_FOLDER | SFGAO_FILESYSTEM | SFGAO_HASSUBFOLDER
            UInt32 rgfInOut = 0xE0000000u;
            // rgfInOut is in/out: it asks for those three flags and comes back with only the ones
            // that apply. 0 is S_OK; on any other result _rgfInOut keeps 0.
            if (pParentFolder->GetAttributesOf(1u, &pId, &rgfInOut) == 0)
                _rgfInOut = rgfInOut;

            STRRET name;
            // SHGDN_FORPARSING, answered as STRRET_WSTR
            if (pParentFolder->GetDisplayNameOf(pId, 0x8000u, &name) == 0 && name.uType == 0)
            {
                // With STRRET_WSTR, pOleStr comes from the COM task allocator, so it is copied
                // into a managed string and then freed. For any other uType nothing is freed and
                // _ParsingName stays empty.
                _ParsingName = new String(name.pOleStr);
                NativeHelpers.CoTaskMemFree(name.pOleStr);
            }
        }

        ~ShellItem()
        {
            // Passes false, so the finalizer takes the branch that frees only the native ID list.
            Dispose(false);
        }

        unsafe internal IShellFolder* ParentFolder
        {
            get { return _ShellFolder.op_Implicit(); }
        }

        internal String ParsingName
        {
            get { return _ParsingName; }
        }

        internal UInt32 Attributes
        {
            get { return _rgfInOut; }
        }

        unsafe public _ITEMIDLIST* IdList
        {
            get { return _pId; }
        }

        public Boolean bHasSubDirectory
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // A name ending in .zip, in any case, returns false before the attribute bit is
                // read. Otherwise bit 31 decides: 0xA0000000 >> 31 is 1, so true; 0x20000000 >> 31
                // is 0, so false.
                if (_ParsingName.EndsWith(".zip", StringComparison.CurrentCultureIgnoreCase))
                    return false;

                // SFGAO_HASSUBFOLDER
                if (((_rgfInOut >> 31) & 0x1) != 0)
                    return true;
                else
                    return false;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // The nested finally blocks make each release run even if an earlier one throws.
                // The order is the ID list, then the library handle, then the folder handle.
                try
                {
                    Release();
                }
                finally
                {
                    try
                    {
                        _WS_ShellLibrary.Dispose();
                    }
                    finally
                    {
                        _ShellFolder.Dispose();
                    }
                }
            }
            else
            {
                // The finalizer frees only the native memory. The two handles are other managed
                // objects, and their own cleanup may already have run by this point.
                Release();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    // Smart pointer class for IEnumIDList interface
    public partial class EnumIdListHandle : IDisposable
    {
        /// <summary>
        /// Same 8-byte slot layout as ShellFolderHandle, here for an IEnumIDList pointer.
        /// </summary>
        unsafe private ATL.EnumIdListSlot* p;

        unsafe public EnumIdListHandle()
        {
            p = (ATL.EnumIdListSlot*)NativeHelpers.@new(8ul);
            if (p != null)
                *((Int64*)p) = 0;
        }

        [System.Runtime.CompilerServices.SpecialName]
        // We need implicit operator to access the 'p'
        unsafe public IEnumIDList* op_Implicit()
        {
            return (IEnumIDList*)*((Int64*)p);
        }
        [System.Runtime.CompilerServices.SpecialName]
        unsafe public IEnumIDList* op_MemberSelection()
        {
            return (IEnumIDList*)*((Int64*)p);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                ReleaseOnDispose();
            }
            else
            {
                ReleaseOnFinalize();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public partial class ShellItemEnum : System.Collections.IEnumerator, IDisposable
    {
        private EnumObjectFlags _enumObjectFlags = 0;
 
        private readonly ShellFolderHandle _ShellFolder = null;
        private readonly EnumIdListHandle _EnumIDList = null;

        private ShellItem _ShellItem = null;
        private ShellItem _ParentItem = null;

        private int _bHasNext = -1;

        private void OnDispose()
        { 
        }

        private void OnFinalize()
        {
        }
        
        /// <summary>
        /// Returns whatever ShellItem is stored in _ShellItem, which is null until one is set.
        /// </summary>
        public virtual Object Current
        {
            get { return _ShellItem; }
        }
        public EnumObjectFlags Flags
        {
            get { return _enumObjectFlags; }
            set { _enumObjectFlags = value; }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Releases the enumerator handle before the folder handle; the finally still runs the
            // folder release if the first one throws. With disposing false nothing is released
            // here.
            if (disposing)
            {
                try
                {
                    _EnumIDList.Dispose();
                }
                finally
                {
                    _ShellFolder.Dispose();
                }
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public partial class ShellItems : System.Collections.IEnumerable, IDisposable
    {
        private EnumObjectFlags _enumObjectFlags = 0;

        private readonly ShellFolderHandle _ShellFolder = null;

        private ShellItem _CurrentItem = null;

        private void OnDispose()
        {
        }

        private void OnFinalize()
        {
        }

        public EnumObjectFlags Flags
        {
            get { return _enumObjectFlags; }
            set { _enumObjectFlags = value; }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // Only the folder handle is released; _CurrentItem is not disposed by this method.
                _ShellFolder.Dispose();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    // Smart pointer class for ShellFolder
    public class ShellFolder : IDisposable
    {
        private EnumObjectFlags _enumObjectFlags = 0;

        private readonly ShellFolderHandle _ShellFolder = null;

        private ShellItems _ChildItems = null;
        private ShellItem _CurrentItem = null;

        /// <summary>
        /// Static, so the window handle and the registration value are shared by all ShellFolder
        /// instances.
        /// </summary>
        unsafe public static HWND__* hwnd = null;
        public static UInt32 ulSHChangeNotifyRegister = 0;

        /// <summary>
        /// Static event with a single subscriber list for the whole process, raised only from
        /// _ShellWindowNotifyProc.
        /// </summary>
        public static event ShellChangeEventHandler ShellChange;

        public static String ShellLibraryParsingName = null;

        // The desktop, the root of the shell namespace
        unsafe public ShellFolder()
        {
            _ShellFolder = new ShellFolderHandle();
            // SHGetDesktopFolder writes the desktop's IShellFolder into the slot. The child list
            // is then built over it with a null parent item, since the desktop has no ShellItem of
            // its own.
            NativeHelpers.SHGetDesktopFolder(_ShellFolder.op_AddressOf());
            _ChildItems = new ShellItems(_ShellFolder.op_Implicit(), null);
        }

        // The folder of an item that another folder's ChildItems gave
        unsafe public ShellFolder(ShellItem item)
        {
            _ShellFolder = new ShellFolderHandle();
            // This IID makes BindToObject return an IShellFolder, which it writes into the new
            // handle's slot through op_AddressOf.
            Guid IID_IShellFolder = new Guid("000214E6-0000-0000-C000-000000000046");
            item.ParentFolder->BindToObject(item.IdList, null, &IID_IShellFolder, (void**)_ShellFolder.op_AddressOf());
            // The item is kept only as a reference; Dispose releases this folder's handle, not the
            // item.
            _CurrentItem = item;
            _ChildItems = new ShellItems(_ShellFolder.op_Implicit(), item);
        }

        /// <summary>
        /// Maps SHCNE event IDs to ShellChangeID values and raises ShellChange with the two paths.
        /// An ID not listed falls through the switch and raises nothing, and nothing is raised when
        /// there are no subscribers.
        /// </summary>
        public static void _ShellWindowNotifyProc(UInt32 nID, String s1, String s2)
        {
            switch (nID)
            {
                case 1: // SHCNE_RENAMEITEM
                    if (ShellChange != null)
                        ShellChange(ShellChangeID.ShellChangeID_RenameFile, s1, s2);
                    break;

                case 2: // SHCNE_CREATE
                    // Check for .library-ms
                    if (s1.StartsWith(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), StringComparison.CurrentCultureIgnoreCase) &&
                          s1.EndsWith(".library-ms", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // Example: a path under the ApplicationData folder ending in
                        // Music.library-ms becomes "Music.library-ms". With
                        // ShellLibraryParsingName "Lib" it then becomes "Lib\Music.library-ms". In
                        // these library branches, a null s1 makes StartsWith throw
                        // NullReferenceException.
                        s1 = System.IO.Path.GetFileName(s1);
                        // If ShellLibraryParsingName is still null, it counts as empty and the
                        // result starts with a backslash.
                        s1 = ShellLibraryParsingName + @"\" + s1;

                        if (ShellChange != null)
                            ShellChange(ShellChangeID.ShellChangeID_MediaLibraryAdd, s1, s2);
                    }
                    else
                    {
                        if (ShellChange != null)
                            ShellChange(ShellChangeID.ShellChangeID_CreateFile, s1, s2);
                    }
                    break;

                case 4: // SHCNE_DELETE
                    if (ShellChange != null)
                        ShellChange(ShellChangeID.ShellChangeID_RemoveFile, s1, s2);
                    break;

                case 8: // SHCNE_MKDIR
                    if (ShellChange != null)
                        ShellChange(ShellChangeID.ShellChangeID_CreateFolder, s1, s2);
                    break;

                case 0x10: // SHCNE_RMDIR
                    // Check for .library-ms
                    if (s1.StartsWith(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), StringComparison.CurrentCultureIgnoreCase) &&
                          s1.EndsWith(".library-ms", StringComparison.CurrentCultureIgnoreCase))
                    {
                        s1 = System.IO.Path.GetFileName(s1);
                        s1 = ShellLibraryParsingName + @"\" + s1;

                        if (ShellChange != null)
                            ShellChange(ShellChangeID.ShellChangeID_MediaLibraryRemove, s1, s2);
                    }
                    else
                    {
                        if (ShellChange != null)
                            ShellChange(ShellChangeID.ShellChangeID_RemoveFolder, s1, s2);
                    }
                    break;

                case 0x00000020: // SHCNE_MEDIAINSERTED
                    if (ShellChange != null)
                        ShellChange(ShellChangeID.ShellChangeID_MediaInsert, s1, s2);
                    break;

                case 0x00000040: // SHCNE_MEDIAREMOVED
                    // Storage media was removed from a drive.
                    if (ShellChange != null)
                        ShellChange(ShellChangeID.ShellChangeID_MediaRemove, s1, s2);
                    break;

                case 0x00000080: // SHCNE_DRIVEREMOVED
                    // Nonremovable drive was removed. 
                    if (ShellChange != null)
                        ShellChange(ShellChangeID.ShellChangeID_DriveRemove, s1, s2);
                    break;

                case 0x00000100: // SHCNE_DRIVEADD
                    // Nonremovable drive was added.
                    if (ShellChange != null)
                        ShellChange(ShellChangeID.ShellChangeID_DriveAdd, s1, s2);
                    break;

               // Uses the same library test and path rewrite as SHCNE_CREATE and SHCNE_RMDIR, but
               // raises the library-update ID.
               case 0x00001000: // SHCNE_UPDATEDIR
                    // The contents of the specified directory changed. 
                    
                    // Check for .library-ms
                    if (s1.StartsWith(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), StringComparison.CurrentCultureIgnoreCase) &&
                          s1.EndsWith(".library-ms", StringComparison.CurrentCultureIgnoreCase))
                    {
                        s1 = System.IO.Path.GetFileName(s1);
                        s1 = ShellLibraryParsingName + @"\" + s1;

                        if (ShellChange != null)
                            ShellChange(ShellChangeID.ShellChangeID_MediaLibraryUpdate, s1, s2);
                    }
                   else
                    {
                        if (ShellChange != null)
                            ShellChange(ShellChangeID.ShellChangeID_UpdateDir, s1, s2);
                    }
                    break;

                case 0x00020000: // SHCNE_RENAMEFOLDER
                    // The name of a folder has been changed. 
                    
                    // Check for .library-ms
                    if (s1.StartsWith(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), StringComparison.CurrentCultureIgnoreCase) &&
                            s2.StartsWith(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), StringComparison.CurrentCultureIgnoreCase) &&
                            s1.EndsWith(".library-ms", StringComparison.CurrentCultureIgnoreCase) &&
                            s2.EndsWith(".library-ms", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // Both paths must be .library-ms files under ApplicationData. If only one
                        // is, the event goes out as a plain folder rename with both paths
                        // unchanged.
                        s1 = System.IO.Path.GetFileName(s1);
                        s1 = ShellLibraryParsingName + @"\" + s1;

                        s2 = System.IO.Path.GetFileName(s2);
                        s2 = ShellLibraryParsingName + @"\" + s2;

                        if (ShellChange != null)
                            ShellChange(ShellChangeID.ShellChangeID_MediaLibraryRename, s1, s2);
                    }
                    else
                    {
                        if (ShellChange != null)
                            ShellChange(ShellChangeID.ShellChangeID_RenameFolder, s1, s2);
                    }
                    break;
            }
        }

        private void OnDispose()
        {
        }

        private void OnFinalize()
        {
        }

        public ShellItems ChildItems
        {
            get { return _ChildItems; }
        }

        public ShellItem CurrentItem
        {
            get { return _CurrentItem; }
        }

        public EnumObjectFlags Flags
        {
            get { return _enumObjectFlags; }
            set 
            { 
                _enumObjectFlags = value;
                // Keeps ChildItems' Flags equal to this folder's, so setting Flags on the folder
                // is enough.
                _ChildItems.Flags = value;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // Only the folder handle is released here; ChildItems and CurrentItem are not
                // disposed by this method.
                _ShellFolder.Dispose();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public partial class PowerManagement : IDisposable
    {
        /// <summary>
        /// Static field, so one value is shared by the whole process.
        /// </summary>
        public static Boolean IsDisableHibernating = false;

        /// <summary>
        /// Private constructor: no instance can be created outside the class, so its public members
        /// are reached through static calls.
        /// </summary>
        private PowerManagement()
        {
        }

        private void OnDispose()
        {       
        }

        public static void StartPowerManagement([MarshalAs(UnmanagedType.U1)] bool bIsDiableStanby, [MarshalAs(UnmanagedType.U1)] bool bIsDiableHibernating)
        {
            // Applies standby first, then hibernation; each setter takes a disable flag.
            SetStandBy(bIsDiableStanby);
            SetHibernating(bIsDiableHibernating);
        }

        public static void EndPowerManagement()
        {
            // Passing false to both undoes StartPowerManagement. SetThreadExecutionState state
            // belongs to the calling thread, so this clears only what was set from the same
            // thread.
            SetStandBy(false);
            SetHibernating(false);
        }

        unsafe static private void SetStandBy([MarshalAs(UnmanagedType.U1)] bool bIsDisableStandBy)
        {
            // If the function succeeds, the return value is the previous thread execution state. 
            // If the function fails, the return value is NULL. To get extended error information, call GetLastError.            
            if (bIsDisableStandBy)
            {
                // Minor >= 0 always holds, so any major version 6 or higher takes this branch. For
                // example, 6.1 goes here and 5.1 takes the older branch.
                if (Environment.OSVersion.Version.Major >= 6 &&
                        Environment.OSVersion.Version.Minor >= 0)
                {
                    // Windows Vista 
                    // The caller is performing an activity that requires the display to be on, and it is possible to send presentation or projector requests.
                    // By setting ES_AWAYMODE_REQUIRED | ES_DISPLAY_REQUIRED | ES_SYSTEM_REQUIRED | ES_CONTINUOUS
                    NativeHelpers.SetThreadExecutionState(0x80000043u);
                }
                else
                {
                    // Older operating systems
                    // By setting ES_SYSTEM_REQUIRED | ES_CONTINUOUS
                     NativeHelpers.SetThreadExecutionState(0x80000001u);
                }
            }
            else // Blank execution state: ES_CONTINUOUS
                NativeHelpers.SetThreadExecutionState(0x80000000u);
        }

        /// <summary>
        /// uiParam 0 turns the screen saver off and 1 turns it on. With fWinIni 0 the change is
        /// neither written to the user profile nor broadcast, so it is not kept across sessions.
        /// </summary>
        unsafe static private void SetScreenSaver([MarshalAs(UnmanagedType.U1)] bool bIsDisableScreenSaver)
        {
            // 17 = SPI_SETSCREENSAVEACTIVE
            if (bIsDisableScreenSaver)
                NativeHelpers.SystemParametersInfoW(17u, 0u, null, 0u);
            else
                NativeHelpers.SystemParametersInfoW(17u, 1u, null, 0u);
        }

        /// <summary>
        /// PowerManagement holds nothing of its own, so neither path has anything to release.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public class DPIManagement
    {
        unsafe public static int GetDPIX()
        {
            // GetDC(null) returns the device context of the whole screen, and it must be handed
            // back with ReleaseDC; that is why DPIX is saved before returning. Typical values are
            // 96 at 100% scaling and 144 at 150%.
            HDC__* dc = NativeHelpers.GetDC(null);
            int DPIX = NativeHelpers.GetDeviceCaps(dc, 88); // LOGPIXELSX
            NativeHelpers.ReleaseDC(null, dc);
            return DPIX;
        }

        unsafe public static int GetDPIY()
        {
            // Same steps as GetDPIX, but reads the vertical axis through LOGPIXELSY (90).
            HDC__* dc = NativeHelpers.GetDC(null);
            int DPIY = NativeHelpers.GetDeviceCaps(dc, 90); // LOGPIXELSY
            NativeHelpers.ReleaseDC(null, dc);
            return DPIY;
        }
    }
    /// <summary>
    /// Declares no members.
    /// </summary>
    public class CrashDumpHelper
    {
    }
}
