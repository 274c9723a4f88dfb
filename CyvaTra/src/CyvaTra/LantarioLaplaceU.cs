/*
 * Exposes a native distribution routine taking mu and sigma as a DevExpress spreadsheet function.
 * Evaluate returns an error text if either argument fails to coerce to a double, then reads an
 * optional U and, when later arguments exist, bound and shift settings through
 * CDistrExtendedParams. Those settings can reject the call or supply a static value before any
 * native work. Otherwise the caller's output range size chooses the scalar export, with infinity
 * markers, or the array export, laid out as a grid. Native failures are read back from a static
 * error buffer.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
	public class LantarioLaplaceU : ICustomFunction
	{
		#region "Protected variables"

		readonly ParameterInfo[] functionParameters;

		#endregion //"Protected variables"

		#region "Imports"

		/// <summary>
		/// Scalar export. A zero result byte signals failure, and Evaluate then reads the message
		/// from error_bufer.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioLaplace_Core(out double rc, double mu, double sigma, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

		/// <summary>
		/// Array export, called with the allocated length of rc as rc_len.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioLaplaceArray_Core(double[] rc, int rc_len, double mu, double sigma, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

		#endregion //"Imports"

		const string functionName = "LantarioLaplaceU";

		/// <summary>
		/// Static and shared by every evaluation of this class; ReturnErrorStr reads it after a
		/// failed call.
		/// </summary>
		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		/// <summary>
		/// Index of U and offset for CDistrExtendedParams: mu at 0, sigma at 1, U at 2.
		/// </summary>
		public static int BaseParametersCount = 2;

		#region ICustomFunction Members

		/// <summary>
		/// Three required slots (mu, sigma, U) and four optional ones. None converts an empty cell
		/// to zero.
		/// </summary>
		public LantarioLaplaceU()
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
			//Mu
			double inp_mu = 0;
			if (!Utils.coerce_to_double(parameters[0], ref inp_mu))
				return "Error: mu is not valid";

			//Sigma
			double inp_sigma = 0;
			if (!Utils.coerce_to_double(parameters[1], ref inp_sigma))
				return "Error: sigma is not valid";

			//U_value
			double inpU = -1;
			// U is parsed only if present and not blank; otherwise inpU keeps -1 for the native
			// call. A fourth argument triggers the extended parameter handling.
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

					// An error from applying bounds is returned before the output range is
					// examined.
					if(!distrParams.ReflectDistribBounds())
						return distrParams.Error;

					// Both conditions must hold for the static value to replace the native
					// computation.
					if(distrParams.IsAllowedFixedTwister())
						if(distrParams.IsStaticValue())
							return distrParams.GetStaticValue();
				}
			}

		
			//Find caller cell and see if it is an array
			int oRows = 1;
			int oCols = 1;
			// A single-cell caller returns 1, which selects the scalar branch; any larger range
			// selects the array branch.
			int items_to_return = Utils.GetOutputCellsCount(out oRows, out oCols, ref context);

			if (items_to_return == 1)
			{
				double retVal;
				if (distrParams == null)
				{
					isSuccess = LantarioLaplace_Core(out retVal, inp_mu, inp_sigma, ref inpU, null, null, null, null, -1, error_buffer);
				}
				else
				{
					// Passes null for the shift unless distrParams.UseShiftValue is set. The
					// twister id stays -1.
					isSuccess = LantarioLaplace_Core(out retVal, inp_mu, inp_sigma, ref inpU, distrParams.pBoundsMode, distrParams.pMin, distrParams.pMax, distrParams.UseShiftValue ? distrParams.pShift : null, -1, error_buffer);
					distrParams = null;
				}

				if (isSuccess == 0)
				{
					//function fails
					return Utils.ReturnErrorStr(ref error_buffer);
				}
				else
				{   // return correct value 

					// Order matters: the finite extremes are matched first, then true infinities,
					// and only then is the number returned.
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
					// Fills items_to_return values in one native call.
					isSuccess = LantarioLaplaceArray_Core(retValues, items_to_return, inp_mu, inp_sigma, ref inpU, null, null, null, null, -1, error_buffer);
				}
				else
				{
					isSuccess = LantarioLaplaceArray_Core(retValues, items_to_return, inp_mu, inp_sigma, ref inpU, distrParams.pBoundsMode, distrParams.pMin, distrParams.pMax, distrParams.UseShiftValue ? distrParams.pShift : null, -1, error_buffer);
					distrParams = null;
				}

				if (isSuccess == 0)
				{
					//function fails
					return Utils.ReturnErrorStr(ref error_buffer);
				}
				else
				{   //return correct value 
					// Copies retValues into the grid row by row. For 1 row and 4 columns, indices
					// 0 to 3 map to columns 0 to 3. oRows times oCols must not exceed
					// items_to_return.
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
		/// Returns functionName regardless of culture.
		/// </summary>
		string IFunction.GetName(CultureInfo culture)
		{
			return functionName;
		}

		#endregion

	}
}
