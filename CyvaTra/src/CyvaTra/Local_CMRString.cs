/*
 * Declares entry points into the native ModelRisk_StandAlone library for reading, copying and
 * releasing strings and string arrays that the library allocates. The helpers at the end turn that
 * native memory into managed strings. Each one reads UTF-16 text at a native address first and
 * only then calls the matching native free routine, so the caller owns only the managed copy.
 * Native strings are addressed either as a ulong handle or as an IntPtr, and each form has its own
 * free routine.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class Local_CMRString
    {
        /// <summary>
        /// Takes the string as a ulong handle, as returned by MRGetStringPtrFromDLLCStringArray,
        /// rather than as an IntPtr.
        /// </summary>
        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode)]
        public static extern void MRFreeDLLString_W(ulong dll_allocated_string);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode)]
        public static extern void MRFreeDLLString_A(ulong dll_allocated_string);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode)]
        public static extern void MRFreeDLL_CPP_String_ByPSTR_W(IntPtr dll_allocated_string);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode)]
        public static extern void MRFreeDLL_CPP_String_ByPSTR_A(IntPtr dll_allocated_string);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode)]
        public static extern void MRFreeDLL_C_String_ByPSTR_W(IntPtr dll_allocated_string);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode)]
        public static extern void MRFreeDLL_C_String_ByPSTR_A(IntPtr dll_allocated_string);

        //--------------------------
        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode)]
        public static extern void MRFreeDLLCStringArray(ulong dll_allocated_StringArray);

        //--------------------------
        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode)]
        public static extern void MRCopyStringFromDLL_W(ulong dll_allocated_string,
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]
            System.Text.StringBuilder client_side_buffer, int client_side_size);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode)]
        public static extern void MRCopyStringFromDLL_A(ulong dll_allocated_string,
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]
            System.Text.StringBuilder client_side_buffer, int client_side_size);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode)]
        public static extern int MRGetDLLStringLength_W(ulong dll_allocated_string);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode)]
        public static extern int MRGetDLLStringLength_A(ulong dll_allocated_string);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode)]
        public static extern int MRGetDLLCStringArrayCount(ulong dll_allocated_StringArray);


        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode)]
        public static extern ulong MRGetStringPtrFromDLLCStringArray(ulong dll_allocated_StringArray, int IndexOfElement, out int StringLength);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode)]
        public static extern void MRCopyStringFromDLLCStringArray(ulong dll_allocated_StringArray, int IndexOfElement,
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]
            System.Text.StringBuilder client_side_buffer, int client_side_size);

        //--------------------------

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode)]
        public static extern void MRCreate_IntPtr_From_StrPtr(out IntPtr Str, ulong StringPtr);

        //--------------------------
        //quick c-string string manipulation
        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode)]
        public static extern void SetCStringValue_LIBCore(IntPtr cstr, string newval);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode)]
        public static extern void MRCopyStringToDLLCString(string Str, IntPtr pCString);

        /// <summary>
        /// Reads a UTF-16 string at pStr and then frees it with the by-pointer C++ routine. Any
        /// exception is swallowed: if the read throws, the initial empty string is returned. If
        /// only the free throws, the text already read is still returned.
        /// </summary>
        public static string IntPtrToString(IntPtr pStr)
        {
            string Str = "";

            try
            {
                //wide (UTF-16) string
                Str = Marshal.PtrToStringUni(pStr);
                // The free runs after the read because the copy must be taken before the native
                // memory is released.
                MRFreeDLL_CPP_String_ByPSTR_W(pStr);
            }
            catch { }
            return Str;
        }

        /// <summary>
        /// Like IntPtrToString, but for a ulong handle and with no exception handling. PtrStr must
        /// be nonzero, because a zero address makes PtrToStringUni return null and the final
        /// ToString call then throws.
        /// </summary>
        public static string PtrToString(ulong PtrStr)
        {
            string Str = Marshal.PtrToStringUni((IntPtr)PtrStr);
            MRFreeDLLString_W(PtrStr);
            return Str.ToString();
        }


        #region PtrArrayStrToListString_relatedMethods
        /// <summary>
        /// Builds a list with one entry per native array element, in native index order, and then
        /// frees the whole array. For example, a count of 3 with element lengths 5, 0 and 2 yields
        /// a 5-character string, "", and a 2-character string. A zero handle returns null and frees
        /// nothing.
        /// </summary>
        public static List<string> DLLStringArrayToList(ulong PtrArrayStr)
        {
            if (PtrArrayStr == 0) return null; //nullptr
            int nArrLength = Local_CMRString.MRGetDLLCStringArrayCount(PtrArrayStr);
            List<string> list_str = new List<string>();
            int StringCount = 0;
            for (int i = 0; i < nArrLength; i++)
            {
                // Returns the element's address and writes its character length into StringCount.
                // A length of zero or less sends the element to the empty-string branch.
                ulong pStr = Local_CMRString.MRGetStringPtrFromDLLCStringArray(PtrArrayStr, i, out StringCount);
                if (StringCount > 0)
                {
                    StringCount++;
                    IntPtr ptr_temp;
                    // Converts the ulong address into an IntPtr so Marshal can read it. That
                    // IntPtr is then freed through the by-pointer routine.
                    Local_CMRString.MRCreate_IntPtr_From_StrPtr(out ptr_temp, pStr);
                    string str = Marshal.PtrToStringUni(ptr_temp);
                    MRFreeDLL_CPP_String_ByPSTR_W(ptr_temp);

                    list_str.Add(str);
                }
                else
                {
                    // An empty entry keeps list positions aligned with native indices, so missing
                    // elements do not shift later ones.
                    list_str.Add("");
                }
            }
            // The array is released only after the loop, so every element has been read before the
            // handle goes away.
            Local_CMRString.MRFreeDLLCStringArray(PtrArrayStr);
            return list_str;

        }
        #endregion
    }

}
