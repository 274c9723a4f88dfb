/*
 * Spreadsheet function LantarioAIC reads one statistic from a fit object. Utils.GetStatsFactors
 * fills a four-element array from the single array argument. The function returns element 1 of
 * that array. A bad argument returns an error string. When element 3 is infinite the cell shows
 * "N/A" instead.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using Microsoft.VisualBasic;


using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioAIC : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        public LantarioAIC()
        {
            // One array parameter; ConvertEmptyValueToZero is false so an empty argument is not
            // read as 0.
            functionParameters = new ParameterInfo[]{new ParameterInfo(ParameterType.Array, ParameterAttributes.Default){ConvertEmptyValueToZero = false}};
        }
        private string functionName = "LantarioAIC";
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
                return false;
            }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            double[] outStat = new double[4];

            // get FIT OBJECT stats
            if (!Utils.GetStatsFactors(parameters[0], outStat, context))
            {
                return Utils.ReturnErrorStr("Error: parameter must be a valid Fit Object");
            }


            // The check is on element 3, not on the element 1 returned below, so an infinite
            // element 3 replaces an otherwise finite result with "N/A".
            if (Utils.is_infinity(outStat[3])) return  "N/A";


            return outStat[1];
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        #endregion

    }
}
