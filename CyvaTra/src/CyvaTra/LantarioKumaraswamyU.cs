/*
 * Wraps a two-argument native distribution routine as a DevExpress spreadsheet function. Evaluate
 * coerces alpha and beta to doubles, reads an optional U at index 2, and builds
 * CDistrExtendedParams when further arguments follow, which may return a static value early. The
 * caller's output size then selects the scalar export, whose result is mapped to infinity markers,
 * or the array export, whose values fill a rows-by-columns grid. Failures from either export are
 * read from a shared static buffer through Utils.ReturnErrorStr.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
	public class LantarioKumaraswamyU : ICustomFunction
	{
		#region "Protected variables"

		readonly ParameterInfo[] functionParameters;

		#endregion //"Protected variables"

		#region "Imports"

		/// <summary>
		/// A zero return means failure, and the message is then in the buffer passed as
		/// error_bufer.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioKumaraswamy_Core(out double rc, double alpha, double beta, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

		/// <summary>
		/// Fills rc_len entries of rc in one call.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioKumaraswamyArray_Core(double[] rc, int rc_len, double alpha, double beta, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

		#endregion //"Imports"

		const string functionName = "LantarioKumaraswamyU";

		/// <summary>
		/// A single static buffer that every instance and call of this class shares.
		/// </summary>
		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		/// <summary>
		/// Alpha and beta come first, so U sits at index 2, and the extended parameters start from
		/// this offset.
		/// </summary>
		public static int BaseParametersCount = 2;

		#region ICustomFunction Members

		/// <summary>
		/// Seven slots: alpha, beta and U are required, and four are optional. Empty cells are kept
		/// empty rather than converted to 0.
		/// </summary>
		public LantarioKumaraswamyU()
		{
			functionParameters = new ParameterInfo[]
			{
				new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
			};
		}

		public string Name { get { return functionName; } }

		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

		ParameterType IFunction.ReturnType { get { return ParameterType.Array; } }
		bool IFunction.Volatile { get { return false; } }

		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			byte isSuccess;

			CDistrExtendedParams distrParams = null;

			//First of all we must read numeric values as they have to be an empty string if the value is missing. We need the Double type here.
			//Alpha
			double inp_alpha = 0;
			if (!Utils.coerce_to_double(parameters[0], ref inp_alpha))
				return "Error: alpha is not valid";

			//Beta
			double inp_beta = 0;
			if (!Utils.coerce_to_double(parameters[1], ref inp_beta))
				return "Error: beta is not valid";

			//U_value
			double inpU = -1;
			// With exactly three arguments only U is read. A blank U keeps -1, which is sent to
			// the native call as is. A fourth argument or more also brings in
			// CDistrExtendedParams.
			if (parameters.Count >= BaseParametersCount + 1)
			{
				if (!Utils.param_is_missing(parameters[BaseParametersCount]))
				{
					if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref inpU))
						return "Error: U is not valid";
				}

				if (parameters.Count > BaseParametersCount + 1)
				{
					distrParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);

					// Fails before any native work if the bound settings cannot be applied.
					if(!distrParams.ReflectDistribBounds())
						return distrParams.Error;

					// A fixed value from distrParams short-circuits the native call entirely.
					if(distrParams.IsAllowedFixedTwister())
						if(distrParams.IsStaticValue())
							return distrParams.GetStaticValue();
				}
			}

		
			//Find caller cell and see if it is an array
			int oRows = 1;
			int oCols = 1;
			// Returns the caller range's cell count, for example 6 for a 3 by 2 range, and reports
			// that range's rows and columns.
			int items_to_return = Utils.GetOutputCellsCount(out oRows, out oCols, ref context);

			if (items_to_return == 1)
			{
				double retVal;
				if (distrParams == null)
				{
					isSuccess = LantarioKumaraswamy_Core(out retVal, inp_alpha, inp_beta, ref inpU, null, null, null, null, -1, error_buffer);
				}
				else
				{
					// Bounds arrays come from distrParams. The shift array is included only when
					// UseShiftValue is true.
					isSuccess = LantarioKumaraswamy_Core(out retVal, inp_alpha, inp_beta, ref inpU, distrParams.pBoundsMode, distrParams.pMin, distrParams.pMax, distrParams.UseShiftValue ? distrParams.pShift : null, -1, error_buffer);
					distrParams = null;
				}

				if (isSuccess == 0)
				{
					//function fails
					return Utils.ReturnErrorStr(ref error_buffer);
				}
				else
				{   // return correct value 

					// The two finite extremes are tested before is_infinity, since it would not
					// flag them.
					if (retVal == double.MaxValue) return Utils.INFINITE_POSITIVE;
					if (retVal == double.MinValue) return Utils.INFINITE_NEGATIVE;
					if (Utils.is_infinity(retVal)) return Utils.INFINITE_ALL;

					return retVal;
				}
			}
			else
			{
				double[] retValues = new double[items_to_return];
				if (distrParams == null)
				{
					// A single call fills the whole array from the same alpha, beta and inpU.
					isSuccess = LantarioKumaraswamyArray_Core(retValues, items_to_return, inp_alpha, inp_beta, ref inpU, null, null, null, null, -1, error_buffer);
				}
				else
				{
					isSuccess = LantarioKumaraswamyArray_Core(retValues, items_to_return, inp_alpha, inp_beta, ref inpU, distrParams.pBoundsMode, distrParams.pMin, distrParams.pMax, distrParams.UseShiftValue ? distrParams.pShift : null, -1, error_buffer);
					distrParams = null;
				}

				if (isSuccess == 0)
				{
					//function fails
					return Utils.ReturnErrorStr(ref error_buffer);
				}
				else
				{   //return correct value 
					// Row-major fill. For a 3 by 2 range, row 1 gets retValues[2] and
					// retValues[3]. oRows times oCols must not exceed items_to_return.
					CellValue[,] result = new CellValue[oRows, oCols];
					int index = 0;
					for (int r = 0; r < oRows; r++)
					{
						for (int c = 0; c < oCols; c++)
							result[r, c] = Utils.return_distrib_value(retValues[index++]);
					}

					return result;
				}
			}
		}

		/// <summary>
		/// The culture argument does not change the name.
		/// </summary>
		string IFunction.GetName(CultureInfo culture)
		{
			return functionName;
		}

		#endregion

	}
}
