/*
 * Spreadsheet function LantarioTruncData stores optional minimum and maximum truncation bounds in
 * the native core. The splice fit functions later read these through Utils.CheckTruncData. Each
 * bound that is omitted, missing or infinite is stored as NaN. A value that cannot be read as a
 * number returns an error string. If the core refuses the pair, the function reports that MinX
 * must not exceed MaxX. On success the cell shows the not-available error value rather than a
 * number.
 */
using System.Runtime.InteropServices;
using System.Globalization;
using System.Threading;
using System.Collections.Generic;
using Microsoft.VisualBasic;
using CyvaTra;


using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioTruncData : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        public LantarioTruncData()
        {
            // Two optional values, MinX then MaxX, with blanks not converted to zero.
            functionParameters = new ParameterInfo[]{new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false}, new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false}};
        }

        /// <summary>
        /// Receives each bound in a one-element array; the caller treats any result other than 1 as
        /// rejection.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioTruncData_LIBCore", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTruncData_LIBCore(double[] MinX, double[] MaxX);

        private string functionName = "LantarioTruncData";
        public string Name
        {
            get
            {
                return functionName;
            }
        }

        #region IFunction Members

        ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return functionParameters;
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
                // Not volatile, so the bounds are re-stored only when this cell's arguments
                // change.
                return false;
            }
        }


        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // Handle regular return values
            double cMin = double.NaN, cMax = double.NaN;
            // With no arguments both bounds remain NaN, so the call still stores a pair of NaN
            // bounds.
            if (parameters.Count >= 1)
            {
                if (!Utils.param_is_missing(parameters[0]))
                {
                    if (!Utils.coerce_to_double(parameters[0], ref cMin))
                    {
                        return "LantarioTruncData error: MinX must be double value";
                    }

                    // An infinite MinX is stored the same way as an omitted one.
                    if (Utils.is_infinity(cMin)) cMin = double.NaN;
                }

                // MaxX is read only when exactly two arguments are present.
                if (parameters.Count == 2)
                {
                    if (!Utils.param_is_missing(parameters[1]))
                    {
                        if (!Utils.coerce_to_double(parameters[1], ref cMax))
                        {
                            return "LantarioTruncData error: MaxX must be double value";
                        }

                        // An infinite MaxX also becomes NaN.
                        if (Utils.is_infinity(cMax)) cMax = double.NaN;
                    }
                }
            }



            // Each bound is wrapped in a one-element array to match the native signature.
            double[] tmp_cMin = new double[1] {cMin};
            double[] tmp_cMax  = new double[1] { cMax };
            // Any return other than 1 gives this message, for example MinX 10 with MaxX 5.
            if (1 != LantarioTruncData_LIBCore(tmp_cMin, tmp_cMax))
            {
                return "LantarioTruncData error: MinX must be <= MaxX ";
            }

            // Success leaves #N/A in the cell; the useful effect is the stored bounds.
            return ParameterValue.ErrorValueNotAvailable;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        #endregion

    }
}
