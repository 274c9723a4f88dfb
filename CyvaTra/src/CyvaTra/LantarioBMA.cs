/*
 * Spreadsheet function LantarioBMA that checks a list of fit-object formulas, optional priors and
 * an optional U, then makes two calls into ModelRisk_CoreForLIB.dll. LantarioBMA_LIBCore first
 * turns the fit objects and priors into one weight each. LantarioCombined_Array_LIBCore then
 * combines the same fit objects with those weights into one value per cell of the output range.
 * The weights array links the two calls, so their order is fixed. Failures come back as strings:
 * either a validation message, or the text the core left in the class-wide static error_buffer
 * when a call returned 0.
 */
namespace CyvaTra
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;

    // Import spreadsheet-related classes and interfaces.
    using DevExpress.Spreadsheet;
    using DevExpress.Spreadsheet.Functions;

    // Inherit from the "ICustomFunction" interface.
    public class LantarioBMA : ICustomFunction
    {

        // Declare the name of your function.
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Name and GetName both return this, whatever the culture.
        /// </summary>
        string functionName = "LantarioBMA";
        ///////////////////////////////////////////////////////////
        public LantarioBMA()
        {
            // Arguments in order: fit objects (required), priors (optional), U (optional, at index
            // BaseParametersCount). ConvertEmptyValueToZero is false, so blank cells are not
            // passed on as 0.
            functionParameters = new ParameterInfo[] {new ParameterInfo(ParameterType.Array, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }
        /////////////////////////////////////////////////////////
        //call LantarioBMA_LIBCore of modelrisk dll
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll",
            CharSet = System.Runtime.InteropServices.CharSet.Unicode,
            EntryPoint = "LantarioBMA_LIBCore",
            CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern byte LantarioBMA_LIBCore(
            double [] weights,
            int Fit_objects_number,
            string [] FitObjectsList,
            string [] FitObjectsListFormula,
            string [] FitObjectsListAdress,
            double [] Priors,
            string BMACurrentSheet, byte []  error_buffer);
        //call LantarioCombined_Array_LIBCore of modelrisk dll
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll",
            CharSet = System.Runtime.InteropServices.CharSet.Unicode,
            EntryPoint = "LantarioCombined_Array_LIBCore")]
        public static extern byte LantarioCombined_Array_LIBCore(double[] rc, int rc_len, string[] lpstrDistributionArray,
        double[] Weights, int DistributionsCount, [Optional, DefaultParameterValue((Object)null)] double[] pU, [Optional, DefaultParameterValue((Object)(-1))] int idTwister, [Optional, DefaultParameterValue((Object)null)] byte[] error_bufer);
        ////////////////////////////////////////////////////////////
        public string Name
        { get { return functionName; } }
        /////////////////////////////////////////////////////////////
        // Init array of parameter descriptions to use during function evaluation.
        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }
        // Specify the return type.
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Value; }
        }
        // Specify whether your function is volatile.
        bool IFunction.Volatile
        {
            // Volatile, so it is evaluated again on every recalculation; the splice functions in
            // this program return false here.
            get { return true; }
        }
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            //output cells count
            int rows = 1, cols = 1;
            // rows and cols give the shape of the output range, which the returned array is laid
            // out in; output_cells_count sizes the result buffer for the combined call.
            int output_cells_count = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            //U
            double U = -1;
            // U keeps -1 when the third argument is absent or missing, and is still sent to the
            // core as a one-element array.
            if (parameters.Count > LantarioBMA.BaseParametersCount)
            {
                if (!Utils.param_is_missing(parameters[LantarioBMA.BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[LantarioBMA.BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }
            }

            string[] FitObjectsList;
            string[] FitObjectsListAdress;
            string[] FitObjectsListFormula;
            if (!Utils.GetFitDistributionsArray(parameters[0],
               out FitObjectsList, out FitObjectsListAdress,
               out FitObjectsListFormula))
            {
                return "Error: {FitObjects} is not valid";
            }
            //check fitobjects
            if (FitObjectsList == null || FitObjectsListAdress == null || FitObjectsListFormula == null)
                return "N/A";

            // Each formula must contain "FitObject" and must contain neither "Time" nor "Copula".
            // The checks are case-sensitive and stop at the first bad entry, so a formula holding
            // both "FitObject" and "Copula" is rejected.
            for (int i = 0; i < FitObjectsListFormula.Count(); i++)
                if (FitObjectsListFormula[i].IndexOf("Time") >= 0 ||
                FitObjectsListFormula[i].IndexOf("Copula") >= 0 ||
                FitObjectsListFormula[i].IndexOf("FitObject") < 0)
                {
                    return "Error: {FitObjects} parameter must be a valid array of distribution fit objects";
                }

            //priors
            double[] priors=null; int priors_count=0;
            // Without priors, priors stays null and priors_count stays 0, and LantarioBMA_LIBCore
            // receives null.
            if (parameters.Count() > 1)
            {
                if (!Utils.param_is_missing(parameters[1]))
                {
                    if (!CDigitsArray.InitArray(parameters[1], out priors, out priors_count, false))
                    {
                        return "Error: {PriorsValues} array is not valid";
                    }
                }
            }

            int sz1 = FitObjectsList.Count();
            int sz2 = FitObjectsListFormula.Count();
            int sz3 = FitObjectsListAdress.Count();

            // The three lists must have equal lengths, and given priors must match them: three fit
            // objects with two priors fails.
            if (!(sz1 == sz2 && sz1==sz3)) return "Error: {Fit objects} array is not valid";
            if (priors!=null)
                if (sz1!=priors_count)
                    return "Error: {Fit objects} array length must be equal to length of {Priors} array.";

            int fit_objects_number = sz1;

            // An empty list is rejected before the weights array is allocated or the core is
            // called.
            if (fit_objects_number <= 0)
                return "Error: Fit objects array is not valid";

            double[] weights = new double[fit_objects_number];

            // The current-sheet argument is passed as an empty string. The core writes one weight
            // per fit object into weights and returns 0 on failure.
            byte rc = LantarioBMA_LIBCore(weights, fit_objects_number,
                FitObjectsList, FitObjectsListFormula, FitObjectsListAdress, priors,"" /*current_sheet*/, LantarioBMA.error_buffer);
            if (rc == 0)
            {
                return Utils.ReturnErrorStr(ref LantarioBMA.error_buffer);
            }

            //call LantarioCombined
            double[] pU=new double[] {U};
            double[] result=new double[output_cells_count] ; //out double[] result
            // The same FitObjectsList goes in with the weights just computed. result receives
            // output_cells_count values, U travels as pU, and idTwister is -1.
            rc = LantarioCombined_Array_LIBCore(result, output_cells_count,
                    FitObjectsList, weights, fit_objects_number, pU, -1, LantarioBMA.error_buffer);
            if (rc == 0)
            {
                return Utils.ReturnErrorStr(ref LantarioBMA.error_buffer);
            }
           
            //return distributions array
            CellValue[,] retCellValues = new CellValue[rows, cols];
            int k = 0;
            // k walks result row by row, so in a 2x3 range cell (1,0) gets result[3]; each value
            // passes through Utils.return_distrib_value before it is stored.
            for (int ir = 0; ir < rows; ir++)
            {
                for (int ic = 0; ic < cols; ic++)
                    retCellValues[ir, ic] = Utils.return_distrib_value(result[k++]);
            }
            return retCellValues;
        }
        // Set an external function name.
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        ////////////////////////////////////////////////////
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        //base parameter count
        public static int BaseParametersCount = 2;
    }
}
