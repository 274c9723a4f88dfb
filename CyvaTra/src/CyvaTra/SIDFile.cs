/*
 * Reads the variable names, optional units, formats, author, date, and the sample values of a SID
 * file through inherited native calls, and creates SID files from data files. GetSIDFileOptions
 * fills a new SIDFile step by step, so an object exists only once the names could be read. The
 * sample count sets the size of the flat values buffer that the native data call fills.
 */
using System;
using System.Linq;


namespace CyvaTra
{
    public class SIDFile : CyvaTra
    {
        /// <summary>
        /// Set from the number of names that were read.
        /// </summary>
        public int m_CountVars;
        public int m_CountSamples;
        public string[] m_VarNames;
        /// <summary>
        /// Flat array of m_CountSamples × m_CountVars doubles.
        /// </summary>
        public double[] m_values;
        public string[] m_VarUnits;
        public string[] m_VarFormats;
        public string m_csAuthor = "";
        public string m_csDate = "";

        public static bool GetSIDFileOptions(out SIDFile f, string FilePath)
        {
            f = null;
            ulong ulpStrings;

            // A zero return or a zero string pointer means the names could not be read, and f
            // stays null.
            if (0 == SIDFile_GetVarNames(out ulpStrings,
                                                FilePath))
                return false;

            if (ulpStrings == 0)
                return false;

            f = new SIDFile();
            // If the string array cannot be converted, f is reset to null so callers do not get a
            // half-filled object.
            if (false == CMRString.GetFromCStringArray(ulpStrings,
                                                        out f.m_VarNames))
            {
                f = null;
                return false;
            }

            // Here m_CountVars is derived from the names rather than read separately.
            f.m_CountVars = f.m_VarNames.Count();

            // Units and formats are optional, so their failure leaves the arrays null without
            // stopping the read.
            if (0 != SIDFile_GetVarUnits(out ulpStrings,
                                                FilePath))
            {
                if (ulpStrings != 0)
                {
                    CMRString.GetFromCStringArray(ulpStrings,
                                                    out f.m_VarUnits);
                }
            }

            if (0 != SIDFile_GetVarFormats(out ulpStrings,
                                                FilePath))
            {
                if (ulpStrings != 0)
                {
                    CMRString.GetFromCStringArray(ulpStrings,
                                                    out f.m_VarFormats);
                }
            }

            {
                IntPtr p;
                // Author and date stay empty strings when their calls return zero.
                if (0 != SIDFile_GetAuthor(out p,
                                                FilePath))
                {
                    f.m_csAuthor = CMRString.IntPtrToString(p);
                }
            }

            {
                IntPtr p;
                if (0 != SIDFile_GetDate(out p,
                                            FilePath))
                {
                    f.m_csDate = CMRString.IntPtrToString(p);
                }
            }

            // Failure to read the sample count returns false, but f is already assigned at this
            // point.
            if (0 == SIDFile_GetSamplesNumber(out f.m_CountSamples,
                                                FilePath))
                return false;

            // For example, 3 variables and 100 samples allocate 300 doubles.
            int nElem = f.m_CountSamples * f.m_CountVars;
            f.m_values = new double[nElem];

            // The native call writes into the preallocated array and is told its length nElem.
            if (0 == SIDFile_GetVarData(f.m_values,
                                        nElem,
                                        FilePath))
                return false;

            return true;
        }

        public static bool CreateSIDFile_FromDataFiles(string SIDFilePath,
                                                        int nVars,
                                                        int nSamples,
                                                        string[] VarNames,
                                                        string[] FileNames,
                                                        string Description,
                                                        string[] pUnits,
									                    string[] pFormats)
        {
            // Only a return value of 1 means the SID file was created; anything else gives false.
            if (1 == SIDFile_SetVarData_FromFileVarsEx(SIDFilePath,
                                                        nVars,
                                                        nSamples,
                                                        VarNames,
                                                        FileNames,
                                                        Description,
                                                        pUnits,
                                                        pFormats))
                return true;

            return false;
        }
    }


    
}
