/*
 * Uses the native LantarioCopulaBiGumbel_Core routine to produce two numbers and returns them as
 * an array over the two cells the formula occupies. Evaluate coerces alpha and direction, checks
 * the selection size, calls the native routine and places the pair down or across.
 * LantarioCopulaBiGumbelFit calls the same native routine with fitted parameters.
 */
namespace CyvaTra;

using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;


/// <summary>
/// Custom function: LantarioCopulaBiGumbel
/// </summary>
public class LantarioCopulaBiGumbel: ICustomFunction
{
    private readonly ParameterInfo[] functionParameters;

	[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
	public extern static byte LantarioCopulaBiGumbel_Core(double[] rc, int rc_len, double alpha, int Direction, int idTwister = -1, byte[] error_bufer = null);

	private string functionName = "LantarioCopulaBiGumbel";
	public LantarioCopulaBiGumbel()
	{
		functionParameters = new ParameterInfo[] {
			new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
			new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }
		};
	}

	#region Implementation of ICustomFunction
	public string Name { get { return functionName; } }
	#endregion Implementation of ICustomFunction

	#region Implementation of IFunction
	ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

	ParameterType IFunction.ReturnType { get { return ParameterType.Array; } }

	/// <summary>
	/// Marked volatile, so the sheet re-evaluates it on every recalculation even when alpha and
	/// direction stay the same.
	/// </summary>
	bool IFunction.Volatile { get { return true; } }

	ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
	{
		double alpha = 0;

		if (!Utils.coerce_to_double(parameters[0], ref alpha))
			return "Error: Alpha is not valid";

		int direction = 1;

		if (!Utils.coerce_to_int(parameters[1], ref direction))
			return "Error: Direction is not valid";


		int numOfRows = 1;
		int numOfCols = 1;


		int output_numCells = Utils.GetOutputCellsCount(out numOfRows, out numOfCols, ref context); 

		// Any selection that is not exactly two cells returns text, which leaves only the 2x1 and
		// 1x2 shapes for the indexing below.
		if (output_numCells != 2)
		{
			return "Error: output array must contain 2 cells";
		}

		int k;
		double[] output = new double[2];
		// The length 2 matches the allocation of output, and -1 goes in the idTwister position. A
		// return of 0 sends back the text built from error_buffer.
		k = LantarioCopulaBiGumbel_Core(output, 2, alpha, direction, -1, error_buffer);

		if (k == 0)
			return Utils.ReturnErrorStr(ref error_buffer);

		// The result array is indexed [row, column] to match the selected range, so a vertical
		// 2x1 selection fills [1,0] and a horizontal one fills [0,1].
		CellValue[,] rc_values = new CellValue[numOfRows, numOfCols];
		
		
		// Verify array orientation
		if (numOfRows > numOfCols)
		{
			rc_values[0, 0] = output[0]; //sic
			rc_values[1, 0] = output[1];
		}
		else
		{
			rc_values[0, 0] = output[0]; //sic
			rc_values[0, 1] = output[1];
		}

		return rc_values;
	}

	string IFunction.GetName(System.Globalization.CultureInfo culture)
	{
		return functionName;
	}
	#endregion Implementation of IFunction

	private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
}
