/*
 * Exposes a spreadsheet function that fits a data array through a native library call and writes
 * the fitted values into the cells holding the formula. Evaluate sizes the output from that range,
 * then reads the data, truncation bounds, an optional uncertainty flag and an optional U. It calls
 * the native fit once into a buffer of that size and copies the buffer into a result matrix. A
 * failed read or a native status other than 1 makes it return error text instead.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Collections;
using System.Globalization;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;
using CyvaTra.mrlDiagnostics;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function LantarioLognormalBFit. It fits the data column through the native
    /// engine and spills the fitted parameters into the cells the formula occupies. On failure it
    /// returns an error text.
    /// </summary>
    public class LantarioLognormalBFit : ICustomFunction
    {
        // the function parameters
        private readonly ParameterInfo[] functionParameters = new ParameterInfo[] {new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false }, new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } };

        /// <summary>
        /// Native fit entry point. It fills up to rc_len entries of rc and returns a status byte
        /// that Evaluate counts as success only when it equals 1. The uncertainty flag goes in as a
        /// one-element int array.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLognormalBFit_Core(int idTwister, double[] rc, double[] data, int data_len, int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double U = 1e+100, int rc_len = 1, byte bCahingFunction = 0);

        //inicialization of customFunctionName
        string functionName = "LantarioLognormalBFit";

        public LantarioLognormalBFit()
        {
        }

        public string Name
        {
            get { return functionName; }
        }

        // the parameters for the function
        ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return functionParameters;
            }
        }

        // type of values the function returns
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Reference; }
        }

        // if function is volatile, the result is recalculated every time any worksheet cell has changed
        bool IFunction.Volatile
        {
            get { return true; }
        }

        // function implementation
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            //function body
            String strRef;
            int outSheetCols = 0;
            int outSheetRows = 0;
            // The output size is read first since it fixes the length of rc and the shape of the
            // returned matrix. Rows and columns come back through the out arguments.
            int iOutParams = Utils.GetOutputCellsCount(out strRef, out outSheetRows, out outSheetCols, ref context);
            // Evaluate input parameters

            double[] data;
            int data_len;
            // Reads the first argument into a double array and its length. If that fails,
            // evaluation ends before any native call.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len)) return Utils.ReturnErrorStr("Error: data must be a valid array!");

            double cMin;
            double cMax;
            // cMin and cMax are not formula arguments. Utils provides them, and they reach the
            // core unchanged.
            Utils.CheckTruncData(out cMin, out cMax);

            bool bd = false;
            if (parameters.Count > 1)
            {
                // When a second argument is present it must read as a boolean. Otherwise bd stays
                // false and the core receives 0.
                if (!Utils.GetDefaultArgBool(parameters[1], ref bd))
                    return "Error: Uncertainty must boolean";
            }

            // U stays Utils.FITPARAM_INFINITY unless a third argument exists and reads as a
            // double.
            double U = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgDouble(parameters[2], ref U))
                    return "Error: U must be value in [0,1]";
            }

            // Evaluate output parameters matrix
            double[] rc = new double[iOutParams];
            // idTwister is passed as -1 and the caching flag as 0. rc_len is iOutParams, so the
            // core knows how many entries of rc to fill.
            if (LantarioLognormalBFit_Core(-1, rc, data, data_len, new int[] {(bd ? 1 : 0)}, cMin, cMax, U, iOutParams, 0) != 1)
                return Utils.GetFitCoreError();

            CellValue[,] oRc = new CellValue[outSheetRows, outSheetCols];
            int ii = 0;
            // Copies rc row by row. Example: a 2-by-3 range with iOutParams 4 fills (0,0), (0,1),
            // (0,2) and (1,0), then returns immediately, leaving the last two cells unassigned.
            // When iOutParams exceeds rows times columns, the loops end and the surplus values are
            // dropped.
            for (int r = 0; r < outSheetRows; r++)
            {
                for (int c = 0; c < outSheetCols; c++)
                {
                    oRc[r, c] = rc[ii++];
                    if (ii == iOutParams)
                        return oRc;
                }
            }

            return oRc;
        }
        
        /// <summary>
        /// The culture argument is ignored, so the name is the same in every locale.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }

}
