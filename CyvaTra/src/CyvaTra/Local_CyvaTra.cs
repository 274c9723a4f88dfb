/*
 * Declares native entry points in ModelRisk_StandAlone for setting an activation key, extracting
 * DSN files, and Base64 encoding and decoding between strings, files and a native buffer. There is
 * no managed logic here; each call goes straight to the library.
 */
using System;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class Local_CyvaTra
    {
        public const string g_StandAloneDLL = "ModelRisk_StandAlone.dll";

        [DllImport("ModelRisk_StandAlone.dll")]
        public static extern int CYVATRA_SetOfflineActivationKey(Int64 ActivationKey);

        /// <summary>
        /// Reports through bNewFilesAdded whether files were added, separately from the int status
        /// it returns.
        /// </summary>
        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode)]
        public static extern int ExtractDSNFiles_Core(out int bNewFilesAdded);

        /// <summary>
        /// With CharSet.Unicode, data goes across as UTF-16 even in this _A variant, and
        /// OutputFileName is forced to a wide string.
        /// </summary>
        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern int CYVATRA_DecodeBase64_To_TempFile_A(string data, [MarshalAsAttribute(UnmanagedType.LPWStr)] string OutputFileName);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern int CYVATRA_DecodeBase64_To_TempFile_W(string data, [MarshalAsAttribute(UnmanagedType.LPWStr)] string OutputFileName);

    //-------------------
    [DllImport("ModelRisk_StandAlone.dll", 
        CharSet = CharSet.Unicode, 
        CallingConvention = CallingConvention.StdCall
        )]
        public static extern IntPtr CYVATRA_EncodeBase64_From_File_A([MarshalAs(UnmanagedType.LPTStr)] string FilePath);

        /// <summary>
        /// Returns a raw native pointer to the encoded text, so the caller must read and release
        /// it.
        /// </summary>
        [DllImport("ModelRisk_StandAlone.dll", 
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.StdCall
            )]
        public static extern IntPtr CYVATRA_EncodeBase64_From_File_W([MarshalAs(UnmanagedType.LPWStr)] string FilePath);

        /// <summary>
        /// pData is a native address that the decoder writes into; the int result is its status.
        /// </summary>
        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.StdCall)]
        public static extern int CYVATRA_DecodeBase64_To_StdVector(string data, IntPtr pData);
    }
}
