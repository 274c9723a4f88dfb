/*
 * Exposes a native aggregate calculation as a volatile spreadsheet function that takes an integer
 * N, a distribution expression and up to three optional numbers (deductible, maximum limit,
 * time-out). Evaluate checks and converts the arguments in order and returns a text error at the
 * first one it rejects. It then makes one call into the native library. That call reports success
 * through its byte return value and its number through an out parameter. On failure, the message
 * the call wrote into the shared static error buffer is returned instead.
 */
using DevExpress.Spreadsheet.Functions;
using System.Globalization;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioAggregateDeduct : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        // Define an array that describes the function's parameters.
        private readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[]
        {
            // Information about the first function argument.
            new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value,
                DevExpress.Spreadsheet.Functions.ParameterAttributes.None)
            { ConvertEmptyValueToZero=false },

            // Information about the second function argument.
            new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.None)
            { ConvertEmptyValueToZero=false },
            // Information about the third function argument.
            new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.HasDefaultValue)
            { ConvertEmptyValueToZero=false },
            // Information about the 4th function argument.
            new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.HasDefaultValue)
            { ConvertEmptyValueToZero=false },

            // Information about the 5th function argument.
            new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.HasDefaultValue)
            { ConvertEmptyValueToZero=false }
        };

        /// <summary>
        /// Static, so one buffer is shared by every instance of this function. It is passed to each
        /// native call and read back only when that call returns 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Both Name and GetName return this, so the formula name is the same for every culture.
        /// </summary>
        private string functionName = "LantarioAggregateDeduct";

        public LantarioAggregateDeduct()
        {
        }

        /// <summary>
        /// Native entry point that returns 0 on failure and otherwise leaves the result in rc. The
        /// NaN defaults match the values Evaluate uses for omitted optional arguments.
        /// CharSet.Unicode marshals Distribution as a UTF-16 string.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", ExactSpelling = false, CharSet = CharSet.Unicode)]
        public static extern byte LantarioAggregateDeduct_LIBCore(out double rc, int N,
                                                    string Distribution,
                                                    double Deductible= double.NaN,
                                                    double MaxLimit = double.NaN,
                                                    double TimeOut = double.NaN,
                                                    int idTwister = -1,
                                                    byte[] error_bufer = null);

        // This function's name.
        public string Name
        {
            get { return functionName; }
        }

        DevExpress.Spreadsheet.Functions.ParameterInfo[] DevExpress.Spreadsheet.Functions.IFunction.Parameters
        {
            // Return the function's parameters.
            get { return functionParameters; }
        }

        DevExpress.Spreadsheet.Functions.ParameterType DevExpress.Spreadsheet.Functions.IFunction.ReturnType
        {
            // Declare that the function returns a numerical value.
            get { return DevExpress.Spreadsheet.Functions.ParameterType.Value; }
        }

        bool DevExpress.Spreadsheet.Functions.IFunction.Volatile
        {
            // Declare that the result must be recalculated every time.
            get { return true; }
        }

        // Perform the function's calculations, and return the result as a parameter value.
        DevExpress.Spreadsheet.Functions.ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(System.Collections.Generic.IList<DevExpress.Spreadsheet.Functions.ParameterValue> parameters, DevExpress.Spreadsheet.Functions.EvaluationContext context)
        {
            int N = 0;
            // N is required, and a missing argument gets a different error text from a value that
            // cannot be converted to an integer.
            if (Utils.param_is_missing(parameters[0])) return ("Error: N is missing");
            if (!Utils.coerce_to_int(parameters[0], ref N)) return ("Error: N must be a value");

          
            //Severity
            string Distribution;
            // Distribution reaches the native call as text. An argument rejected here ends the
            // evaluation with a message that points to the help file.
            if (!Utils.GetDistributionExpressionOnly(parameters[1], out Distribution))
            {
                
                return ("Error: Distribution is not valid. Please refer to the help file for allowed options");
            }

            // NaN marks an optional value the caller left out. Each of the three optional
            // arguments keeps NaN unless the parameter list is long enough to contain it.
            double Deductible = double.NaN;
            if (parameters.Count > 2)
            {
                if (!Utils.coerce_to_double(parameters[2], ref Deductible)) return ("Error: Deductible isnot valid");
            }
            double MaxLimit = double.NaN;
            if (parameters.Count > 3)
            {
                if (!Utils.coerce_to_double(parameters[3], ref MaxLimit)) return ("Error: MaxLimit isnot valid");
            }
            double TimeOut = double.NaN;
            if (parameters.Count > 4)
            {
                // Unlike Deductible and MaxLimit, a failed conversion of the time-out does not end
                // the evaluation.
                Utils.coerce_to_double(parameters[4], ref TimeOut);
            }

            byte result = 0;
            double rc = 0;
            // idTwister is passed as -1, the same value the declaration uses as its default.
            result = LantarioAggregateDeduct_LIBCore(out rc, N, Distribution, Deductible, MaxLimit, TimeOut, -1, error_buffer);
            
            // A zero return means the native call failed, so the error text it left in
            // error_buffer becomes the cell value instead of rc.
            if (result == 0)
            {
                return (Utils.ReturnErrorStr(ref error_buffer));
            }
            else
            {
                return (rc);
            }
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
