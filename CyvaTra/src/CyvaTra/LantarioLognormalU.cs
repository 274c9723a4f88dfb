using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Worksheet function LantarioLognormalU. It takes mu and sigma, an optional U, optional bounds
    /// and shift, and returns one sample or a filled range.
    /// </summary>
    public class LantarioLognormalU : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioLognormalU";

        public LantarioLognormalU() : base()
        {
            // The argument order is mu, sigma, U and four optional slots. The indexes below and
            // CDistrExtendedParams rely on it.
            functionParameters = new ParameterInfo[] {
                    // mu 
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                    // sigma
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
        /// Tells the engine how many arguments the formula may take.
        /// </summary>
        ParameterInfo[] IFunction.Parameters => this.functionParameters;

        ParameterType IFunction.ReturnType => ParameterType.Value;

        /// <summary>
        /// Not volatile: the cell recalculates only when its inputs change.
        /// </summary>
        bool IFunction.Volatile => false;

        /// <summary>
        /// A static buffer shared by all calls that receives the native error text. It must stay
        /// 400 bytes long.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// U is at index 2 and the extended parameters start at index 3.
        /// </summary>
        public static int BaseParametersCount = 2; // to la odo dallo value per arriva all'ultimo parametro BASE

        /*******************************************/
        // For each of result values potential performed calculation "Actual Dimension x1"
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLognormal_Core(out double rc,                  // result value
            double mu, double sigma, ref double U,                                     // standard parameters                             
            int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null,    // bounds parameters (if bounds is not required: if not presented or equal null)
            double[] pShiftValue = null,                                             // parameter of probability shift (if probability shift is not required or presented)
            int idTwister = -1,                                                      // ID of random generator 
            byte[] error_bufer = null);                                              // buffer for Error string, has to be 400 bytes long

        // For each of result values potential performed calculation "Actual Dimension x1"
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLognormalArray_Core(double[] rc,               // result value
            int rc_len,                                                              // length of the array for result values
            double mu, double sigma, ref double U,                                     // standard parameters                             
            int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null,    // bounds parameters (if bounds is not required: if not presented or equal null)
            double[] pShiftValue = null,                                             // parameter of probability shift (if probability shift is not required or presented)
            int idTwister = -1,                                                      // ID of random generator 
            byte[] error_bufer = null);                                              // buffer for Error string, has to be 400 bytes long

        // interface IFunction
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams params_distrib = null;
            // U stays -1 unless a numeric U is supplied. It is passed by ref, so the native call
            // may rewrite it.
            double mu = 0, rc, U = -1, sigma = 0;

            // The required values are checked first. A non-numeric one returns a text error before
            // any native call.
            if (!Utils.coerce_to_double(parameters[0], ref mu)) return "Error: mu is not valid";
            if (!Utils.coerce_to_double(parameters[1], ref sigma)) return "Error: sigma is not valid";
            // Count >= 3 means a U slot exists. Because empty values are not turned into zero, an
            // empty slot reads as missing.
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
                    // If the bounds cannot be reflected, the call ends with the helper's error
                    // text.
                    if (!params_distrib.ReflectDistribBounds()) return params_distrib.Error;
                    // check if we not need to calculate (only fixed twister and static value
                    if (params_distrib.IsAllowedFixedTwister())
                        if (params_distrib.IsStaticValue()) return params_distrib.GetStaticValue();
                }
            }
            // getting info of calculating cells
            int rows, cols;
            // rows*cols of the calling range; a single cell gives 1.
            int out_params_count = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            byte res = 0;
            /***********/
            // just one cell of result
            if (out_params_count == 1)
            {   // begin into function in dll
                // With no extended parameters, bounds and shift are null, so none are applied.
                if (params_distrib == null)
                {
                    res = LantarioLognormal_Core(out rc,                                      // result of calculation
                    mu, sigma, ref U,                                          // distribution parameters
                    null, null, null,                                            // bounds parameters (if bounds is not required: if not presented or equal null)
                    null,                                                        // parameter of probability shift (if probability shift is not required or presented)
                    -1, error_buffer);                                           // parameters, related to variance reduction method: correlation data and seed (if those things are not required)
                                                                                 // another variant: it is parameters fully defined by user inside function's call
                }
                else
                {
                    // The shift array is passed only when UseShiftValue is true. idTwister is
                    // fixed at -1.
                    res = LantarioLognormal_Core(out rc,                                      // result of calculation
                    mu, sigma, ref U,                                          // distribution parameters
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
                    // A zero return code means an error. The reply is read from error_buffer.
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else // result, possibly with corrections
                {
                    // The double extremes from the engine become the signed infinity markers, and
                    // any other infinity becomes the generic marker.
                    if (rc == double.MaxValue) return Utils.INFINITE_POSITIVE; else if (rc == double.MinValue) return Utils.INFINITE_NEGATIVE; else if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;
                    return rc;
                }
            }
            else
            {
                // One element per output cell.
                double[] rc_arr = new double[out_params_count];

                /***********/
                // range of cells
                if (params_distrib == null)
                {
                    // rc_len must equal the array length, since the engine fills that many values.
                    res = LantarioLognormalArray_Core(rc_arr, out_params_count,              // result of calculation
                    mu, sigma, ref U,                                             // distribution parameters
                    null, null, null,                                                // bounds parameters (if bounds is not required: if not presented or equal null)
                    null,                                                            // parameter of probability shift (if probability shift is not required or presented)
                    -1, error_buffer);                                               // parameters, related to variance reduction method: correlation data and seed (if those things are not required)
                                                                                     // another variant: it is parameters fully defined by user inside function's call
                }
                else
                {

                    res = LantarioLognormalArray_Core(rc_arr, out_params_count,              // result of calculation
                    mu, sigma, ref U,                                             // distribution parameters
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
                    // Row-major fill. For example, with cols=4, rc_arr[5] goes to aResult[1,1].
                    CellValue[,] aResult = new CellValue[rows, cols];
                    int pos = 0;
                    for (int r = 0; r < rows; r++)
                    {
                        // Every value passes through return_distrib_value, matching the handling
                        // of special values in the scalar path.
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
