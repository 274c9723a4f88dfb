/*
 * Turns its arguments back into the text of a LantarioSplice call, appending each part to strCmd
 * in argument order. Each distribution slot accepts either a range, written as a reference string,
 * or text, which is passed through ConvertDistribToObject. The splice point is formatted as a
 * number, and any further arguments are appended through CDistrExtendedParams.MakeString before
 * the closing parenthesis. Any invalid piece ends Evaluate with a text error instead of a partial
 * command.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using CyvaTra;
using NLog;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    /// <summary>
    /// Builds the text of a LantarioSplice call from its arguments instead of sampling it; nothing
    /// is sent to the native core.
    /// </summary>
    public class LantarioSpliceObject : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Unlike LantarioSplice there is no U slot: extended arguments start right after
        /// SplicePoint, at index 3.
        /// </summary>
        public static int BaseParametersCount = 3;

        public LantarioSpliceObject()
        {
            // The two distribution slots take Value or Reference, so both literal text and ranges
            // arrive here; there are five slots in all, and the last two are optional.
            functionParameters = new ParameterInfo[]{ new ParameterInfo(ParameterType.Value | ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                                                      new ParameterInfo(ParameterType.Value | ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                                                      new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                                                      new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                                                      new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
                                                    };
        }
        private string functionName = "LantarioSpliceObject";
        public string Name
        {
            get { return functionName; }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Reference; }
        }

        Boolean IFunction.Volatile
        {
            get { return false; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strCmd = "LantarioSplice(";
            string strDistr = "";
            CDistrExtendedParams ExtParams = null;

            // An empty argument is rejected before the range and text checks.
            if (parameters[0].IsEmpty)
                return "Error: LowDistribution is missing";
            if (parameters[0].IsRange)
            {
                string refStr;
                // A range is written into the command as its reference text, not as its contents.
                Utils.makeStringReference(out refStr, parameters[0]);
                strCmd += refStr;
            }
            else
            {
                if (!parameters[0].IsText)
                    return "Error: LowDistribution Distribution is not valid";

                strDistr = parameters[0].TextValue;
                Utils.ConvertDistribToObject(ref strDistr);
                strCmd += strDistr;
            }
            // Utils.list_delimiter separates the pieces, so the result reads LantarioSplice(low,
            // delimiter, high, delimiter, point, then any extended part).
            strCmd += Utils.list_delimiter;

            if (parameters[1].IsEmpty)
                return "Error: HighDistribution is missing";
            if (parameters[1].IsRange)
            {
                string refStr;
                Utils.makeStringReference(out refStr, parameters[1]);
                strCmd += refStr;
            }
            else
            {
                if (!parameters[1].IsText)
                    return "Error: HighDistribution Distribution is not valid";

                strDistr = parameters[1].TextValue;
                Utils.ConvertDistribToObject(ref strDistr);
                strCmd += strDistr;
            }
            strCmd += Utils.list_delimiter;

            Double SplicePoint = 0;
            strDistr = "";
            // A missing splice point leaves strDistr empty, so the second delimiter is followed
            // directly by any extended part or by the closing parenthesis.
            if (!Utils.param_is_missing(parameters[2]))
            {
                if (!Utils.coerce_to_double(parameters[2], ref SplicePoint))
                    return "Error: SplicePoint must be a value";

                Utils.dbl_to_str_no_lastzeros(ref strDistr, SplicePoint, 15);
                strDistr.Trim();
            }
            strCmd += strDistr;

            if (parameters.Count > BaseParametersCount)
            {
                // Built here with true, unlike in the sampling functions; a ReflectDistribBounds
                // failure returns its Error and discards the text built so far.
                ExtParams = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                if (!(ExtParams.ReflectDistribBounds()))
                    return ExtParams.Error;

                strCmd += ExtParams.MakeString();
            }

            // Only reached when every piece was accepted, so the returned text is always a
            // complete call ending in a parenthesis.
            strCmd += ")";
         return strCmd;

        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
