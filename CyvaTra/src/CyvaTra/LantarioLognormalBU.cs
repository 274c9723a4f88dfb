using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Worksheet function LantarioLognormalBU. It checks mu, sigma and Base, reads an optional U
    /// plus optional bounds and shift, and then calls the native engine once for one cell or once
    /// for a whole output range.
    /// </summary>
    public class LantarioLognormalBU : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioLognormalBU";

        public LantarioLognormalBU() : base()
        {
            // The order here is the argument order the sheet uses: mu, sigma, Base, U, then four
            // optional slots. BaseParametersCount and CDistrExtendedParams both index by this
            // order, so reordering breaks parsing.
            functionParameters = new ParameterInfo[] {
                // mu 
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                // sigma
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                // Base
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                // U
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                // mode
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                // bounds min
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                // bounds max
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                // shift
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        /*******************************************/
        // interface ICustomFunction
        public string Name => this.functionName;

        /// <summary>
        /// The spreadsheet engine reads this array to validate calls. Adding or removing entries
        /// changes how many arguments a formula may pass.
        /// </summary>
        ParameterInfo[] IFunction.Parameters => this.functionParameters;

        ParameterType IFunction.ReturnType => ParameterType.Value;

        /// <summary>
        /// Not volatile, so the cell recalculates only when an input changes and not on every
        /// recalculation.
        /// </summary>
        bool IFunction.Volatile => false;

        /// <summary>
        /// One static buffer is shared by every call. The native functions write their error text
        /// into it, and their declarations require exactly 400 bytes, so the size must not change.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// This is the index of U in the parameter list: mu=0, sigma=1, Base=2, U=3. The optional
        /// extended parameters start at index 4.
        /// </summary>
        public static int BaseParametersCount = 3; // to la odo dallo value per arriva all'ultimo parametro BASE

        /*******************************************/
        // For each of result values potential performed calculation "Actual Dimension x1"
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLognormalB_Core(out double rc,                           // result value
            double mu, double sigma, double Base, ref double U,                                // standard parameters                             
            int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null,              // bounds parameters (if bounds is not required: if not presented or equal null)
            double[] pShiftValue = null,                                                       // parameter of probability shift (if probability shift is not required or presented)
            int idTwister = -1,                                                                // ID of random generator//
            byte[] error_bufer = null);                                                        // buffer for Error string, has to be 400 bytes long

        // For each of result values potential performed calculation "Actual Dimension x1"
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLognormalBArray_Core(double[] rc,                        // result value
            int rc_len,                                                                        // length of the array for result values
            double mu, double sigma, double Base, ref double U,                                // standard parameters                             
            int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null,              // bounds parameters (if bounds is not required: if not presented or equal null)
            double[] pShiftValue = null,                                                       // parameter of probability shift (if probability shift is not required: if not presented)
            int idTwister = -1,                                                                // ID of random generator//
            byte[] error_bufer = null);                                                        // buffer for Error string, has to be 400 bytes long

        // interface IFunction
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams params_distrib = null;
            // U starts at -1 and stays -1 when the U argument is absent or missing. It is passed
            // by ref, so the native call may overwrite it.
            double mu = 0, rc, U = -1, sigma = 0, Base = 0;

            // Each required value is checked before any native work. The first one that is not
            // numeric ends the call with a text error.
            if (!Utils.coerce_to_double(parameters[0], ref mu)) return "Error: mu is not valid";
            if (!Utils.coerce_to_double(parameters[1], ref sigma)) return "Error: sigma is not valid";
            if (!Utils.coerce_to_double(parameters[2], ref Base)) return "Error: Base is not valid";

            // Count >= 4 means a U slot exists, even if it is empty. ConvertEmptyValueToZero=false
            // lets param_is_missing tell an empty slot apart from 0.
            if (parameters.Count >= BaseParametersCount + 1)
            { // it is Parameter U and may be other parameters
                /*******/
                // retrieve parameter U, if it is not missed
                if (!Utils.param_is_missing(parameters[BaseParametersCount])) // param U is not missed (it is First parameter after 'Fixed' parameters)
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U)) return "Error: U is not valid";
                }
                /*****************************/
                // in this case other parameters are presented -> need to reflect their meaning inside this method
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // in this case there are other parameters (starting after U)
                    params_distrib = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // If the bounds cannot be reflected, the call returns before the engine is
                    // called, with the error text the helper produced.
                    if (!params_distrib.ReflectDistribBounds()) return params_distrib.Error;
                    // check if we not need to calculate (only fixed twister and static value
                    if (params_distrib.IsAllowedFixedTwister())
                        if (params_distrib.IsStaticValue()) return params_distrib.GetStaticValue();
                }
            }
            /********************/
            // getting info of calculating cells
            int rows, cols;
            // rows*cols of the calling range. A formula in a single cell gives 1 and takes the
            // scalar path.
            int out_params_count = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            byte res = 0;
            /***********/
            // just one cell of result
            if (out_params_count == 1)
            {   // begin into function in dll
                // With no extended parameters, all bounds and shift pointers go out as null, which
                // the native declaration treats as "not required".
                if (params_distrib == null)
                {
                    res = LantarioLognormalB_Core(out rc,                            // result of calculation
                    mu, sigma, Base, ref U,                                      // distribution parameters
                    null, null, null,                                            // bounds parameters (if bounds is not required: if not presented or equal null)
                    null,                                                        // parameter of probability shift (if probability shift is not required or presented)
                    -1, error_buffer);                                           // parameters, related to variance reduction method: correlation data and seed (if those things are not required)
                                                                                 // another variant: it is parameters fully defined by user inside function's call
                }
                else
                {
                    // The shift array is sent only when UseShiftValue is set. Otherwise null tells
                    // the engine not to apply a shift. idTwister is always -1 here.
                    res = LantarioLognormalB_Core(out rc,                            // result of calculation
                    mu, sigma, Base, ref U,                                      // distribution parameters
                    params_distrib.pBoundsMode, params_distrib.pMin, params_distrib.pMax,        // bounds parameters (if bounds is not required: if not presented or equal null)
                    params_distrib.UseShiftValue ? params_distrib.pShift : null, // parameter of probability shift (if probability shift is not required or presented)
                    -1, error_buffer);                                           // parameters, related to variance reduction method: correlation data and seed (if those things are not required)
                                                                                 // another variant: it is parameters fully defined by user inside function's call
                    params_distrib = null;
                }
                /************/
                // prepare output values
                if (res == 0) // error respond
                {   // Error respond by library function has format: ?Error from library: conc_str(errors as codes and comments)conc_str(file name, where error is raised, and raise line number)
                    // A return code of 0 means failure. The reply is then built from error_buffer
                    // instead of rc.
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else // result, possibly with corrections
                {
                    // The engine reports infinities as the double extremes. MaxValue maps to
                    // positive, MinValue to negative, and any other infinity to the generic
                    // marker. Only a finite rc is returned as a number.
                    if (rc == double.MaxValue) return Utils.INFINITE_POSITIVE; else if (rc == double.MinValue) return Utils.INFINITE_NEGATIVE; else if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;
                    return rc;
                }
            }
            else
            {
                // Sized to the whole output range so that one native call fills every cell.
                double[] rc_arr = new double[out_params_count];

                /***********/
                // range of cells
                if (params_distrib == null)
                {
                    // The array variant takes the length explicitly. It must equal rc_arr.Length,
                    // or the engine would write past the end.
                    res = LantarioLognormalBArray_Core(rc_arr, out_params_count,         // result of calculation
                    mu, sigma, Base, ref U,                                          // distribution parameters
                    null, null, null,                                                // bounds parameters (if bounds is not required: if not presented or equal null)
                    null,                                                            // parameter of probability shift (if probability shift is not required or presented)
                    -1, error_buffer);                                               // parameters, related to variance reduction method: correlation data and seed (if those things are not required)
                                                                                     // another variant: it is parameters fully defined by user inside function's call
                }
                else
                {

                    res = LantarioLognormalBArray_Core(rc_arr, out_params_count,         // result of calculation
                    mu, sigma, Base, ref U,                                          // distribution parameters
                    params_distrib.pBoundsMode, params_distrib.pMin, params_distrib.pMax, // bounds parameters (if bounds is not required: if not presented or equal null)
                    params_distrib.UseShiftValue ? params_distrib.pShift : null,     // parameter of probability shift (if probability shift is not required or presented)
                    -1, error_buffer);                                               // parameters, related to variance reduction method: correlation data and seed (if those things are not required)
                                                                                     // another variant: it is parameters fully defined by user inside function's call
                    params_distrib = null;
                }
                /************/
                // prepare output values
                if (res == 0) // error respond
                {   // Error respond by library function has format: ?Error from library: conc_str(errors as codes and comments)conc_str(file name, where error is raised, and raise line number)
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else // result, possibly with corrections
                {
                    // Filled row by row. For example, with rows=2 and cols=3, rc_arr[4] lands in
                    // aResult[1,1].
                    CellValue[,] aResult = new CellValue[rows, cols];
                    int pos = 0;
                    for (int r = 0; r < rows; r++)
                    {
                        // Each value goes through return_distrib_value, so the cells of a range
                        // get the same conversion of special values as the single-cell path.
                        for (int c = 0; c < cols; c++) aResult[r, c] = Utils.return_distrib_value(rc_arr[pos++]);
                    }
                    return aResult;
                }
            }
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return this.functionName;
        }
    }
}
