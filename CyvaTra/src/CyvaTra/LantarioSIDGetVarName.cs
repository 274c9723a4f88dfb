/*
 * Returns variable names of a named SID from the native library, as a volatile spreadsheet custom
 * function. Evaluate follows the same steps as LantarioSID, with sampling fixed at 0 and no
 * sampling argument. Those steps are optional caching in test-outputs mode, fetching the SID
 * handle for the calling range and reading the variable count. A 1-based index returns that single
 * name. Without an index the names fill the calling range row by row, as many as both the range
 * and the SID allow.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;

namespace CyvaTra
{
    public class LantarioSIDGetVarName : ICustomFunction
    {
        /// <summary>
        /// Required SID name, then an optional 1-based variable index; empty values are not turned
        /// into 0.
        /// </summary>
        readonly ParameterInfo[] functionParameters = new[] {
            new ParameterInfo (ParameterType.Reference, ParameterAttributes.Required){ ConvertEmptyValueToZero = false },
            new ParameterInfo (ParameterType.Reference, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
        };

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

        private string functionName = "LantarioSIDGetVarName";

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

        bool IFunction.Volatile
        {
            // Volatile, so the names are fetched again on every recalculation.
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

            // There is no sampling argument here, so 0 is always passed to the native calls.
            int Sampling = 0;

            string strRef;
            int rows = 1;
            int cols = 1;
            // outputs is the calling range's cell count, used below to cap how many names are
            // written.
            int outputs = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);

            byte res = 0;
            if (Simulation.g_TestOutputsMode)
                res = LantarioSID_AddToCache(NameSID, strRef, Sampling, -1, error_buffer);

            System.IntPtr pSIDData = System.IntPtr.Zero;
            res = LantarioSID_GetSIDData(out pSIDData, NameSID, strRef, Sampling, -1, error_buffer);
            // A zero result returns the text held in error_buffer as the cell's error.
            if (res == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            int varsCount = LantarioSID_GetSIDData_VarsCount(pSIDData);
            int Variable = (-1); //if not present then array will be returned
            bool bScalar = false;

            // The else binds to the inner coerce check, so the range test runs only after a
            // successful conversion; e.g. with 3 variables, 0 or 4 gives the error ending in
            // "(3)".
            if (parameters.Count > 1)
                if (!Utils.param_is_missing(parameters[1]))
                    if (!Utils.coerce_to_int(parameters[1], ref Variable))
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
                //Description is wanted of a specific variable in the SID
                string sValName = System.Runtime.InteropServices.Marshal.PtrToStringUni(LantarioSID_GetSIDData_VarName(pSIDData, Variable - 1)) ?? "";
                return sValName;
            }
            else
            {
                //the whole array of description should be returned
                int cellCount = System.Math.Min(outputs, varsCount);
                CellValue[,] outputArrayRes = new CellValue[rows, cols];
                int k = 0;
                bool bBreakFromLoop = false;
                // k walks the variables in the same row-major order as the cells; the flag carries
                // the inner break out of the outer loop.
                for (int i = 0; i < rows; i++)
                {
                    for (int j = 0; j < cols; j++)
                    {
                        string sValName = System.Runtime.InteropServices.Marshal.PtrToStringUni(LantarioSID_GetSIDData_VarName(pSIDData, k)) ?? "";
                        outputArrayRes[i, j] = sValName;
                        k++;
                        if (k == cellCount)
                        {
                            bBreakFromLoop = true;
                            break;
                        }
                    }
                    if (bBreakFromLoop)
                        break;
                }
                return outputArrayRes;
            }
        }
    }
}
