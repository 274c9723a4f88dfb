/*
 * Returns values from a named SID held by the native library, as a volatile spreadsheet custom
 * function. Evaluate reads the SID name, an optional sampling integer (default 0) and an optional
 * 1-based variable index. It asks the native side for the SID data of the calling range, adding it
 * to the native cache first in test-outputs mode, then reads the variable count, names and values
 * through the returned handle. With an index it returns one value, or a name/value pair when the
 * formula spans two cells. Without one it lays every name/value pair down a two-column or across a
 * two-row range.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;

namespace CyvaTra
{
    public class LantarioSID : ICustomFunction
    {
        /// <summary>
        /// SID name is required; sampling and variable index are optional, and empty arguments stay
        /// empty rather than becoming 0.
        /// </summary>
        readonly ParameterInfo[] functionParameters = new[] {
            new ParameterInfo (ParameterType.Reference, ParameterAttributes.Required){ ConvertEmptyValueToZero = false },
            new ParameterInfo (ParameterType.Reference, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
            new ParameterInfo (ParameterType.Reference, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
        };

        /// <summary>
        /// GetSIDData fills pSIDData; the VarsCount, VarName and Value imports read through that
        /// handle, the last two by zero-based index.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern byte LantarioSID_GetSIDData(out System.IntPtr pSIDData, string NameSID, string strRef, int Sampling, int idTwister = (-1), byte[] error_bufer = null);

        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern byte LantarioSID_AddToCache(string NameSID, string strRef, int Sampling, int idTwister = (-1), byte[] error_bufer = null);

        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern int LantarioSID_GetSIDData_VarsCount(System.IntPtr pSIDData);

        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern System.IntPtr LantarioSID_GetSIDData_VarName(System.IntPtr pSIDData, int Index);

        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern double LantarioSID_GetSIDData_Value(System.IntPtr pSIDData, int Index);

        private string functionName = "LantarioSID";

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public string Name
        {
            get { return functionName; }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Reference; }
        }

        /// <summary>
        /// Volatile, so the spreadsheet re-evaluates this on every recalculation, not only when an
        /// argument changes.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string NameSID = "";
            if (!Utils.coerce_to_string(parameters[0], ref NameSID))
                return "Error: SID name is incorrect";

            int Sampling = 0;
            // Sampling stays 0 when the argument is absent or missing.
            if (parameters.Count > 1)
                if (!Utils.param_is_missing(parameters[1]))
                    if (!Utils.coerce_to_int(parameters[1], ref Sampling))
                        return "Error: Sampling option must be an integer or omitted";

            string strRef;
            int rows = 1;
            int cols = 1;
            // strRef, rows and cols describe the calling range; outputs is its cell count and
            // selects the result shape below.
            int outputs = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);

            byte res = 0;
            // In test-outputs mode the SID is added to the native cache first; that result is
            // overwritten by the next call and not checked.
            if (Simulation.g_TestOutputsMode)
                res = LantarioSID.LantarioSID_AddToCache(NameSID, strRef, Sampling, -1, error_buffer);

            System.IntPtr pSIDData = System.IntPtr.Zero;
            res = LantarioSID.LantarioSID_GetSIDData(out pSIDData, NameSID, strRef, Sampling, -1, error_buffer);
            // A zero result means failure, and the text held in error_buffer is returned as the
            // cell's error.
            if (res == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            int varsCount = LantarioSID_GetSIDData_VarsCount(pSIDData);
            int Variable = (-1);
            bool bScalar = false;

            // The else binds to the inner coerce check, so the range test runs only after a
            // successful conversion. Variable is 1-based: with 3 SID variables, 4 returns the
            // error ending in "(3)", and every index fails when the SID has no variables.
            if (parameters.Count > 2)
                if (!Utils.param_is_missing(parameters[2]))
                    if (!Utils.coerce_to_int(parameters[2], ref Variable))
                        return "Error: Variable must be an integer or omitted";
                    else
                    {
                        if (Variable <= 0 || Variable > varsCount)
                        {
                            string strErr = "Error: Variable must be an integer > 0 and <= Number of SID Variables";
                            strErr = strErr + "(" + varsCount + ")";
                            return strErr;
                        }

                        bScalar = true;
                    }

            if (bScalar)
            {
                // The 1-based index is shifted down by one for the zero-based native accessors.
                double dRes = LantarioSID_GetSIDData_Value(pSIDData, Variable - 1);

                // A two-cell formula gets the variable's name and value, side by side in a 1x2
                // range or stacked in a 2x1 range. Any other size receives the bare value.
                if (outputs == 2)
                {
                    CellValue[,] outputArrayRes = new CellValue[rows, cols];
                    string sValName = System.Runtime.InteropServices.Marshal.PtrToStringUni(LantarioSID_GetSIDData_VarName(pSIDData, Variable - 1)) ?? "";
                    if (cols == 2)
                    {
                        outputArrayRes[0, 0] = sValName;
                        outputArrayRes[0, 1] = dRes;
                    }
                    else
                    {
                        outputArrayRes[0, 0] = sValName;
                        outputArrayRes[1, 0] = dRes;
                    }

                    return outputArrayRes;
                }
                else
                    return dRes;
            }
            else
            {
                CellValue[,] outputArrayRes = new CellValue[rows, cols];
                // The vertical layout is tried first, so a 2x2 range with 2 variables puts names
                // in column 0 and values in column 1. Example: 3 variables in a 5x2 range fill
                // rows 0 to 2 and mark rows 3 and 4 "<empty>".
                if (cols == 2 && !(varsCount > rows))
                {
                    for (int i = 0; i < varsCount; i++)
                    {
                        string sValName = System.Runtime.InteropServices.Marshal.PtrToStringUni(LantarioSID_GetSIDData_VarName(pSIDData, i)) ?? "";
                        outputArrayRes[i, 0] = sValName;
                        outputArrayRes[i, 1] = LantarioSID_GetSIDData_Value(pSIDData, i);
                    }
                    for (int i = varsCount; i < rows; i++)
                    {
                        outputArrayRes[i, 0] = "<empty>";
                        outputArrayRes[i, 1] = "<empty>";
                    }
                }
                else if (rows == 2 && !(varsCount > cols))
                {
                    for (int i = 0; i < varsCount; i++)
                    {
                        string sValName = System.Runtime.InteropServices.Marshal.PtrToStringUni(LantarioSID_GetSIDData_VarName(pSIDData, i)) ?? "";
                        outputArrayRes[0, i] = sValName;
                        outputArrayRes[1, i] = LantarioSID_GetSIDData_Value(pSIDData, i);
                    }
                    for (int i = varsCount; i < cols; i++)
                    {
                        outputArrayRes[0, i] = "<empty>";
                        outputArrayRes[1, i] = "<empty>";
                    }
                }
                else if (rows == 1 && cols == 1 && varsCount == 1)
                {
                    outputArrayRes[0, 0] = LantarioSID_GetSIDData_Value(pSIDData, 0);
                }
                else
                {
                    // Any other shape, such as a 3x3 range or a two-column range with fewer rows
                    // than variables, returns a size error naming the accepted shapes.
                    if (varsCount == 2)
                        return "Error: The function must be entered into CellRange (2, 2)";

                    return "Error: The output size must be (2 x " + varsCount + ") or (" + varsCount + " x 2)";
                }
                return outputArrayRes;
            }
        }
    }
}
