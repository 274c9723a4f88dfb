/*
 * Declares a shared error-length constant and a report-header struct with a fixed unmanaged
 * layout. Fixed-size strings and arrays are stored inline, so the struct can be passed to native
 * code as one block.
 */
using System.Runtime.InteropServices;


namespace CyvaTra
{
    static partial class Constants
    {
        public const int ERR_LEN = 200;
    }

    /// <summary>
    /// With sequential layout and a Unicode charset, each ByValTStr field becomes a fixed UTF-16
    /// buffer inside the struct. Field order and every SizeConst must match the native definition,
    /// because changing any one of them shifts all the fields after it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]

    public struct simres_report_header_info
    {
        /// <summary>
        /// ByValTStr keeps at most SizeConst-1 characters plus a terminator, so a longer workbook
        /// name is cut short when marshaled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string m_strWorkbook;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string m_strModified;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string m_strAuthor;

        public int m_Number_of_sheets_in_reports;
        public int m_nInputs;
        public int m_nOutputs;
        public double m_dtStart;
        public double m_dtEnd;

        /// <summary>
        /// The sample and seed arrays are embedded inline as blocks of 100 elements, not passed as
        /// pointers.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
        public int[] m_SimSamples;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
        public uint[] m_SimSeeds;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4096)]
        public string m_strLogoFileNamePNG;

        /// <summary>
        /// The ten simulation names are ten separate fixed 256-character buffers that follow each
        /// other in memory.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string m_strSimName0;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string m_strSimName1;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string m_strSimName2;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string m_strSimName3;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string m_strSimName4;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string m_strSimName5;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string m_strSimName6;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string m_strSimName7;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string m_strSimName8;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string m_strSimName9;

    }

    
}
