/*
 * Declares COM interop views of the IAccessible2 interfaces so managed code can ask a native
 * accessible object for a service, read its object attributes, and read its text, selections,
 * character boxes and hyperlinks. The runtime dispatches each call by vtable slot, so the
 * declaration order of members decides which native method runs, not their names. A static map of
 * per-key integer counts sits alongside them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal class KeyCountRegistry
{
    /// <summary>
    /// Static, so one map is shared by the whole process. Dictionary is not thread-safe, so
    /// concurrent writers need their own locking.
    /// </summary>
    internal static Dictionary<string, int> KeyCounts;
}

namespace ObtaBex
{
    // ReSharper disable once InconsistentNaming
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("6D5140C1-7436-11CE-8034-00AA006009FA")]
    internal interface IServiceProviderCom
    {
        /// <summary>
        /// PreserveSig hands back the HRESULT as an int instead of throwing, so 0 means S_OK and
        /// negative values are failures. On success, ppvObject holds an AddRef'd raw pointer for
        /// riid that the receiver must release, for example with Marshal.Release.
        /// </summary>
        [PreserveSig]
        int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject);
    }

    // ReSharper disable once InconsistentNaming
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("24FD2FFB-3AAD-4a08-8335-A3AD89C0FB4B")]
    internal interface IAccessibleText
    {
        /// <summary>
        /// Only the leading methods of the native interface are declared. Slots after the last one
        /// are never reached, but these must keep this exact order to line up with the native
        /// vtable.
        /// </summary>
        [PreserveSig]
        int addSelection(int startOffset, int endOffset);

        [PreserveSig]
        int get_attributes(
            [In] int offset,
            [MarshalAs(UnmanagedType.I4)] [Out] out int startOffset,
            [MarshalAs(UnmanagedType.I4)] [Out] out int endOffset,
            [MarshalAs(UnmanagedType.BStr)] [Out] out string textAttributes);

        [PreserveSig]
        int get_caretOffset([MarshalAs(UnmanagedType.I4)] [Out] out int offset);

        /// <summary>
        /// coordType selects screen or parent-relative coordinates as in IA2CoordinateType. The
        /// four out values form the character's bounding box.
        /// </summary>
        [PreserveSig]
        int get_characterExtents(
            [In] int offset,
            [In] int coordType,
            [MarshalAs(UnmanagedType.I4)] [Out] out int x,
            [MarshalAs(UnmanagedType.I4)] [Out] out int y,
            [MarshalAs(UnmanagedType.I4)] [Out] out int width,
            [MarshalAs(UnmanagedType.I4)] [Out] out int height);

        [PreserveSig]
        int get_nSelections([MarshalAs(UnmanagedType.I4)] [Out] out int nSelections);

        [PreserveSig]
        int get_offsetAtPoint(
            [In] int x,
            [In] int y,
            [In] int coordType,
            [MarshalAs(UnmanagedType.I4)] [Out] out int offset);

        [PreserveSig]
        int get_selection(
            [In] int selectionIndex,
            [MarshalAs(UnmanagedType.I4)] [Out] out int startOffset,
            [MarshalAs(UnmanagedType.I4)] [Out] out int endOffset);
    }
    
    // ReSharper disable once InconsistentNaming
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("E89F726E-C4F4-4C19-BB19-B647D7FA8478")]
    internal interface IAccessible2Attrs
    {
        /// <summary>
        /// As a dual interface, its IDispatch slots come first. The void members then fill the
        /// IAccessible and IAccessible2 slots in native order so that get_attributes lands on its
        /// real slot. Calling any of them would invoke a native method with a mismatched signature.
        /// </summary>
        void _accParent();
        void _accChildCount();
        void _accChild();
        void _accName();
        void _accValue();
        void _accDescription();
        void _accRole();
        void _accState();
        void _accHelp();
        void _accHelpTopic();
        void _accKeyboardShortcut();
        void _accFocus();
        void _accSelection();
        void _accDefaultAction();
        void _accSelect();
        void _accLocation();
        void _accNavigate();
        void _accHitTest();
        void _accDoDefaultAction();
        void _put_accName();
        void _put_accValue();
        void _nRelations();
        void _relation();
        void _relations();
        void _role();
        void _scrollTo();
        void _scrollToPoint();
        void _groupPosition();
        void _states();
        void _extendedRole();
        void _localizedExtendedRole();
        void _nExtendedStates();
        void _extendedStates();
        void _localizedExtendedStates();
        void _uniqueID();
        void _windowHandle();
        void _indexInParent();
        void _locale();

        /// <summary>
        /// Returns all object attributes as one BSTR, in the IAccessible2 form of name:value pairs
        /// separated by semicolons.
        /// </summary>
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I4)]
        int get_attributes([MarshalAs(UnmanagedType.BStr)] [Out] out string attributes);
    }
    
    // ReSharper disable once InconsistentNaming
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("6B4F8BBF-F1F2-418a-B35E-A195BC4103B9")]
    internal interface IAccessibleHypertext
    {
        /// <summary>
        /// The native interface derives from IAccessibleText, so the text slots are laid out first,
        /// with void members filling the ones not used here, and the hyperlink methods come last.
        /// </summary>
        void _addSelection();
        void _attributes();
        void _caretOffset();
        
        [PreserveSig]
        int get_characterExtents(
            [In] int offset,
            [In] int coordType,
            [MarshalAs(UnmanagedType.I4)] [Out] out int x,
            [MarshalAs(UnmanagedType.I4)] [Out] out int y,
            [MarshalAs(UnmanagedType.I4)] [Out] out int width,
            [MarshalAs(UnmanagedType.I4)] [Out] out int height);

        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I4)]
        int get_nSelections([MarshalAs(UnmanagedType.I4)] [Out] out int nSelections);
        void _offsetAtPoint();

        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I4)]
        int get_selection(
            [In] int selectionIndex,
            [MarshalAs(UnmanagedType.I4)] [Out] out int startOffset,
            [MarshalAs(UnmanagedType.I4)] [Out] out int endOffset);

        /// <summary>
        /// Returns the characters from startOffset up to endOffset. Embedded objects such as links
        /// appear as single characters that get_hyperlinkIndex can map to a hyperlink.
        /// </summary>
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I4)]
        int get_text(
            [In] int startOffset, 
            [In] int endOffset, 
            [MarshalAs(UnmanagedType.BStr)] [Out] out string text);
        void _textBeforeOffset();
        void _textAfterOffset();
        void _textAtOffset();
        void _removeSelection();
        void _setCaretOffset();
        void _setSelection();

        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I4)]
        int get_nCharacters([MarshalAs(UnmanagedType.I4)] [Out] out int nCharacters);

        void _scrollSubstringTo();
        void _scrollSubstringToPoint();
        void _newText();
        void _oldText();
        
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I4)]
        int get_nHyperlinks([MarshalAs(UnmanagedType.I4)] [Out] out int hyperlinkCount);

        /// <summary>
        /// hyperlink comes back as a bare IUnknown. Casting it to a hyperlink interface makes the
        /// runtime call QueryInterface for that interface.
        /// </summary>
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I4)]
        int get_hyperlink(
            [In][MarshalAs(UnmanagedType.I4)] int index, 
            [MarshalAs(UnmanagedType.IUnknown)] [Out] out object hyperlink);

        /// <summary>
        /// Maps a character offset to the index of the hyperlink at that position, for use with
        /// get_hyperlink. Per IAccessible2, it yields -1 where no link is present.
        /// </summary>
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I4)]
        int get_hyperlinkIndex(
            [In][MarshalAs(UnmanagedType.I4)] int charIndex,
            [MarshalAs(UnmanagedType.I4)] [Out] out int hyperlinkIndex);
    }
}
