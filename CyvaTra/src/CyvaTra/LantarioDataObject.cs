/*
 * Produces the formula text for a data object from either a file name or numbers, once the native
 * engine has accepted them. A text argument is treated as a file name and passed to
 * LantarioDataObject_Read_LIBCore. A number or numeric block is flattened and passed to
 * LantarioDataObject_ReadDataArray_LIBCore together with the calling cell's reference, and the key
 * it returns takes the place of the data in the text. An optional second argument adds TRUE or
 * FALSE after the list delimiter.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using CyvaTra;

namespace CyvaTra
{
    /// <summary>
    /// Returns "LantarioDataObject(key or file[, TRUE/FALSE])". A file name is passed as text and
    /// checked by the native engine; numbers are sent to the engine, which returns a key that
    /// stands for them in the text.
    /// </summary>
    public class LantarioDataObject : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioDataObject";
        /// <summary>
        /// Receives the flattened values with their row and column counts and the caller's cell
        /// reference. A return of 0 is treated as failure; on success pKeyStr points to the key
        /// text, which is read through CMRString.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int LantarioDataObject_ReadDataArray_LIBCore([In] double[] data, int rows, int cols, out IntPtr pKeyStr, string CallerRef, int bIsExcelLink);
        /// <summary>
        /// Receives the file name. A return of 0 is treated as failure, and pErrorString then
        /// points to the message that becomes the cell result.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int LantarioDataObject_Read_LIBCore(string strConnectionString, out IntPtr pErrorString);
        public LantarioDataObject()
        {
            functionParameters = new ParameterInfo[4];
            // Array type, so even a single cell arrives as an array and is unpacked below.
            functionParameters[0] = new ParameterInfo(ParameterType.Array, ParameterAttributes.Required);
            functionParameters[0].ConvertEmptyValueToZero = false;
            functionParameters[1] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
            functionParameters[1].ConvertEmptyValueToZero = false;
            functionParameters[2] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
            functionParameters[2].ConvertEmptyValueToZero = false;
            functionParameters[3] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
            functionParameters[3].ConvertEmptyValueToZero = false;
        }

        public string Name
        {
            get { return functionName; }
        }

        #region IFunction Members
        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Value; }
        }

        bool IFunction.Volatile
        {
            get { return false; }
        }

        //-------------------------------------------------------------------------
        // Evaluate
        //-------------------------------------------------------------------------
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strFilename = "";
            double[] pData = null;
            int rows = 0, cols = 0;

            string CallerRef = "";
            // CallerRef identifies the cell being evaluated and is passed to the native engine
            // only on the numeric-data path.
            Utils.GetFullReferenceForCurrentCell(out CallerRef, ref context);
            if (parameters[0].IsArray)
            {
                // A one-element array is a single cell: text becomes the file name, a number
                // becomes a 1 x 1 data block, and anything else, an empty cell included, is
                // rejected.
                if (parameters[0].ArrayValue.Length == 1)
                {
                    if (parameters[0].ArrayValue[0, 0].IsText)
                    {
                        strFilename = parameters[0].ArrayValue[0, 0].TextValue;
                    }
                    else if (parameters[0].ArrayValue[0, 0].IsNumeric)
                    {
                        pData = new double[] { parameters[0].ArrayValue[0, 0].NumericValue };
                        rows = cols = 1;
                    }
                    else
                    {
                        return "Error: DataObject is not valid.";

                    }
                }
                else
                {
                    // Larger blocks go through coerce_to_array, which fills pData, rows and cols;
                    // a block it cannot convert ends evaluation.
                    if (!Utils.coerce_to_array(parameters[0], ref pData, ref rows, ref cols, false))
                    {
                        return "Error: Data is not valid.";
                    }
                }
            }
            else if (parameters[0].IsText)
            {
                strFilename = parameters[0].TextValue;
            }
            else if (parameters[0].IsNumeric)
            {
                pData = new double[]{ parameters[0].NumericValue };
                rows = cols = 1;
            }
            else
            {
                return "Error: DataObject is not valid.";
            }

            bool volatileMode = false;
            // True means the volatile flag was not given, in which case no TRUE/FALSE is written
            // into the text.
            bool emptyVolatileMode = true;
            if (parameters.Count > 1)
            {
                // Recorded before GetDefaultArgBool so that an empty second argument can be told
                // apart from an explicit FALSE.
                emptyVolatileMode = parameters[1].IsEmpty;

                if (!Utils.GetDefaultArgBool(parameters[1], ref volatileMode))
                    return "Error: Volatile is not valid";
            }

            string strObjectString = "";
            // A file name is tried first; the two inputs never both occur, since each input path
            // sets only one of them.
            if (strFilename.Length > 0)
            {
                if(LantarioDataObject_Read_LIBCore(strFilename, out IntPtr pErrorString) == 0)
                {
                    return CMRString.IntPtrToString(pErrorString);
                }

                // The file name is quoted, so data.csv gives LantarioDataObject("data.csv" before
                // the closing part is added.
                strObjectString = "LantarioDataObject(\"" + strFilename + "\"";
            }
            else if(pData != null)
            {
                int ret = LantarioDataObject_ReadDataArray_LIBCore(pData, rows, cols, out IntPtr pKeyStr, CallerRef, 0);

                if(ret == 0)
                    return "Error: DataObject is not valid.";

                string KeyStr = CMRString.IntPtrToString(pKeyStr);
                // The key is inserted without quotes, unlike a file name.
                strObjectString = "LantarioDataObject(" + KeyStr;
            }

            // Empty only when neither path produced text. For example, an empty text argument
            // gives a zero-length file name and no data, which ends in the error below.
            if (strObjectString.Length > 0)
            {
                if (!emptyVolatileMode)
                {
                    // Example: key K with volatile TRUE gives LantarioDataObject(K, then the
                    // delimiter, then TRUE).
                    strObjectString = strObjectString + Utils.list_delimiter + (volatileMode ? "TRUE" : "FALSE") + ")";
                }
                else
                {
                   strObjectString+= ")";
                }

                return strObjectString;
            }
            else
                return "Error: DataObject is not valid.";
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        #endregion
    }
}
