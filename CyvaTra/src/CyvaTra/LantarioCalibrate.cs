/*
 * Exposes a spreadsheet function that reads a distribution expression and an array of numbers,
 * passes both to the native LantarioCalibrate_LIBCore routine and returns its single numeric
 * result. Utils.GetDistributionExpressionOnly reduces the first argument to its expression text,
 * and CDigitsArray.InitArray turns the second into a double array with a count. If either step
 * fails, evaluation ends with an error string. A native return of 0 yields the text built from the
 * shared error buffer instead of a number.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Collections;
using System.Globalization;
using Excel = DevExpress.Spreadsheet;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using Microsoft.Win32;
using DevExpress.Data;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Collections.Immutable;
using System.Diagnostics.Metrics;
using NLog;

///
/// <summary>
/// CyvaTra function definition
/// </summary>
namespace CyvaTra
{
    public class LantarioCalibrate : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

		/// <summary>
		/// Distr is marshalled as a narrow LPStr string and data is passed along with its element
		/// count. A byte result of 0 signals failure, with the message in error_buffer.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern byte LantarioCalibrate_LIBCore(out double rc,
													[MarshalAs(UnmanagedType.LPStr)] string Distr,
                                                    [MarshalAs(UnmanagedType.LPArray,
                                              SizeParamIndex = 2), Out()] double[] data,
                                              int data_length, 											  
											  [MarshalAs(UnmanagedType.LPArray), Out()] byte[] error_buffer);

        /// <summary>
        /// Static, so every instance of this class shares one buffer and reuses it on each call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        string functionName = "LantarioCalibrate";
         /// <summary>Constructor</summary>
        public LantarioCalibrate() 
        {
            // The second argument is declared as an Array, so a range or array constant arrives
            // whole rather than as one value.
            this.functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Value){ ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Array){ ConvertEmptyValueToZero = false}
            };
        }
        /// <summary>Name of the function</summary>
        public string Name
        {
            get
            {
                return this.functionName;
            }
        }
        ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return this.functionParameters;
            }
        }
        ParameterType IFunction.ReturnType
        {
            get
            {
                return ParameterType.Value;
            }
        }
        bool IFunction.Volatile
        {
            get
            {
                // Volatile, so the spreadsheet recalculates this on every recalculation and not
                // only when an input changes.
                return true;
            }
        }
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, DevExpress.Spreadsheet.Functions.EvaluationContext context)
        {
            string fDistr = "";
            if (Utils.GetDistributionExpressionOnly(parameters[0], out fDistr) == false) return "Error: Frequency Distribution is not valid";
            double[] data;
            int l_nElementsCount;
            // The count given to the native call is the l_nElementsCount filled here.
            if (CDigitsArray.InitArray(parameters[1], out data, out l_nElementsCount, true)==false) return Utils.ReturnErrorStr("Error: {data} array is not valid");
            double rc = 0;
            byte rslt = LantarioCalibrate_LIBCore(out rc, fDistr, data, l_nElementsCount, error_buffer);
            if (rslt == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);               
            }
             return rc;
        }
        string IFunction.GetName(CultureInfo culture)
        {
            return this.functionName;
        }
    }
}
