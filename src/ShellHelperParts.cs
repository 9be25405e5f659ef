/*
 * Supplies the release, enumeration and filtering members of WinShell's partial classes. Each
 * handle keeps in p a slot holding one interface pointer; ReleaseOnDispose hands it to
 * NativeHelpers.ReleaseSlot, which releases a non-null interface and frees the slot, then nulls p,
 * and ReleaseOnFinalize does the same. ShellItems creates a ShellItemEnum for each GetEnumerator
 * call, which lists the folders and non-folders of the shell folder and skips the virtual items
 * whose EnumObjectFlags bit is off.
 */
using System;
using System.Collections.Generic;

namespace WinShell
{
    public partial class DriveMutexAutoRelease
    {
        unsafe private void Release()
        {
            // Nulling the pointer after Release makes a second call do nothing, so the reference
            // is given back once.
            if (pIUnknown != null)
            {
                pIUnknown->Release();
                pIUnknown = null;
            }
        }
    }

    public partial class ShellFolderHandle
    {
        // Takes a reference of its own, so every owner of a handle releases only what it added
        unsafe internal ShellFolderHandle(IShellFolder* pShellFolder) : this()
        {
            // A null folder is stored without AddRef; the added reference is the one
            // ReleaseOnDispose later gives back.
            if (pShellFolder != null)
                ((IUnknown*)pShellFolder)->AddRef();
            *op_AddressOf() = pShellFolder;
        }

        ~ShellFolderHandle()
        {
            Dispose(false);
        }

        // The slot is gone afterwards, so a second Dispose releases nothing
        unsafe private void ReleaseOnDispose()
        {
            NativeHelpers.ReleaseSlot(p);
            p = null;
        }

        private void ReleaseOnFinalize()
        {
            ReleaseOnDispose();
        }
    }

    public partial class ShellLibraryHandle
    {
        ~ShellLibraryHandle()
        {
            Dispose(false);
        }

        unsafe private void ReleaseOnDispose()
        {
            NativeHelpers.ReleaseSlot(p);
            p = null;
        }

        private void ReleaseOnFinalize()
        {
            ReleaseOnDispose();
        }
    }

    public partial class EnumIdListHandle
    {
        ~EnumIdListHandle()
        {
            Dispose(false);
        }

        /// <summary>
        /// Returns the slot itself, so EnumObjects writes the new enumerator straight into the
        /// handle.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        unsafe public IEnumIDList** op_AddressOf()
        {
            return (IEnumIDList**)p;
        }

        unsafe private void ReleaseOnDispose()
        {
            NativeHelpers.ReleaseSlot(p);
            p = null;
        }

        private void ReleaseOnFinalize()
        {
            ReleaseOnDispose();
        }
    }

    public partial class ShellItemEnum
    {
        /// <summary>
        /// Parsing name of Computer; a parent with this name makes IsShown apply the device flag.
        /// </summary>
        private const String _ComputerParsingName = "::{20D04FE0-3AEA-1069-A2D8-08002B30309D}";

        // Virtual items that stay hidden while their flag is off
        readonly private static Dictionary<String, EnumObjectFlags> _ItemFlags = new Dictionary<String, EnumObjectFlags>(StringComparer.OrdinalIgnoreCase)
        {
            { "::{21EC2020-3AEA-1069-A2DD-08002B30309D}", EnumObjectFlags.EnumObject_ShowControlPanel },
            { "::{645FF040-5081-101B-9F08-00AA002F954E}", EnumObjectFlags.EnumObject_ShowRecycle },
            { "::{F02C1A0D-BE21-4350-88B0-7367FC96EF3C}", EnumObjectFlags.EnumObject_ShowNetwork },
            { "::{208D2C60-3AEA-1069-A2D7-08002B30309D}", EnumObjectFlags.EnumObject_ShowNethood },
            { "::{871C5380-42A0-1069-A2EA-08002B30309D}", EnumObjectFlags.EnumObject_ShowInternet }
        };

        unsafe internal ShellItemEnum(IShellFolder* pShellFolder, ShellItem parentItem)
        {
            _ShellFolder = new ShellFolderHandle(pShellFolder);
            _EnumIDList = new EnumIdListHandle();
            _ParentItem = parentItem;
            // SHCONTF_FOLDERS | SHCONTF_NONFOLDERS; the Flags pick among the items afterwards
            if (pShellFolder != null)
                pShellFolder->EnumObjects(ShellFolder.hwnd, 0x20u | 0x40u, _EnumIDList.op_AddressOf());
        }

        /// <summary>
        /// Next fetches one ID per call and returns 0 while it has one, so the loop stops at the
        /// end of the list. Each hidden item is disposed and the next one tried, so the first shown
        /// item becomes _ShellItem and true is returned.
        /// </summary>
        unsafe public virtual Boolean MoveNext()
        {
            IEnumIDList* pEnumIDList = _EnumIDList.op_Implicit();
            if (pEnumIDList == null)
                return false;
            _ITEMIDLIST* pId = null;
            while (pEnumIDList->Next(1u, &pId, null) == 0)
            {
                _ShellItem = new ShellItem(_ShellFolder.op_Implicit(), pId);
                if (IsShown(_ShellItem))
                    return true;
                _ShellItem.Dispose();
            }
            return false;
        }

        unsafe public virtual void Reset()
        {
            IEnumIDList* pEnumIDList = _EnumIDList.op_Implicit();
            if (pEnumIDList != null)
                pEnumIDList->Reset();
        }

        /// <summary>
        /// Children of Computer without SFGAO_FILESYSTEM take the device flag, the listed virtual
        /// items take their own flag, and every other item is shown. For example, with Flags set to
        /// EnumObject_ShowRecycle the Recycle Bin passes and Control Panel is hidden.
        /// </summary>
        private Boolean IsShown(ShellItem item)
        {
            EnumObjectFlags flag;
            // Devices under Computer are the children that are no file-system items (SFGAO_FILESYSTEM)
            if (_ParentItem != null && String.Equals(_ParentItem.ParsingName, _ComputerParsingName, StringComparison.OrdinalIgnoreCase) &&
                    (item.Attributes & 0x40000000u) == 0)
                flag = EnumObjectFlags.EnumObject_ShowDeviceInMyComputer;
            else if (!_ItemFlags.TryGetValue(item.ParsingName, out flag))
                return true;
            return (_enumObjectFlags & flag) != 0;
        }
    }

    public partial class ShellItems
    {
        unsafe internal ShellItems(IShellFolder* pShellFolder, ShellItem currentItem)
        {
            _ShellFolder = new ShellFolderHandle(pShellFolder);
            _CurrentItem = currentItem;
        }

        unsafe public System.Collections.IEnumerator GetEnumerator()
        {
            // A new enumerator per call starts from the beginning and takes the Flags set at that
            // moment, so changing Flags affects the next foreach.
            ShellItemEnum e = new ShellItemEnum(_ShellFolder.op_Implicit(), _CurrentItem);
            e.Flags = _enumObjectFlags;
            return e;
        }
    }

    public partial class PowerManagement
    {
        private static void SetHibernating(Boolean bIsDisableHibernating)
        {
            IsDisableHibernating = bIsDisableHibernating;
        }
    }
}
