/*
 * Exposes a native distribution routine with four numeric arguments as a DevExpress spreadsheet
 * function. Evaluate coerces alpha, beta, min and max to doubles and returns an error text at the
 * first one that fails. It then reads an optional U and, when more arguments follow, bounds and
 * shift settings, which may end the call early with a static value. The size of the caller's
 * output range decides between the single-value export and the array export. Both exports report
 * failure through a static error buffer that Utils.ReturnErrorStr turns into text.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
	public class LantarioKumaraswamy4U : ICustomFunction
	{
		#region "Protected variables"

		readonly ParameterInfo[] functionParameters;

		#endregion //"Protected variables"

		#region "Imports"

		/// <summary>
		/// Single-value export. Evaluate treats a zero return as failure and then reads the message
		/// from the buffer passed as error_bufer.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioKumaraswamy4_Core(out double rc, double alpha, double beta, double min, double max, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

		/// <summary>
		/// Array variant: rc_len is the length of rc, and Evaluate always passes the allocated
		/// array length.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioKumaraswamy4Array_Core(double[] rc, int rc_len, double alpha, double beta, double min, double max, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

		#endregion //"Imports"

		const string functionName = "LantarioKumaraswamy4U";

		/// <summary>
		/// Static, so every instance and every evaluation of this class writes to and reads from
		/// this one buffer.
		/// </summary>
		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		/// <summary>
		/// Number of leading distribution arguments. It is also the index of U (4 here) and the
		/// offset handed to CDistrExtendedParams.
		/// </summary>
		public static int BaseParametersCount = 4;

		#region ICustomFunction Members

		/// <summary>
		/// Nine slots: alpha, beta, min, max and U are required, and the last four are optional.
		/// None turns an empty cell into 0, so a blank U reaches Evaluate as missing rather than as
		/// zero.
		/// </summary>
		public LantarioKumaraswamy4U()
		{
			functionParameters = new ParameterInfo[]
			{
				new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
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

		/// <summary>
		/// The Array return type lets Evaluate hand back a scalar, an error string or a CellValue
		/// grid.
		/// </summary>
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

			//Minimum
			double inp_min = 0;
			if (!Utils.coerce_to_double(parameters[2], ref inp_min))
				return "Error: min is not valid";

			//Maximum
			double inp_max = 0;
			if (!Utils.coerce_to_double(parameters[3], ref inp_max))
				return "Error: max is not valid";

			//U_value
			double inpU = -1;
			// U is read only when a fifth argument exists. A blank U leaves inpU at -1, and that
			// value is passed on unchanged. With six or more arguments the extended parameters are
			// built as well.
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

					// Bounds are checked before either native export runs; on failure the text
					// from distrParams is returned.
					if(!distrParams.ReflectDistribBounds())
						return distrParams.Error;

					// When both checks hold, the value from distrParams is returned directly and
					// no native call is made.
					if(distrParams.IsAllowedFixedTwister())
						if(distrParams.IsStaticValue())
							return distrParams.GetStaticValue();
				}
			}

		
			//Find caller cell and see if it is an array
			int oRows = 1;
			int oCols = 1;
			// Validation above runs before the caller's range is inspected. items_to_return is the
			// number of cells to fill, and oRows and oCols give the range's shape.
			int items_to_return = Utils.GetOutputCellsCount(out oRows, out oCols, ref context);

			if (items_to_return == 1)
			{
				double retVal;
				if (distrParams == null)
				{
					isSuccess = LantarioKumaraswamy4_Core(out retVal, inp_alpha, inp_beta, inp_min, inp_max, ref inpU, null, null, null, null, -1, error_buffer);
				}
				else
				{
					// The shift array goes through only when UseShiftValue is set; otherwise it is
					// null. idTwister is always -1 here.
					isSuccess = LantarioKumaraswamy4_Core(out retVal, inp_alpha, inp_beta, inp_min, inp_max, ref inpU, distrParams.pBoundsMode, distrParams.pMin, distrParams.pMax, distrParams.UseShiftValue ? distrParams.pShift : null, -1, error_buffer);
					distrParams = null;
				}

				if (isSuccess == 0)
				{
					//function fails
					return Utils.ReturnErrorStr(ref error_buffer);
				}
				else
				{   // return correct value 

					// double.MaxValue and MinValue are finite, so they need their own checks ahead
					// of is_infinity. Each maps to a Utils marker instead of the raw number.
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
					// One call fills every element of retValues from the same inputs and the same
					// inpU.
					isSuccess = LantarioKumaraswamy4Array_Core(retValues, items_to_return, inp_alpha, inp_beta, inp_min, inp_max, ref inpU, null, null, null, null, -1, error_buffer);
				}
				else
				{
					isSuccess = LantarioKumaraswamy4Array_Core(retValues, items_to_return, inp_alpha, inp_beta, inp_min, inp_max, ref inpU, distrParams.pBoundsMode, distrParams.pMin, distrParams.pMax, distrParams.UseShiftValue ? distrParams.pShift : null, -1, error_buffer);
					distrParams = null;
				}

				if (isSuccess == 0)
				{
					//function fails
					return Utils.ReturnErrorStr(ref error_buffer);
				}
				else
				{   //return correct value 
					// Fills row by row. For a 2 by 3 range, retValues[0..2] land in row 0 and
					// retValues[3..5] in row 1. The loops read oRows times oCols entries, so that
					// product must not exceed items_to_return.
					CellValue[,] result = new CellValue[oRows, oCols];
					int index = 0;
					// Each element goes through return_distrib_value instead of the scalar path's
					// explicit infinity checks.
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
		/// Returns the same constant for every culture.
		/// </summary>
		string IFunction.GetName(CultureInfo culture)
		{
			return functionName;
		}

		#endregion

	}
}
