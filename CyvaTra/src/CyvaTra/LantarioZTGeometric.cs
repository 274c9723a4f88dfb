using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;

using CyvaTra;
using System.Runtime.CompilerServices;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that samples a zero-truncated geometric distribution from p through the
    /// native library, filling one cell or an array range.
    /// </summary>
    public class LantarioZTGeometric : ICustomFunction
    {

        // size of buffer for messages from MRLLib dlls (e.g. error messages or detailed information for log file)
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioZTGeometric";

        // end of common declarations
        // custom declarations specific to this function        
        public static int BaseParametersCount = 1;

        /// <summary>
        /// Single-sample entry point. A return of 0 means failure, with the message written into
        /// error_buffer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZTGeometric_Core(
            out double rc,
            double p,
            ref double U,
            int[] pBoundsMode = null,   // used only if idTwister>-1
		    double[] pMin = null,	    // used only if idTwister>-1
		    double[] pMax = null,       // used only if idTwister>-1
		    double[] pShiftValue = null,	// used only if idTwister>-1
			int idTwister = -1,		    // position of allocated memory cell in memory holder to be used; -1 turns off updating the status of the task in memory holder 
            byte[] error_bufer = null
        );

        /// <summary>
        /// Array entry point. It fills rc with rc_len samples, and rc_len must equal the length of
        /// the array passed.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZTGeometricArray_Core(
            double[] rc, int rc_len,
            double p,
            ref double U,
            int[] pBoundsMode = null,   // used only if idTwister>-1
		    double[] pMin = null,	    // used only if idTwister>-1
		    double[] pMax = null,       // used only if idTwister>-1
		    double[] pShiftValue = null,	// used only if idTwister>-1
			int idTwister = -1,		    // position of allocated memory cell in memory holder to be used; -1 turns off updating the status of the task in memory holder 
            byte[] error_bufer = null
      );

        /// <summary>
        /// One required argument (p), then five optional ones: U at index 1, followed by the bounds
        /// and shift arguments read by CDistrExtendedParams.
        /// </summary>
        public LantarioZTGeometric()
        {
            // Declaring basic function parameters
            functionParameters = new ParameterInfo[] {
                   new ParameterInfo (ParameterType.Value) { ConvertEmptyValueToZero = false },
                   new ParameterInfo (ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                   new ParameterInfo (ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                   new ParameterInfo (ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                   new ParameterInfo (ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                   new ParameterInfo (ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        // Declaring a name to identify this function during the calculation process and within SpreadsheetControl.
        public string Name
        {
            get { return functionName; }
        }

        // Declaring function parameters
        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        // Declaring the function return type
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Value; }
        }

        // Identifying a volatile function. Evaluation is recalculated whenever the recalculation process starts.        
        bool IFunction.Volatile
        {
            // Specifying the current function as volatile. The evaluation procedure will be carried out at each recalculation
            get { return true; } 

           
        }

        // Function calculation logic
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // Stays null unless arguments beyond U are supplied. A null here selects the native
            // call with null arrays.
            CDistrExtendedParams extended_params = null; // optional parameters passed to dll for context-sensitive function validation

            double x0 = 0;
            if (!Utils.coerce_to_double(parameters[0], ref x0))
                return "Error: p is not valid";

            // -1 is the value passed when U is omitted or left empty.
            double U = -1;
            if (parameters.Count >= BaseParametersCount + 1) // if U is included
            {
                // An empty U argument keeps -1 rather than failing coercion, because empty cells
                // are not converted to 0.
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                    return "Error: U is not valid";
            }
            // With BaseParametersCount 1, this branch runs only when more than two arguments are
            // passed.
            if (parameters.Count > BaseParametersCount + 1) // if more than U is provided then there it CAN be fixed twisttesr control
            {
                extended_params = new CDistrExtendedParams(parameters, BaseParametersCount, false); // there is NO twister to specifiy for this function - it's non analytical distribution - we pass bouns & shifts to dlls in arrays (they're not to be with context-sensitive DevExpress functions)
                // A bounds error is returned as the cell text before any sampling happens.
                if (!extended_params.ReflectDistribBounds())
                    return extended_params.Error;

                // Check if static value is to be returned
                if(extended_params.IsAllowedFixedTwister())
                    if (extended_params.IsStaticValue())
                        return extended_params.GetStaticValue();
            }

            // Check if context is ok
            int Nb_rows, Nb_columns; // these are the numbers of COLUMNS and ROWS in the range to return (or 1 and 1 if the function called as scalar)
            // count is Nb_rows times Nb_columns of the calling range, for example 4 rows by 1
            // column gives 4. It is 1 for a scalar call.
            int count = Utils.GetOutputCellsCount(out Nb_rows, out Nb_columns, ref context);

            byte nRes = 0;

            // 1. Handle the case when range to fill values in ONE cell only (i.e. function called as a scalar function)
            if (count == 1)
            {
                double rc = 0;
                if (extended_params == null)
                {
                    // idTwister is -1, so the native side does no memory-holder status updates.
                    nRes = LantarioZTGeometric_Core(out rc, x0, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array is passed only when UseShiftValue is set. Otherwise null is
                    // passed.
                    nRes = LantarioZTGeometric_Core(
                      out rc, x0, ref U,
                      extended_params.pBoundsMode, extended_params.pMin, extended_params.pMax, extended_params.UseShiftValue ? extended_params.pShift : null, // the arrays remain constant during simulation (no context-switching, as context-switching occurs with GUID keys only)
                      -1, error_buffer);
                    extended_params = null;
                }

                // error_buffer is static and shared by every call of this class, so the message is
                // read straight after the failing call.
                if (nRes == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // Double.MaxValue and Double.MinValue are sentinels for plus and minus infinity,
                // and they are mapped to the marker strings.
                if (rc == Double.MaxValue)   // this will return 1E308
                    return Utils.INFINITE_POSITIVE; // we can't fit Infinite or NaN in double - instead prduce sting doing the same work for Excel in Excel handler
                else if (rc == Double.MinValue) // this will return -1E308
                    return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(rc)) // this can be NaN, e.g. normal(0.8, NA(),1, true)
                    return Utils.INFINITE_ALL;
                else
                    return rc;
            }
            else
            {// 2. Handle the case when range is array, so that the function called as an array formula 
                // The array call writes exactly count values, which must match the range size.
                double[] rcArr = new double[count];
                if (extended_params == null)
                {
                    nRes = LantarioZTGeometricArray_Core(rcArr, count, x0, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    nRes = LantarioZTGeometricArray_Core(
                        rcArr, count, x0, ref U,
                        extended_params.pBoundsMode, extended_params.pMin, extended_params.pMax, extended_params.UseShiftValue ? extended_params.pShift : null, // the arrays remain constant during simulation (no context-switching, as context-switching occurs with GUID keys only)
                        -1, error_buffer);
                    extended_params = null;
                }

                if (nRes == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // Declare an object to return
                CellValue[,] rcArray = new CellValue[Nb_rows, Nb_columns];
                // The samples fill the range in row-major order, so index n = i * Nb_columns + j.
                int n = 0;
                for (int i = 0; i < Nb_rows; ++i)
                {
                    for (int j = 0; j < Nb_columns; ++j)
                        rcArray[i, j] = Utils.return_distrib_value(rcArr[n++]);  // create infinite values if all ok               
                }
                return rcArray;
    
            }

        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

    }



}
