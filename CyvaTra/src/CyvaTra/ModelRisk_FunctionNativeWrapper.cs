/*
 * Registers spreadsheet functions that work on arrays of distribution fit objects.
 * LantarioCopulaBMAObject and LantarioTimeBMAObject only build the text of a call and return it.
 * LantarioTimeBMA and the two simulating optimal-fit classes go further. They resolve the fit
 * objects with Utils.GetFitDistributionsArray and ask the native ModelRisk_CoreForLIB.dll for
 * weights or a best index. They then simulate the chosen object and spread the values over the
 * calling cell range. LantarioCopulaOptimalFitObject returns the chosen object's text instead of
 * simulating it. Each class that calls the native code keeps one static error_buffer. The native
 * calls write messages into it, and Utils.ReturnErrorStr turns a message into the returned error
 * text.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    //$Definitions LantarioCopulaBMAObject Definitions$
    public class LantarioCopulaBMAObject : ICustomFunction
    {
        #region ICustomFunction Members

        /// <summary>
        /// Two arguments: a required fit-object range and an optional priors range or array.
        /// ConvertEmptyValueToZero is false, so blank cells stay empty and Evaluate can reject them
        /// through IsEmpty instead of reading them as zeros.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// This name is registered through both Name and GetName. The formula text that Evaluate
        /// produces names a different function, LantarioCopulaBMA.
        /// </summary>
        string functionName = "LantarioCopulaBMAObject";
        public LantarioCopulaBMAObject()
        {
            functionParameters = new ParameterInfo[] {
                 new ParameterInfo(ParameterType.Reference | ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                 new ParameterInfo(ParameterType.Reference | ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }

        /// <summary>
        /// Not volatile, because the result is plain text built from the argument references and
        /// only changes when those arguments change.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }

        /// <summary>
        /// Returns the call text as a single string value. For example, fit objects given as a
        /// range and priors given as a range yield LantarioCopulaBMA(&lt;fit reference&gt;&lt;list
        /// delimiter&gt;&lt;priors reference&gt;).
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // This builds the text of a LantarioCopulaBMA call from the referenced fit objects and
            // optional priors. The call itself is not evaluated here.
            string result_formla = "LantarioCopulaBMA(";
            string tmpstr = "";
            // Fit objects must come as a cell reference, because only a range can be turned into
            // reference text; an empty argument and an inline value are both rejected.
            if (parameters[0].IsEmpty) return "Error: Fit objects array is not valid";
            if (!parameters[0].IsRange) return "Error: Fit objects array is not valid";
            Utils.makeStringReference(out tmpstr, parameters[0]);
            result_formla += tmpstr;

            // When the second argument is absent, the text keeps a single argument, e.g.
            // LantarioCopulaBMA(<fit reference>).
            if (parameters.Count() > 1)
            {
                if (!Utils.param_is_missing(parameters[1]))
                {
                    // The delimiter is appended before the priors are checked; if a check fails,
                    // the method returns an error and the partial text is dropped.
                    result_formla += Utils.list_delimiter;
                    if (parameters[1].IsEmpty) return "Error: {priors} array is missing";
                    // A range for the priors is kept as a reference, while an inline array is
                    // written out as literal text by arg_to_str_array.
                    if (parameters[1].IsRange)
                    {
                        Utils.makeStringReference(out tmpstr, parameters[1]);
                    }
                    else
                    {
                        if (!Utils.arg_to_str_array(out tmpstr, parameters[1])) return "Error: {priors} must be a valid array";
                    }
                    result_formla += tmpstr;
                }
            }

            result_formla += ")";

            return result_formla;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        #endregion
    }

    //$ModelRisk.dll(Native) Import LantarioTimeBMA LantarioTimeBMA/ ModelRisk_CoreForLIB.dll$
    //$Definitions LantarioTimeBMA Definitions$
    public class LantarioTimeBMA : ICustomFunction
    {
        #region ICustomFunction Members

        /// <summary>
        /// Both arguments are declared as plain arrays, unlike the Object classes, which also
        /// accept references.
        /// </summary>
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Fills weights with one value per fit object. The priors array may be null. Evaluate
        /// treats a return value of 0 as failure and reads the message from error_buffer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte LantarioTimeBMA_LIBCore(
            double[] weights,
            int Fit_objects_number,
            string[] FitObjectsList,
            string[] FitObjectsListFormula,
            string[] FitObjectsListAdress,
            double[] Priors,
            string BMACurrentSheet,
            byte[] error_buffer);

        /// <summary>
        /// Evaluate calls this with one trial (n = 1) over the normalized weights. It then takes
        /// the entry of rc equal to 1 as the chosen object.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioMultinomial_Core(
            double[] rc,
            int rc_len,
            double n,
            double[] p,
            int w,                                  // w is vector size of p
            int idTwister,
            byte[] error_buffer);

        /// <summary>
        /// Fills rc with simulated values for an OutRows by OutCols output from the given
        /// expression. Evaluate treats any return value other than 1 as failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeSimulate_for_BMA_LIBCore(
            double[] rc,
            int OutRows,
            int OutCols,
            string Expression,
            int idTwister,
            byte[] error_buffer
            );

        string functionName = "LantarioTimeBMA";
        public LantarioTimeBMA()
        {
            functionParameters = new ParameterInfo[] {
                 new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                 new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }

        /// <summary>
        /// Volatile, because each evaluation draws a fresh random choice and simulation, so the
        /// cells must recalculate every time the sheet does.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        public static int BaseParametersCount = 2;  // FitObjects and priors array

        /// <summary>
        /// Shared by every instance and every evaluation of this class. The native calls write
        /// error text into it, and Utils.ReturnErrorStr reads it back.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Draws one fit object at random in proportion to the native weights, then simulates only
        /// that object. The steps are: validate the inputs, get the weights, normalize them, make
        /// one multinomial draw, simulate, and fill the output cells.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int OutRows = 1, OutCols = 1;
            // n sizes the buffer that the simulation fills, and OutRows and OutCols give the shape
            // of the returned array; all three come from the cell range holding the formula.
            int n = Utils.GetOutputCellsCount(out OutRows, out OutCols, ref context);
            string[] FitObjects; string[] FitObjectAdresses = null; string[] FitObjectFormulas = null;

            // A false result means the argument is invalid and yields an error. A true result with
            // any null array means some input is missing, which yields "N/A" instead of an error.
            if (!Utils.GetFitDistributionsArray(parameters[0], out FitObjects, out FitObjectAdresses, out FitObjectFormulas))
            {
                return "Error: {FitObjects} is not valid";
            }
            else if (FitObjects == null || FitObjectFormulas == null || FitObjectAdresses == null)
            {
                // Return N/A, because no errors in values. Some input argument is missing
                return "N/A";
            }

            // we need to check that the input object are not  Copula, Toc 
            for (int i = 0; i < FitObjectFormulas.Count(); i++)
            {
                // Every formula must contain "FitObject" and must not contain "Copula"; the match
                // is case-sensitive. Formula text such as "...CopulaFitObject(...)" is rejected,
                // while "...FitObject(...)" without "Copula" passes.
                if (FitObjectFormulas[i].IndexOf("Copula") >= 0 || FitObjectFormulas[i].IndexOf("FitObject") < 0)
                {
                    return "Error: {FitObjects} parameter must be a valid array of distribution fit objects";
                }
            }

            // CheckArray stays null when no priors are given, and that null is passed unchanged to
            // the native weights call.
            double[] CheckArray = null;
            int PriorsCount = 0;
            if (parameters.Count() > 1)
            {
                if (!Utils.param_is_missing(parameters[1]))
                {
                    if (!CDigitsArray.InitArray(parameters[1], out CheckArray, out PriorsCount, false))
                    {
                        return "Error: {PriorsValues} array is not valid";
                    }
                }
            }

            int n1 = FitObjects.Count();
            int n2 = FitObjectFormulas.Count();
            int n3 = FitObjectAdresses.Count();
            // The expression, formula and address arrays must have equal lengths. Given priors
            // must match too, e.g. 3 fit objects with 2 priors return an error.
            if (n1 != n2 || n1 != n3) return "Error: {Fit objects} array is not valid";
            if (CheckArray != null && n1 != PriorsCount)
                return "Error: {Fit objects} array length must be equal to length of {Priors} array.";

            int n_Distributions = n1;

            // Rejects an empty fit-object list before any weight array is allocated.
            if (n_Distributions <= 0) return "Error: Fit objects array is not valid";

            double[] p_Weights = new double[n_Distributions];

            // Passes an empty string as the current sheet name. A return of 0 turns the native
            // message into the result.
            byte error_code = LantarioTimeBMA_LIBCore(p_Weights, n_Distributions, FitObjects, FitObjectFormulas, FitObjectAdresses, CheckArray, "", error_buffer);
            if (error_code == 0) { return Utils.ReturnErrorStr(ref error_buffer); }

            // Normalize p_Weights
            double aSum = Utils.get_sum(p_Weights, n_Distributions);
            // Scales the weights to sum to 1. For example, raw weights 2, 1, 1 have a sum of 4 and
            // become 0.5, 0.25, 0.25.
            for (int i = 0; i < n_Distributions; i++)
            {
                p_Weights[i] = p_Weights[i] / aSum;
            }

            // p_Selected_Weights is the indicator of running a certain fit object
            double[] p_Selected_Weights = new double[n_Distributions];

            // The error buffer is null here, so a failure returns this fixed message instead of
            // native text. The value -1 is passed as the random generator id.
            if (LantarioMultinomial_Core(p_Selected_Weights, n_Distributions, 1, p_Weights, n_Distributions, -1, null) == 0)
                return "Error: Unable to perform BME analysis";

            // Go through p_Selected_Weights and check which one object is selected
            int SelectedIndex = 0;
            // The loop stops at the first entry equal to 1. If no entry equals 1, SelectedIndex
            // stays 0 and the first fit object is simulated.
            for (int i = 0; i < n_Distributions; i++)
            {
                if (p_Selected_Weights[i] == 1)
                { SelectedIndex = i; break; }
            }

            // Simulate the selected object
            double[] p = new double[n];
            // Simulates the selected object's expression, not its formula or address, into p.
            if (LantarioTimeSimulate_for_BMA_LIBCore(p, OutRows, OutCols, FitObjects[SelectedIndex], -1, error_buffer) != 1)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            // processing results
            CellValue[,] XVals = new CellValue[OutRows, OutCols];
            // Cells are filled in row-major order. For example, a 2 by 2 range gets p[0], p[1] in
            // row 0 and p[2], p[3] in row 1. The k < n guard leaves any cells beyond n unset.
            int k = 0;
            for (int i1 = 0; i1 < OutRows; i1++)
            {
                for (int i2 = 0; i2 < OutCols; i2++)
                    if (k < n) XVals[i1, i2] = Utils.return_distrib_value(p[k++]);
            }
            // An array is returned even for a single output cell, unlike the optimal-fit classes,
            // which return a scalar when n is 1.
            return XVals;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        #endregion

        /// <summary>
        /// Takes formula text and returns its first argument, which is the text between the first
        /// "(" and the first ",". DataInRows is set from the second argument. For example,
        /// "F(A1:B10, TRUE, 3)" returns "A1:B10" with DataInRows true. Text without "(" returns an
        /// empty string.
        /// </summary>
        private static string ExtractDataRef_AndDirection_FromMultvariateTimeFit(string formula, out bool DataInRows)
        {
            DataInRows = false;  // case for  columns is used for backward compativbility reasons
            string Ref_and_direction_from_TimeFitObject = formula;
            int openParenPos = Ref_and_direction_from_TimeFitObject.IndexOf("(");
            if (openParenPos < 0)
            {
                return "";
            }
            // Drops everything up to and including the first "(". In the example this leaves
            // "A1:B10, TRUE, 3)".
            Ref_and_direction_from_TimeFitObject = Ref_and_direction_from_TimeFitObject.Remove(0, openParenPos + 1);
            int delimPos = Ref_and_direction_from_TimeFitObject.IndexOf(",");
            if (delimPos >= 0)
            {
                // Takes everything after the first comma as the second argument's text, here "
                // TRUE, 3)". The next lines cut the reference at that same comma, leaving
                // "A1:B10".
                string DataInRowsStr = Ref_and_direction_from_TimeFitObject.Substring(delimPos + 1, Ref_and_direction_from_TimeFitObject.Length - delimPos - 1);
                delimPos = Ref_and_direction_from_TimeFitObject.IndexOf(",");
                Ref_and_direction_from_TimeFitObject = Ref_and_direction_from_TimeFitObject.Remove(delimPos, Ref_and_direction_from_TimeFitObject.Length - delimPos);

                delimPos = DataInRowsStr.IndexOf(",");
                // When the second argument is the last one, no comma follows it, so it is cut at
                // the closing ")" instead.
                if (delimPos < 0) delimPos = DataInRowsStr.IndexOf(")");
                if (delimPos >= 0)
                {
                    // The row is not the last, we need to remove the extra part
                    DataInRowsStr = DataInRowsStr.Remove(delimPos, DataInRowsStr.Length - delimPos);
                }

                DataInRowsStr = DataInRowsStr.ToLower();
                DataInRowsStr = DataInRowsStr.Trim();
                // After lowercasing and trimming, only the exact text "true" sets DataInRows. Any
                // other value, such as "1" or "yes", leaves it false.
                DataInRows = DataInRowsStr == "true";
            }
            else
            {
                // No further arguments, only the reference is kept
                delimPos = Ref_and_direction_from_TimeFitObject.IndexOf(")");
                // A ")" found at position 0 means the parentheses hold nothing, as in "F()". That
                // case, and text with no ")", return an empty string.
                if (delimPos > 0) Ref_and_direction_from_TimeFitObject = Ref_and_direction_from_TimeFitObject.Remove(delimPos, Ref_and_direction_from_TimeFitObject.Length - delimPos);
                else return "";
            }

            return Ref_and_direction_from_TimeFitObject;
        }
    }

    //$Definitions LantarioTimeBMAObject Definitions$
    public class LantarioTimeBMAObject : ICustomFunction
    {
        #region ICustomFunction Members

        /// <summary>
        /// Same two arguments as LantarioCopulaBMAObject: a required fit-object reference and
        /// optional priors, with empty cells kept empty.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioTimeBMAObject";
        public LantarioTimeBMAObject()
        {
            functionParameters = new ParameterInfo[] {
                 new ParameterInfo(ParameterType.Reference | ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                 new ParameterInfo(ParameterType.Reference | ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }

        /// <summary>
        /// Not volatile, because the result is only formula text derived from the argument
        /// references.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // This builds the text of a LantarioTimeBMA call in the same way that
            // LantarioCopulaBMAObject builds its copula formula.
            string result_formla = "LantarioTimeBMA(";
            string tmpstr = "";
            // Fit objects must be a non-empty cell reference so they can be written back as
            // reference text.
            if (parameters[0].IsEmpty) return "Error: Fit objects array is not valid";
            if (!parameters[0].IsRange) return "Error: Fit objects array is not valid";
            Utils.makeStringReference(out tmpstr, parameters[0]);
            result_formla += tmpstr;

            if (parameters.Count() > 1)
            {
                if (!Utils.param_is_missing(parameters[1]))
                {
                    // The delimiter and priors are added only when the second argument is
                    // supplied; otherwise the call text has a single argument.
                    result_formla += Utils.list_delimiter;
                    if (parameters[1].IsEmpty) return "Error: {priors} array is missing";
                    // Priors given as a range stay a reference, and an inline array becomes
                    // literal array text.
                    if (parameters[1].IsRange)
                    {
                        Utils.makeStringReference(out tmpstr, parameters[1]);
                    }
                    else
                    {
                        if (!Utils.arg_to_str_array(out tmpstr, parameters[1])) return "Error: {priors} must be a valid array";
                    }
                    result_formla += tmpstr;
                }
            }

            result_formla += ")";

            return result_formla;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        #endregion
    }

    //$ModelRisk.dll(Native) Import LantarioCopulaOptimalFit LantarioOptimalFit/ ModelRisk_CoreForLIB.dll$
    //$Definitions LantarioCopulaOptimalFit Definitions$
    public class LantarioCopulaOptimalFit : ICustomFunction
    {
        #region ICustomFunction Members

        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Writes the index of the best fit object under criterion IC into OptimalFitObjectIndex.
        /// TypeOfObject is a code chosen by the caller; this class passes 4. A return of 0 signals
        /// failure, with the message in error_buffer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern byte LantarioOptimalFitObject_Index_LIBCore(
            out int OptimalFitObjectIndex,
            string[] FitObjects,
            string[] FitObjectsFormulas,
            string[] FitObjectRefs,
            int nCountOfFitObjects,
            int IC,
            int TypeOfObject,
            byte[] error_buffer);

        /// <summary>
        /// Fills rc with rc_len simulated values for the distribution text. The optional U, bounds,
        /// min, max and shift arrays default to null.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioSimulate_LIBCore(
          double[] rc,
          int rc_len,
          int OutRows,
          int OutCols,
          string lpstrDistribution,
          double[] pU = null,
          int[] pBoundsMode = null,
          double[] pMin = null,
          double[] pMax = null,
          double[] pShiftValue = null,
          int idTwister = -1,
          byte[] error_bufer = null
        );

        string functionName = "LantarioCopulaOptimalFit";
        public LantarioCopulaOptimalFit()
        {
            // Three arguments: the fit-object array, then two optional values. Evaluate reads the
            // second one as IC.
            functionParameters = new ParameterInfo[] {
                 new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                 new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false  },
                 new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false  }
            };
        }

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }

        /// <summary>
        /// Volatile, because the result is a fresh random simulation on every recalculation.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        public static int BaseParametersCount = 2;  // FitObjects and type only

        /// <summary>
        /// Static buffer shared by every evaluation of this class; both native calls write their
        /// error text into it.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // Get dimenstion of the return array
            int OutRows = 1, OutCols = 1;  //  default value of result is single cell if dimension array is not specified
            // n sizes the simulation buffer, and OutRows and OutCols shape the array returned for
            // a multi-cell range.
            int n = Utils.GetOutputCellsCount(out OutRows, out OutCols, ref context);


            string[] FitObjects; string[] FitObjectAdresses = null; string[] FitObjectFormulas = null;

            // In this class, missing arrays return "N/A" before any native call is made.
            if (!Utils.GetFitDistributionsArray(parameters[0], out FitObjects, out FitObjectAdresses, out FitObjectFormulas))
            {
                return "Error: {FitObjects} is not valid";
            }
            else if (FitObjects == null || FitObjectAdresses == null || FitObjectFormulas == null)
            {
                // Return N/A, because no errors in values. Some input argiment is missing
                return "N/A";
            }

            int IC = 0;
            // IC is declared optional but is required here; a missing or non-integer value returns
            // an error. The range 1..3 is not checked here, so other integers reach the native
            // core.
            if (parameters.Count < 2 || !Utils.coerce_to_int(parameters[1], ref IC)) return "Error: IC must be a valid integer in [1..3]";
            // IC:  1 is Akaike information criterion (AIC);  2 is Schwarz criterion (BIC); 3 is  Hannan-Quinn criterion (HQC)

            int Temp_OptimalFitObjectIndex;
            // The object count comes from the address array and is passed to the native core
            // alongside the three arrays.
            int _Temp_FitObjectsArrayLength = FitObjectAdresses.Count();
            // The native core returns the index of the best fit object under IC. The argument 4 is
            // the object type code, while LantarioOptimalFit passes 1.
            byte error_code = LantarioOptimalFitObject_Index_LIBCore(out Temp_OptimalFitObjectIndex, FitObjects, FitObjectFormulas, FitObjectAdresses, _Temp_FitObjectsArrayLength, IC, 4, error_buffer);

            if (error_code == 0) { return Utils.ReturnErrorStr(ref error_buffer); }

            // The index returned by the native core selects the expression that is simulated.
            string lpstrDistribution = FitObjects[Temp_OptimalFitObjectIndex];

            double[] PTemp = new double[n];

            // Simulates with no U value, no bounds and no shift, using -1 as the random generator
            // id.
            error_code = LantarioSimulate_LIBCore(PTemp, n, OutRows, OutCols, lpstrDistribution, null, null, null, null, null, -1, error_buffer);

            if (error_code == 0) { return Utils.ReturnErrorStr(ref error_buffer); }

            // A single output cell gets a scalar value, and anything larger gets a 2D array.
            if (n == 1) // simple output
                return Utils.return_distrib_value(PTemp[0]);

            // array output
            CellValue[,] XVals = new CellValue[OutRows, OutCols];
            // Prepare array to be returned to Excels
            int k = 0;
            // Fills the output row by row from PTemp. For example, a 2 by 3 range takes
            // PTemp[0..2] into row 0 and PTemp[3..5] into row 1.
            for (int i1 = 0; i1 < OutRows; i1++)
            {
                for (int i2 = 0; i2 < OutCols; i2++)
                    XVals[i1, i2] = Utils.return_distrib_value(PTemp[k++]);
            }

            return XVals;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        #endregion
    }

    //$Definitions LantarioCopulaOptimalFitObject Definitions$
    public class LantarioCopulaOptimalFitObject : ICustomFunction
    {
        #region ICustomFunction Members

        readonly ParameterInfo[] functionParameters;

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern byte LantarioOptimalFitObject_Index_LIBCore(
            out int OptimalFitObjectIndex,
            string[] FitObjects,
            string[] FitObjectsFormulas,
            string[] FitObjectRefs,
            int nCountOfFitObjects,
            int IC,
            int TypeOfObject,
            byte[] error_buffer);

        string functionName = "LantarioCopulaOptimalFitObject";
        public LantarioCopulaOptimalFitObject()
        {
            // Both arguments are required: the fit-object array and the integer IC.
            functionParameters = new ParameterInfo[] {
                 new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                 new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false   }
            };
        }

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }

        /// <summary>
        /// Not volatile, because the result is the chosen object's text, with no random draw.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Picks the best fit object under IC with the same native call and type code 4 that
        /// LantarioCopulaOptimalFit uses, but returns that object's expression text instead of
        /// simulating it.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string[] FitObjects; string[] FitObjectsFormulas = null; string[] FitObjectsAdresses = null;

            // Only a false result is rejected here; null arrays still reach the native call and
            // are handled after it.
            if (!Utils.GetFitDistributionsArray(parameters[0], out FitObjects, out FitObjectsAdresses, out FitObjectsFormulas))
            {
                return "Error: {FitObjects} is not valid";
            }

            int IC = 0;
            if (!Utils.coerce_to_int(parameters[1], ref IC)) return "Error: IC must be a valid integer in [1..3]";

            int Temp_OptimalFitObjectIndex;

            // A null address array gives a count of 0.
            int Temp_FitObjectsArrayLength = FitObjectsAdresses == null ? 0 : FitObjectsAdresses.Count();

            byte error_code = LantarioOptimalFitObject_Index_LIBCore(out Temp_OptimalFitObjectIndex, FitObjects, FitObjectsFormulas, FitObjectsAdresses, Temp_FitObjectsArrayLength, IC, 4, error_buffer);

            if (error_code == 0) { return Utils.ReturnErrorStr(ref error_buffer); }

            // The "N/A" for missing fit objects is returned only after the native call has
            // succeeded, so a native error takes precedence.
            if (FitObjects == null) { return "N/A"; }

            return FitObjects[Temp_OptimalFitObjectIndex];
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        #endregion
    }

    //$ModelRisk.dll(Native) Import LantarioOptimalFit LantarioOptimalFit/ ModelRisk_CoreForLIB.dll$
    //$Definitions LantarioOptimalFit Definitions$
    public class LantarioOptimalFit : ICustomFunction
    {
        #region ICustomFunction Members

        readonly ParameterInfo[] functionParameters;

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern byte LantarioOptimalFitObject_Index_LIBCore(
            out int OptimalFitObjectIndex,
            string[] FitObjects,
            string[] FitObjectsFormulas,
            string[] FitObjectRefs,
            int nCountOfFitObjects,
            int IC,
            int TypeOfObject,
            byte[] error_buffer);

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioSimulate_LIBCore(
          double[] rc,
          int rc_len,
          int OutRows,
          int OutCols,
          string lpstrDistribution,
          double[] pU = null,
          int[] pBoundsMode = null,
          double[] pMin = null,
          double[] pMax = null,
          double[] pShiftValue = null,
          int idTwister = -1,
          byte[] error_bufer = null
        );

        string functionName = "LantarioOptimalFit";

        public LantarioOptimalFit()
        {
            functionParameters = new ParameterInfo[] {
                 new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                 new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false  },
                 new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false  }
            };
        }

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }

        bool IFunction.Volatile { get { return true; } }

        /// <summary>
        /// Also serves as the zero-based index of the optional third argument, U: the fit objects
        /// sit at index 0 and IC at index 1.
        /// </summary>
        public static int BaseParametersCount = 2;  // FitObjects and type only

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // Get dimenstion of the return array
            int OutRows = 1, OutCols = 1;  //  default value of result is single cell if dimension array is not specified
            int n = Utils.GetOutputCellsCount(out OutRows, out OutCols, ref context);

            // U stays -1 when the third argument is omitted, and that -1 is passed to the
            // simulation as is.
            double U = -1;
            // The count is greater than 2 only when a third argument is present.
            if (parameters.Count > BaseParametersCount)
            {
                // U is optional
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    // A supplied U that cannot be read as a number returns an error before any fit
                    // objects are resolved.
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }
            }


            string[] FitObjects; string[] FitObjectAdresses = null; string[] FitObjectFormulas = null;

            // Unlike LantarioCopulaOptimalFit, null arrays are not stopped here. They reach the
            // native call, and "N/A" is returned only after it succeeds.
            if (!Utils.GetFitDistributionsArray(parameters[0], out FitObjects, out FitObjectAdresses, out FitObjectFormulas))
            {
                return "Error: {FitObjects} is not valid";
            }

            int IC = 0;
            if (parameters.Count < 2 || !Utils.coerce_to_int(parameters[1], ref IC)) return "Error: IC must be a valid integer in [1..3]";
            // IC:  1 is Akaike information criterion (AIC);  2 is Schwarz criterion (BIC); 3 is  Hannan-Quinn criterion (HQC)

            int Temp_OptimalFitObjectIndex;

            int Temp_FitObjectsArrayLength = FitObjectAdresses == null ? 0 : FitObjectAdresses.Count();

            // Passes type code 1, where the copula variants pass 4, so the native core selects
            // from plain fit objects.
            byte error_code = LantarioOptimalFitObject_Index_LIBCore(out Temp_OptimalFitObjectIndex, FitObjects, FitObjectFormulas, FitObjectAdresses, Temp_FitObjectsArrayLength, IC, 1, error_buffer);

            if (error_code == 0) { return Utils.ReturnErrorStr(ref error_buffer); }

            if (FitObjects == null) { return "N/A"; }

            // U is wrapped in a one-element array because the native simulation takes pU as an
            // array.
            double[] pU = new double[1] { U };
            string lpstrDistribution = FitObjects[Temp_OptimalFitObjectIndex];

            double[] PTemp = new double[n];

            error_code = LantarioSimulate_LIBCore(PTemp, n, OutRows, OutCols, lpstrDistribution, pU, null, null, null, null, -1, error_buffer);
            if (error_code == 0) { return Utils.ReturnErrorStr(ref error_buffer); }

            // A single output cell gets a scalar, and a larger range gets a row-major 2D array.
            if (n == 1) // simple output
                return Utils.return_distrib_value(PTemp[0]);

            // array output
            CellValue[,] XVals = new CellValue[OutRows, OutCols];
            // Prepare array to be returned to Excels
            int k = 0;
            // Each cell takes the next value of PTemp, row after row. For example, a 3 by 1 range
            // takes PTemp[0], PTemp[1] and PTemp[2].
            for (int i1 = 0; i1 < OutRows; i1++)
            {
                for (int i2 = 0; i2 < OutCols; i2++)
                    XVals[i1, i2] = Utils.return_distrib_value(PTemp[k++]);
            }

            return XVals;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        #endregion
    }

}
