/*
 * Publishes a native distribution routine with arguments c and a as a DevExpress spreadsheet
 * function. Evaluate coerces c and a to doubles, optionally reads U from index 2, and hands any
 * later arguments to CDistrExtendedParams, which can return an error or a static value before any
 * native call. The caller's output size then selects the scalar export, whose result is mapped to
 * infinity markers, or the array export, whose values fill a rows-by-columns grid. Both exports
 * write failure text into a static buffer read by Utils.ReturnErrorStr.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
	public class LantarioLevyU : ICustomFunction
	{
		#region "Protected variables"

		readonly ParameterInfo[] functionParameters;

		#endregion //"Protected variables"

		#region "Imports"

		/// <summary>
		/// On a zero return, Evaluate reads the failure text from the buffer passed as error_bufer.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioLevy_Core(out double rc, double c, double a, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

		/// <summary>
		/// Writes rc_len results into rc.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioLevyArray_Core(double[] rc, int rc_len, double c, double a, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

		#endregion //"Imports"

		const string functionName = "LantarioLevyU";

		/// <summary>
		/// One static buffer per class, reused by every call.
		/// </summary>
		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		/// <summary>
		/// Two leading arguments, so U is at index 2 and extended settings follow it.
		/// </summary>
		public static int BaseParametersCount = 2;

		#region ICustomFunction Members

		/// <summary>
		/// c, a and U are required, and the four later slots are optional. Empty cells are not
		/// turned into 0.
		/// </summary>
		public LantarioLevyU()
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
			//C
			double inp_c = 0;
			if (!Utils.coerce_to_double(parameters[0], ref inp_c))
				return "Error: c is not valid";

			//A
			double inp_a = 0;
			if (!Utils.coerce_to_double(parameters[1], ref inp_a))
				return "Error: a is not valid";

			//U_value
			double inpU = -1;
			// A call with three arguments reads only U. A blank U leaves -1 for the native
			// routine. Four or more arguments also build the extended parameters.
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

					// Invalid bound settings end the call here with their own error text.
					if(!distrParams.ReflectDistribBounds())
						return distrParams.Error;

					// The static value is returned only when both checks pass, and it skips the
					// native export.
					if(distrParams.IsAllowedFixedTwister())
						if(distrParams.IsStaticValue())
							return distrParams.GetStaticValue();
				}
			}

		
			//Find caller cell and see if it is an array
			int oRows = 1;
			int oCols = 1;
			// Gives the number of cells the result must fill; for example a 4 by 1 caller range
			// yields 4.
			int items_to_return = Utils.GetOutputCellsCount(out oRows, out oCols, ref context);

			if (items_to_return == 1)
			{
				double retVal;
				if (distrParams == null)
				{
					isSuccess = LantarioLevy_Core(out retVal, inp_c, inp_a, ref inpU, null, null, null, null, -1, error_buffer);
				}
				else
				{
					// The shift is sent only when UseShiftValue is set. idTwister is fixed at -1.
					isSuccess = LantarioLevy_Core(out retVal, inp_c, inp_a, ref inpU, distrParams.pBoundsMode, distrParams.pMin, distrParams.pMax, distrParams.UseShiftValue ? distrParams.pShift : null, -1, error_buffer);
					distrParams = null;
				}

				if (isSuccess == 0)
				{
					//function fails
					return Utils.ReturnErrorStr(ref error_buffer);
				}
				else
				{   // return correct value 

					// Finite extremes are matched before is_infinity and reported as Utils
					// markers.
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
					// The same inputs and inpU serve the whole array in one call.
					isSuccess = LantarioLevyArray_Core(retValues, items_to_return, inp_c, inp_a, ref inpU, null, null, null, null, -1, error_buffer);
				}
				else
				{
					isSuccess = LantarioLevyArray_Core(retValues, items_to_return, inp_c, inp_a, ref inpU, distrParams.pBoundsMode, distrParams.pMin, distrParams.pMax, distrParams.UseShiftValue ? distrParams.pShift : null, -1, error_buffer);
					distrParams = null;
				}

				if (isSuccess == 0)
				{
					//function fails
					return Utils.ReturnErrorStr(ref error_buffer);
				}
				else
				{   //return correct value 
					// Row-major fill. In a 4 by 1 range, each row takes the next retValues entry.
					// The loops need oRows times oCols to be at most items_to_return.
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
		/// Culture has no effect on the returned name.
		/// </summary>
		string IFunction.GetName(CultureInfo culture)
		{
			return functionName;
		}

		#endregion

	}
}
