/*
 * Turns strings owned by the native core library into managed strings. The helpers read UTF-16
 * text from a native pointer or handle and then call a native free function, so the pointer must
 * not be used after they return. The array helpers walk a native string array by count and index.
 * For each element they get a pointer from the native side, read it and free it, and at the end
 * they free the whole array.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class CMRString
    {
        /// <summary>
        /// Native exports. The helpers below read text with Marshal.PtrToStringUni and release it
        /// with the _W free functions.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern void MRFreeDLLString_W([In] UInt64 dll_allocated_string);
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern void MRFreeDLLString_A([In] UInt64 dll_allocated_string);
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern void MRFreeDLL_CPP_String_ByPSTR_W([In] IntPtr dll_allocated_string);
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern void MRFreeDLL_CPP_String_ByPSTR_A([In] IntPtr dll_allocated_string);
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern void MRFreeDLL_C_String_ByPSTR_W([In] IntPtr dll_allocated_string);
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern void MRFreeDLL_C_String_ByPSTR_A([In] IntPtr dll_allocated_string);
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern void MRFreeDLLCStringArray([In] UInt64 dll_allocated_StringArray);
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern void MRCopyStringFromDLL_W([In] UInt64 dll_allocated_string, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder client_side_buffer, [In] Int32 client_side_size);
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern void MRCopyStringFromDLL_A([In] UInt64 dll_allocated_string, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder client_side_buffer, [In] Int32 client_side_size);
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Int32 MRGetDLLStringLength_W([In] UInt64 dll_allocated_string);
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Int32 MRGetDLLStringLength_A([In] UInt64 dll_allocated_string);
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Int32 MRGetDLLCStringArrayCount([In] UInt64 dll_allocated_StringArray);
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern UInt64 MRGetStringPtrFromDLLCStringArray([In] UInt64 dll_allocated_StringArray, [In] Int32 IndexOfElement, out Int32 StringLength);
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern void MRCopyStringFromDLLCStringArray([In] UInt64 dll_allocated_StringArray, [In] Int32 IndexOfElement, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder client_side_buffer, [In] Int32 client_side_size);
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern void MRCreate_IntPtr_From_StrPtr(out IntPtr Str, [In] UInt64 StringPtr);
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern void SetCStringValue_LIBCore(IntPtr cstr, [MarshalAs(UnmanagedType.LPWStr)] string newval);
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern void MRCopyStringToDLLCString([In][MarshalAs(UnmanagedType.LPWStr)] String Str, [In] IntPtr pCString);
        /// <summary>
        /// A zero pointer gives an empty string without any native call. An exception from reading
        /// or freeing is swallowed, so the result is the text already read, or empty.
        /// </summary>
        public static string IntPtrToString(IntPtr pStr)
        {
            string strStr = "";
            if (pStr != IntPtr.Zero)
            {
                try
                {
                    strStr = Marshal.PtrToStringUni(pStr) ?? "";
                    MRFreeDLL_CPP_String_ByPSTR_W(pStr);
                }
                catch { }       //skip it
            }
            return strStr;
        }
        /// <summary>
        /// Takes the native address as an unsigned 64-bit value and reinterprets it as a pointer.
        /// It expects a non-zero string address and frees with MRFreeDLLString_W, not with the
        /// ByPSTR variant that IntPtrToString uses.
        /// </summary>
        public static String PtrToString(ulong PtrStr)
        {
            IntPtr pIntPrt = new IntPtr((long)PtrStr);
            String strStr = Marshal.PtrToStringUni(pIntPrt) ?? "";            
            MRFreeDLLString_W(PtrStr);
            return strStr;
        }
        /// <summary>
        /// A zero handle returns null. Otherwise the list has one entry per native element, with an
        /// empty string for an element whose length is zero or less. The array is freed at the end,
        /// so the handle is invalid afterwards.
        /// </summary>
        public static List<String> DLLStringArrayToList(ulong PtrArrayStr)
        {
            if (PtrArrayStr == 0) return null;

            int count = MRGetDLLCStringArrayCount(PtrArrayStr);
            List<string> resArrStr = new List<string>();
            int StringLength = 0;

            for (int i = 0; i < count; i++)
            {
                UInt64 pStr = MRGetStringPtrFromDLLCStringArray(PtrArrayStr, i, out StringLength);
                if (StringLength > 0)
                {
                    StringLength++;
                    IntPtr resPtr;
                    // The pointer made here is read and then freed on its own before the next
                    // element.
                    MRCreate_IntPtr_From_StrPtr(out resPtr, pStr);
                    string strStr = Marshal.PtrToStringUni(resPtr) ?? "";
                    MRFreeDLL_CPP_String_ByPSTR_W(resPtr);
                    resArrStr.Add(strStr);
                }
                else
                {
                    resArrStr.Add("");
                }
            }

            MRFreeDLLCStringArray(PtrArrayStr);

            return resArrStr;
        }

        /// <summary>
        /// Same element walk as DLLStringArrayToList, but it checks the count instead of the
        /// handle: a count of zero or less returns false with strArray null.
        /// </summary>
        public static bool GetFromCStringArray(UInt64 ptrCArray, out string[] strArray)
        {
            strArray = null;
            int count = MRGetDLLCStringArrayCount(ptrCArray);
            if (count <= 0) return false;

            strArray = new string[count];

            int StringLength;

            for (int i = 0; i < count; i++)
            {
                UInt64 pStr = MRGetStringPtrFromDLLCStringArray(ptrCArray, i, out StringLength);
                if (StringLength > 0)
                {
                    StringLength++;
                    IntPtr resPtr;
                    MRCreate_IntPtr_From_StrPtr(out resPtr, pStr);
                    string strStr = Marshal.PtrToStringUni(resPtr) ?? "";
                    MRFreeDLL_CPP_String_ByPSTR_W(resPtr);
                    strArray[i] = strStr;
                }
                else
                {
                    strArray[i] = "";
                }
            }

            MRFreeDLLCStringArray(ptrCArray);

            return true;
        }
    }
}
