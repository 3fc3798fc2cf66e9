/*
 * Declares COM interop definitions for the Windows shell drag-image helpers: structs matching the
 * native point, size and drag-image layouts, a drop-target interface that mirrors a target's own
 * drag events, and a drag-source interface that attaches an image to a COM data object before a
 * drag starts.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Drawing.Imaging;

namespace DiamondIntegration
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Win32Point
    {
        public Int32 x;
        public Int32 y;
    };

    [StructLayout(LayoutKind.Sequential)]
    public struct Win32Size
    {
        public Int32 cx;
        public Int32 cy;
    };

    /// <summary>
    /// Sequential layout must match the native SHDRAGIMAGE field order; hbmpDragImage holds a
    /// bitmap handle and crColorKey the color treated as transparent.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct ShDragImage
    {
        public Win32Size sizeDragImage;
        public Win32Point ptOffset;
        public IntPtr hbmpDragImage;
        public Int32 crColorKey;
    };

    /// <summary>
    /// With InterfaceIsIUnknown the declared method order forms the native vtable, so members must
    /// keep this order.
    /// </summary>
    [ComImport, ComVisible(true), Guid("4657278B-411B-11D2-839A-00C04FD918D0"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDropTargetHelper
    {
        /// <summary>
        /// A target calls DragEnter first, DragOver while moving, then DragLeave or Drop.
        /// </summary>
        void DragEnter(
            [In]            IntPtr                               hwndTarget,
            [In, MarshalAs(UnmanagedType.Interface)] IDataObject dataObject,
            [In]            ref Win32Point                       pt,
            [In]            Int32                                effect);

        void DragLeave();

        void DragOver(
            [In]      ref Win32Point       pt,
            [In]      Int32                effect);

        void Drop(
            [In, MarshalAs(UnmanagedType.Interface)]  IDataObject    dataObject,
            [In]      ref Win32Point       pt,
            [In]      Int32                effect);

        void Show([In] Boolean show);
    };

    [ComImport, ComVisible(true), Guid("DE5BF786-477A-11D2-839D-00C04FD918D0"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDragSourceHelper
    {
        void InitializeFromBitmap(
            [In, MarshalAs(UnmanagedType.Struct)] ref ShDragImage             dragImage,
            [In, MarshalAs(UnmanagedType.Interface)] IDataObject dataObject);

        void InitializeFromWindow(
            [In]	 IntPtr      hwnd,
            [In]	 ref Win32Point pt,
            [In, MarshalAs(UnmanagedType.Interface)] IDataObject dataObject);
    };
}
