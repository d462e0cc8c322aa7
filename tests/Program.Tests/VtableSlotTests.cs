/*
 * Checks by reflection that each listed member of the program's COM interop interfaces sits where
 * its expected native vtable slot needs it, adding the member's index among its metadata-ordered
 * methods to a base slot read from the InterfaceType attribute.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using ObtaBex;
using Xunit;

public class VtableSlotTests
{
    // A COM call goes to the interface's first own slot (3 after IUnknown, 7 after IDispatch)
    // plus the member's declaration position; the expected slots are those of the native IDL.
    [Theory]
    [InlineData(typeof(IServiceProviderCom), "QueryService", 3)]
    [InlineData(typeof(IAccessibleText), "addSelection", 3)]
    [InlineData(typeof(IAccessibleText), "get_attributes", 4)]
    [InlineData(typeof(IAccessibleText), "get_caretOffset", 5)]
    [InlineData(typeof(IAccessibleText), "get_characterExtents", 6)]
    [InlineData(typeof(IAccessibleText), "get_nSelections", 7)]
    [InlineData(typeof(IAccessibleText), "get_offsetAtPoint", 8)]
    [InlineData(typeof(IAccessibleText), "get_selection", 9)]
    [InlineData(typeof(IAccessible2Attrs), "get_attributes", 45)]
    [InlineData(typeof(IAccessibleHypertext), "get_characterExtents", 6)]
    [InlineData(typeof(IAccessibleHypertext), "get_nSelections", 7)]
    [InlineData(typeof(IAccessibleHypertext), "get_selection", 9)]
    [InlineData(typeof(IAccessibleHypertext), "get_text", 10)]
    [InlineData(typeof(IAccessibleHypertext), "get_nCharacters", 17)]
    [InlineData(typeof(IAccessibleHypertext), "get_nHyperlinks", 22)]
    [InlineData(typeof(IAccessibleHypertext), "get_hyperlink", 23)]
    [InlineData(typeof(IAccessibleHypertext), "get_hyperlinkIndex", 24)]
    public void RealMemberSitsInItsNativeSlot(Type comInterface, string member, int expectedSlot)
    {
        // Dual interfaces start after IDispatch's seven slots, and any other InterfaceType value
        // gets base 3.
        var firstSlot = comInterface.GetCustomAttribute<InterfaceTypeAttribute>().Value
            == ComInterfaceType.InterfaceIsDual ? 7 : 3;
        // Metadata tokens follow declaration order, and GetMethods on an interface leaves out
        // inherited members; getters show up as get_ methods, so IAccessibleText's get_attributes
        // at index 1 gives 3 + 1 = 4.
        var declared = comInterface.GetMethods().OrderBy(m => m.MetadataToken).Select(m => m.Name).ToList();

        // Without this check, a missing member would give an IndexOf of -1, so the test would
        // compare firstSlot - 1 instead of failing by name.
        Assert.Contains(member, declared);
        Assert.Equal(expectedSlot, firstSlot + declared.IndexOf(member));
    }
}
