/*
 * Returns a pair of values from the native LantarioCopulaBiFrank_Core routine into a two-cell
 * array formula. Evaluate reads theta and direction from the two arguments and checks that the
 * selection holds two cells. The native call then fills a two-element buffer, and the pair is
 * written into a grid matching the selection. Native errors are read back from the static
 * error_buffer.
 */
namespace CyvaTra;

using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;


/// <summary>
/// Custom function: LantarioCopulaBiFrank
/// </summary>
public class LantarioCopulaBiFrank: ICustomFunction
{
    private readonly ParameterInfo[] functionParameters;

	/// <summary>
	/// The value Evaluate reads as theta is passed in the native alpha position, and Evaluate
	/// treats a return of 0 as failure.
	/// </summary>
	[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
	public extern static byte LantarioCopulaBiFrank_Core(double[] rc, int rc_len, double alpha, int Direction, int idTwister = -1, byte[] error_bufer = null);

	private string functionName = "LantarioCopulaBiFrank";
	
    public LantarioCopulaBiFrank()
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

	bool IFunction.Volatile { get { return true; } }

	ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
	{
		double theta = 0;

		// ConvertEmptyValueToZero is off for this parameter, so an empty cell reaches the coercion
		// helper as empty, not as 0.
		if (!Utils.coerce_to_double(parameters[0], ref theta))
			return "Error: Theta is not valid";

		int direction = 1;

		if (!Utils.coerce_to_int(parameters[1], ref direction))
			return "Error: Direction is not valid";


		int numOfRows = 1;
		int numOfCols = 1;


		int output_numCells = Utils.GetOutputCellsCount(out numOfRows, out numOfCols, ref context); 

		if (output_numCells != 2)
		{
			return "Error: output array must contain 2 cells";
		}

		int k;
		double[] output = new double[2];
		k = LantarioCopulaBiFrank_Core(output, 2, theta, direction, -1, error_buffer);

		if (k == 0)
			return Utils.ReturnErrorStr(ref error_buffer);

		// Cells are indexed [row, column]; a vertical 2x1 selection fills down, and otherwise
		// the pair fills across.
		CellValue[,] rc_values = new CellValue[numOfRows, numOfCols];
		
		
		// Verify array orientation
		if (numOfRows > numOfCols)
		{
			rc_values[0, 0] = output[0]; 
			rc_values[1, 0] = output[1];
		}
		else
		{
			rc_values[0, 0] = output[0]; 
			rc_values[0, 1] = output[1];
		}

		return rc_values;
	}

	string IFunction.GetName(System.Globalization.CultureInfo culture)
	{
		return functionName;
	}
	#endregion Implementation of IFunction

	/// <summary>
	/// One static buffer is shared by every instance of this class and reused across calls. Each
	/// native call receives it, and Utils.ReturnErrorStr builds the error text from it.
	/// </summary>
	private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
}
