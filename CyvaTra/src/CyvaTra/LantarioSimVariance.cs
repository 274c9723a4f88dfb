using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra
{
	/// <summary>
	/// Worksheet function that returns the variance of a simulated cell, optionally for one
	/// simulation ID.
	/// </summary>
	public class LantarioSimVariance : ICustomFunction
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
				return true;
			}
		}
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
            // Array formulas are refused, because the core yields a single double.
            if (1 != Utils.GetOutputCellsCount(ref context))
                return "Error: LantarioSimVariance cannot be used as an array function";

            string FncRefStr = "";
            double xData = Double.NaN;
            // idSimul starts at 1 here, not -1 as in the sibling functions. It is ignored only if
            // AllSimuls stays 1.
            int ValidData = 1, idSimul = 1, AllSimuls = 1;

            // prepare the input
            if (parameters[0].IsRange)
            {
                // A failed range read leaves FncRefStr empty and xData NaN without marking the
                // data invalid.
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

            // process the simulation ID
            if (parameters.Count > 1)
            {
                // The simulation ID is the second argument here, because this function takes no
                // percentile.
                try
                {
                    //get the simulation ID
                    double dval = -1.0;
                    if (!Utils.coerce_to_double(parameters[1], ref dval))
                        return "Error: Simulation ID must be a valid integer >0";

                    // The value must be within 1e-10 of an integer. For example, 4.00000000001 is
                    // rounded to 4.
                    if (1 != Utils.round_if_its_integer_core(ref dval, 1e-10))
                        return "Error: Simulation ID must be a valid integer >0";

                    // its an integer
                    idSimul = (int)dval;
                    if (idSimul < 1)
                        return "Error: Simulation ID must be a valid integer >0";

                    AllSimuls = 0;
                }
                catch { }
            }

            // get a reference of the top-left corner
            if (!Utils.GetTopLeftOutputCell(out string strTopLeft, out _, out _, ref context))
                return "Error: invalid reference";

            // register the data
            double rc;
            byte bRes = LantarioSimVariance_LIBCore(out rc, strTopLeft, FncRefStr, ValidData, xData, idSimul, AllSimuls, error_buffer, 200);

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

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern byte LantarioSimVariance_LIBCore(
                    out double rc,
                    string strFncRef,                  //!< [in] reference of the cell being evaluated
                    string strVarRef,                  //!< [in] reference to the variable/label that contains the data
                    int bValidData,                    //!< [in] 1=if the data is valid; 0=othewise
                    double data,                       //!< [in] data tested
                    int idSimul,                       //!< [in] > 0: optionally, the simulation ID >= 0; -1: for this sheet
                    int AllSimuls,
                    byte[] error_buffer = null, int error_len = 0); //!< [in, out] error string and length

        private string functionName = @"LantarioSimVariance";

		#region Static properties and methods
		
		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		#endregion
		#endregion
		/// <summary>
		/// One required data argument and one optional simulation ID. Empty cells are not converted
		/// to zero.
		/// </summary>
		public LantarioSimVariance()
		{
			this.functionParameters = new ParameterInfo[] {
			new ParameterInfo(  ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
			new ParameterInfo(  ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } };
		}
        readonly ParameterInfo[] functionParameters;
	}
}
