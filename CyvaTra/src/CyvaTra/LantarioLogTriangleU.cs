using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Worksheet function LantarioLogTriangleU. It takes min, mode and max, then an optional U,
    /// bounds and shift, and returns one sample or a filled range.
    /// </summary>
    public class LantarioLogTriangleU : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioLogTriangleU";

        public LantarioLogTriangleU() : base()
        {
            // The argument order is min, mode, max, U and then four optional slots. The optional
            // slot after U is a separate argument from the required mode at index 1.
            functionParameters = new ParameterInfo[] {
                // min 
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                // mode
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                // max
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
        /// Used by the engine to validate the argument count.
        /// </summary>
        ParameterInfo[] IFunction.Parameters => this.functionParameters;

        ParameterType IFunction.ReturnType => ParameterType.Value;

        /// <summary>
        /// Not volatile: the cell recalculates only when its inputs change.
        /// </summary>
        bool IFunction.Volatile => false;

        /// <summary>
        /// A static error buffer shared across calls. The native declarations require it to be 400
        /// bytes long.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// U is at index 3 (min=0, mode=1, max=2), and the extended parameters start at index 4.
        /// </summary>
        public static int BaseParametersCount = 3; // to la odo dallo value per arriva all'ultimo parametro BASE

        /*******************************************/
        // For each of result values potential performed calculation "Actual Dimension x1"
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLogTriangle_Core(out double rc,                           // result value
            double min, double mode, double max, ref double U,                                 // standard parameters                             
            int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null,              // bounds parameters (if bounds is not required: if not presented or equal null)
            double[] pShiftValue = null,                                                       // parameter of probability shift (if probability shift is not required or presented)
            int idTwister = -1,                                                                // ID of random generator//
            byte[] error_bufer = null);                                                        // buffer for Error string, has to be 400 bytes long

        // For each of result values potential performed calculation "Actual Dimension x1"
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLogTriangleArray_Core(double[] rc,                        // result value
            int rc_len,                                                                        // length of the array for result values
            double min, double mode, double max, ref double U,                                 // standard parameters                             
            int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null,              // bounds parameters (if bounds is not required: if not presented or equal null)
            double[] pShiftValue = null,                                                       // parameter of probability shift (if probability shift is not required: if not presented)
            int idTwister = -1,                                                                // ID of random generator//
            byte[] error_bufer = null);                                                        // buffer for Error string, has to be 400 bytes long

        // interface IFunction
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams params_distrib = null;
            // U defaults to -1 when not supplied. It goes by ref, so the native call may change
            // it.
            double min = 0, rc, U = -1, mode = 0, max = 0;

            // Each of the three required values must be numeric. The first failure returns its own
            // text error.
            if (!Utils.coerce_to_double(parameters[0], ref min)) return "Error: min is not valid";
            if (!Utils.coerce_to_double(parameters[1], ref mode)) return "Error: mode is not valid";
            if (!Utils.coerce_to_double(parameters[2], ref max)) return "Error: max is not valid";

            // Count >= 4 means a U slot is present. An empty slot stays missing and is not read as
            // zero.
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
                    // A bounds failure returns the helper's error before the engine is called.
                    if (!params_distrib.ReflectDistribBounds()) return params_distrib.Error;
                    // check if we not need to calculate (only fixed twister and static value
                    if (params_distrib.IsAllowedFixedTwister())
                        if (params_distrib.IsStaticValue()) return params_distrib.GetStaticValue();
                }
            }
            /********************/
            // getting info of calculating cells
            int rows, cols;
            // rows*cols of the calling range; a single cell gives 1.
            int out_params_count = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            byte res = 0;
            /***********/
            // just one cell of result
            if (out_params_count == 1)
            {   // begin into function in dll
                // Without extended parameters, bounds and shift go as null, so none are applied.
                if (params_distrib == null)
                {
                    res = LantarioLogTriangle_Core(out rc,                           // result of calculation
                    min, mode, max, ref U,                                       // distribution parameters
                    null, null, null,                                            // bounds parameters (if bounds is not required: if not presented or equal null)
                    null,                                                        // parameter of probability shift (if probability shift is not required or presented)
                    -1, error_buffer);                                           // parameters, related to variance reduction method: correlation data and seed (if those things are not required)
                                                                                 // another variant: it is parameters fully defined by user inside function's call
                }
                else
                {
                    // The shift array is passed only when UseShiftValue is set. The generator id
                    // is always -1.
                    res = LantarioLogTriangle_Core(out rc,                           // result of calculation
                    min, mode, max, ref U,                                       // distribution parameters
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
                    // A native result of 0 is failure. The cell shows the text from error_buffer.
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else // result, possibly with corrections
                {
                    // MaxValue and MinValue map to the signed infinity markers, and other
                    // infinities map to the generic one. A finite rc is returned as is.
                    if (rc == double.MaxValue) return Utils.INFINITE_POSITIVE; else if (rc == double.MinValue) return Utils.INFINITE_NEGATIVE; else if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;
                    return rc;
                }
            }
            else
            {
                // Sized to the whole range so that one native call fills it.
                double[] rc_arr = new double[out_params_count];

                /***********/
                // range of cells
                if (params_distrib == null)
                {
                    // rc_len must equal rc_arr.Length, because the engine writes that many values.
                    res = LantarioLogTriangleArray_Core(rc_arr, out_params_count,        // result of calculation
                    min, mode, max, ref U,                                           // distribution parameters
                    null, null, null,                                                // bounds parameters (if bounds is not required: if not presented or equal null)
                    null,                                                            // parameter of probability shift (if probability shift is not required or presented)
                    -1, error_buffer);                                               // parameters, related to variance reduction method: correlation data and seed (if those things are not required)
                                                                                     // another variant: it is parameters fully defined by user inside function's call
                }
                else
                {

                    res = LantarioLogTriangleArray_Core(rc_arr, out_params_count,        // result of calculation
                    min, mode, max, ref U,                                           // distribution parameters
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
                    // Row-major fill. For example, with rows=2 and cols=2, rc_arr[2] goes to
                    // aResult[1,0].
                    CellValue[,] aResult = new CellValue[rows, cols];
                    int pos = 0;
                    for (int r = 0; r < rows; r++)
                    {
                        // return_distrib_value converts each value the same way for every cell of
                        // the range.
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
