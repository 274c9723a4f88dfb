/*
 * Volatile single-cell spreadsheet function that sends a data value, a percentile and an optional
 * simulation ID to the native LantarioSimTVARx_LIBCore, together with the calling cell's address.
 * Evaluate rejects array-formula use and reads the first argument from a range, keeping its A1
 * reference, or as a plain value. If that value cannot be coerced, ValidData becomes 0 and the
 * call still goes ahead. The percentile and simulation ID are validated before the core call. The
 * core's result is returned on success, and the text in the static error buffer otherwise.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra
{
	public class LantarioSimTVARx : ICustomFunction
	{
		/// <summary>
		/// The count of the base parameters.
		/// </summary>
		public static int BaseParametersCount = 2;

		/// <summary>
		/// The function name.
		/// </summary>
		public string Name
		{
			get
			{
				return functionName;
			}
		}

		#region IPolymorphicFunction Members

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
				// Returning true marks the function as volatile, so the engine recalculates it on
				// every calculation pass.
				return true;
			}
		}
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
            // The output must be exactly one cell; for example, a 3x1 array formula gets the error
            // text.
            if (1 != Utils.GetOutputCellsCount(ref context))
                return "Error: LantarioSimTVARx cannot be used as an array function";

            // These defaults are what reaches the core when arguments are absent: an empty
            // reference for a non-range input, idSimul -1 ("for this sheet" per the import
            // comment) and AllSimuls 1.
            string FncRefStr = "";
            double xData = Double.NaN, p = Double.NaN;
            int ValidData = 1, idSimul = -1, AllSimuls = 1;

            // prepare the input
            if (parameters[0].IsRange)
            {
                // Any exception here is swallowed, which leaves FncRefStr empty, xData NaN and
                // ValidData 1.
                try
                {
                    FncRefStr = parameters[0].RangeValue.GetReferenceA1();
                    if (!Utils.coerce_to_double(parameters[0].RangeValue.Value, ref xData))
                        ValidData = 0;
                }
                catch { }
            }
            else
            {
                // this happens when its an array
                if (!Utils.coerce_to_double(parameters[0], ref xData))
                    ValidData = 0;
            }

            // process the percentile
            if (parameters.Count > 1)
            {
                try
                {
                    // Exceptions and failed coercion give the same message.
                    if (!Utils.coerce_to_double(parameters[1], ref p))
                        return "Error: percentile value is not valid";
                }
                catch { return "Error: percentile value is not valid"; }
            }

            // process the simulation ID
            if (parameters.Count > 2)
            {
                // An exception inside this block is swallowed, and the defaults idSimul -1 and
                // AllSimuls 1 are kept.
                try
                {
                    //get the simulation ID
                    double dval = -1.0;
                    if (!Utils.coerce_to_double(parameters[2], ref dval))
                        return "Error: Simulation ID must be a valid integer >0";

                    // Any result other than 1 from round_if_its_integer_core, with tolerance
                    // 1e-10, rejects the ID.
                    if (1 != Utils.round_if_its_integer_core(ref dval, 1e-10))
                        return "Error: Simulation ID must be a valid integer >0";

                    // its an integer
                    idSimul = (int)dval;
                    // After rounding, zero and negative IDs are refused; for example, 0 or -3
                    // returns the error.
                    if (idSimul < 1)
                        return "Error: Simulation ID must be a valid integer >0";

                    // Clearing AllSimuls tells the core to use the single simulation idSimul.
                    AllSimuls = 0;
                }
                catch { }
            }

            // get a reference of the top-left corner
            if (!Utils.GetTopLeftOutputCell(out string strTopLeft, out _, out _, ref context))
                return "Error: invalid reference";

            // register the data
            double rc;
            // strTopLeft, the calling cell, goes into strFncRef, and FncRefStr, the source range,
            // goes into strVarRef. The error length passed is 200.
            byte bRes = LantarioSimTVARx_LIBCore(out rc, strTopLeft, FncRefStr, ValidData, xData, p, idSimul, AllSimuls, error_buffer, 200);

            // process the output
            if (1 == bRes)
                return rc;
            else
                return Utils.ReturnErrorStr(ref error_buffer);
        }
		string IFunction.GetName(System.Globalization.CultureInfo culture)
		{
			return functionName;
		}

        /// <summary>
        /// StdCall is declared here, and SaveDataOnly keeps its default of 0 because Evaluate never
        /// passes it.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern byte LantarioSimTVARx_LIBCore(
                    out double rc,
                    string strFncRef,                  //!< [in] reference of the cell being evaluated
                    string strVarRef,                  //!< [in] reference to the variable/label that contains the data
                    int bValidData,                    //!< [in] 1=if the data is valid; 0=othewise
                    double data,                       //!< [in] data tested
                    double p,                          //!< [in] percentile
                    int idSimul,                       //!< [in] > 0: optionally, the simulation ID >= 0; -1: for this sheet
                    int AllSimuls,
                    byte[] error_buffer = null, int error_len = 0, //!< [in, out] error string and length
                    int SaveDataOnly = 0);

        private string functionName = @"LantarioSimTVARx";

		#region Static properties and methods
		/// <summary>
		/// Static and shared by all instances, so the error text belongs to the most recent failing
		/// call.
		/// </summary>
		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		#endregion

		#endregion
		public LantarioSimTVARx()
		{
			this.functionParameters = new ParameterInfo[] {
			new ParameterInfo(  ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
			new ParameterInfo(  ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
			new ParameterInfo(  ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } };
        }
        readonly ParameterInfo[] functionParameters;
	}
}
