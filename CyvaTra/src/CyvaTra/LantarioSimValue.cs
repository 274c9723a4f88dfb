using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra
{
	/// <summary>
	/// Worksheet function that returns the value a simulated cell took in one iteration, optionally
	/// for one simulation ID.
	/// </summary>
	public class LantarioSimValue : ICustomFunction
	{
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
		/// <summary>
		/// Unlike the other single-value functions, this one does not reject array use. It still
		/// returns one double per call.
		/// </summary>
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
            string rangeBaseReference = "";
            double xData = Double.NaN, rc = Double.NaN;
            int xInt = -1, validData = 1, idSimul = -1, AllSimuls = 1;

            // prepare the input
            if (parameters[0].IsRange)
            {
                // On an exception the reference stays empty and xData stays NaN while validData
                // remains 1.
                try
                {
                    rangeBaseReference = parameters[0].RangeValue.GetReferenceA1();
                    if (!Utils.coerce_to_double(parameters[0].RangeValue.Value, ref xData))
                        validData = 0;
                }
                catch { }
            }
            else
            {
                // this happens when its an array
                if (!Utils.coerce_to_double(parameters[0], ref xData))
                    validData = 0;
            }

            // process the iteration
            try
            {
                // Iteration numbers start at 1. A value of 0 or a negative value is rejected
                // before the core is called.
                if (!Utils.coerce_to_int(parameters[1], ref xInt))
                    return "Error: Iteration value is not valid";

                if (xInt < 1)
                    return "Error: <Iteration> must be a valid integer>0";
            }
            catch { return "Error: Iteration value is not valid"; }

            // process the simulation ID
            if (parameters.Count > 2)
            {
                try
                {
                    //get the simulation ID
                    double dval = -1.0;
                    if (!Utils.coerce_to_double(parameters[2], ref dval))
                        return "Error: Simulation ID must be a valid integer >0";

                    // The ID must lie within 1e-10 of a whole number. For example, 2.0 is accepted
                    // and 2.4 is rejected.
                    if (1 != Utils.round_if_its_integer_core(ref dval, 1e-10))
                        return "Error: Simulation ID must be a valid integer >0";

                    // its an integer
                    idSimul = (int)dval;
                    if (idSimul < 1)
                        return "Error: Simulation ID must be a valid integer >0";

                    // Marks that a specific simulation was requested. Without a third argument,
                    // idSimul stays -1 and AllSimuls stays 1.
                    AllSimuls = 0;
                }
                catch { }
            }

            // get a reference of the top-left corner
            if (!Utils.GetTopLeftOutputCell(out string strTopLeft, out _, out _, ref context))
                return "Error: invalid reference";

            // register the data
            byte bRes = LantarioSimValue_LIBCore(out rc, strTopLeft, rangeBaseReference, validData, xData, xInt, idSimul, AllSimuls, error_buffer, 200);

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
        public static extern byte LantarioSimValue_LIBCore(
                    out double rc,
                    string strFncRef,                  //!< [in] reference of the cell being evaluated
                    string strVarRef,                  //!< [in] reference to the variable/label that contains the data
                    int bValidData,                    //!< [in] 1=if the data is valid; 0=othewise
                    double data,                       //!< [in] data tested
                    int Iteration,                     //!< [in] iteration
                    int idSimul,                       //!< [in] > 0: optionally, the simulation ID >= 0; -1: for this sheet
                    int AllSimuls,
                    byte[] error_buffer = null, int error_len = 0, //!< [in, out] error string and length
                    int SaveDataOnly = 0);

        private string functionName = @"LantarioSimValue";
		#region Static properties and methods
		
		/// <summary>
		/// One shared static buffer of 400 bytes, of which only 200 are offered to the core per
		/// call.
		/// </summary>
		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		
		#endregion
		#endregion
		/// <summary>
		/// Data and iteration are required and the simulation ID is optional. Empty values are not
		/// turned into zero.
		/// </summary>
		public LantarioSimValue()
		{
			this.functionParameters = new ParameterInfo[] {
            new ParameterInfo( ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
            new ParameterInfo(  ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
			new ParameterInfo(  ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } };
		}
        readonly ParameterInfo[] functionParameters;
	}
}
