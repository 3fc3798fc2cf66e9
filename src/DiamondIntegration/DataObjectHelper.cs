using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;


namespace DiamondIntegration
{
    public static class DataObjectHelper
    {
        #region Drag

        /// <summary>
        /// Mirrors the Win32 DROPFILES header, so the field order must not change; the file list is
        /// placed straight after it in the same memory block.
        /// </summary>
        internal struct _DROPFILES
        {
            public int pFiles;
            public int X;
            public int Y;
            public bool fNC;
            public bool fWide;
        }

        /// <summary>
        /// Create data object from strings
        /// </summary>
        public static DataObject GetDataObject(string[] strFiles)
        {
            // get total size, in bytes, of file list

            int nBytes = 0;

            for (int i = 0; i <= strFiles.GetUpperBound(0); i++)
                nBytes += strFiles[i].Length + 1;

            // One more zero ends the list, so it ends with two zeros; for {"a.txt", "b"} that
            // gives 6 + 2 + 1 = 9 chars, 18 bytes as each char takes two.
            nBytes += 1;
            nBytes *= 2;

            // convert file list to UTF-16
            byte[] fileList = new byte[nBytes];
            int fileListIndex = 0;

            for (int i = 0; i <= strFiles.GetUpperBound(0); i++)
            {
                // Each char is written as two bytes, low byte first (UTF-16), matching fWide
                // being true below.
                for (int j = 0; j < strFiles[i].Length; j++)
                {
                    fileList[fileListIndex++] = (byte) strFiles[i][j];
                    fileList[fileListIndex++] = (byte) (strFiles[i][j] >> 8);
                }

                fileList[fileListIndex++] = 0;
                fileList[fileListIndex++] = 0;
            }

            fileList[fileListIndex++] = 0;
            fileList[fileListIndex++] = 0;

            // allocate global memory for the file list

            IntPtr dropFiles =
                Marshal.AllocHGlobal(Marshal.SizeOf< _DROPFILES>(
                    new _DROPFILES()) + nBytes);

            // if out of memory, exit
            if (dropFiles == IntPtr.Zero)
                return null;

            // create a _DROPFILES object and copy it to global memory
            _DROPFILES df = new _DROPFILES();

            // pFiles is the offset from the start of the block to the list, which begins right
            // after the header.
            df.pFiles = Marshal.SizeOf< _DROPFILES>(df);
            df.fWide = true;
            Marshal.StructureToPtr< _DROPFILES>(df, dropFiles, true);

            // copy file list to global memory
            // (memory blocks are pointers, so use IntPtr for arithmetic)

            IntPtr fileListPtr = new IntPtr(dropFiles.ToInt64() +
                                        Marshal.SizeOf< _DROPFILES>(df));

            // The list is copied to that same offset, so it lands where pFiles points.
            Marshal.Copy(fileList, 0, fileListPtr, nBytes);

            // create a format
            short CF_HDROP = 15;

            System.Runtime.InteropServices.ComTypes.FORMATETC format =
                new System.Runtime.InteropServices.ComTypes.
                FORMATETC();

            format.cfFormat = CF_HDROP;
            format.dwAspect =
                System.Runtime.InteropServices.ComTypes.DVASPECT.
                DVASPECT_CONTENT;
            // -1 asks for the whole content rather than one page.
            format.lindex = -1;
            format.tymed =
                System.Runtime.InteropServices.ComTypes.
                    TYMED.TYMED_HGLOBAL;

            // create medium and copy everything to it

            System.Runtime.InteropServices.ComTypes.STGMEDIUM medium =
                new System.Runtime.InteropServices.ComTypes.
                STGMEDIUM();

            // The medium carries the one block holding both the header and the list.
            medium.unionmember = dropFiles;
            medium.tymed =
                System.Runtime.InteropServices.ComTypes.
                    TYMED.TYMED_HGLOBAL;

            // create data object and store objects; it owns the block once SetData succeeds
            DataObject dataObject = new DataObject();
            try
            {
                ((System.Runtime.InteropServices.ComTypes.IDataObject)dataObject).SetData(ref format, ref medium, true);
            }
            catch
            {
                Marshal.FreeHGlobal(dropFiles);
                throw;
            }

            return dataObject;
        }

        #endregion
    }
}
