/*
 * Fits native parameters to paired data and returns two values generated from the fit into a
 * two-cell selection. Evaluate checks the selection, then reads the data array and the optional
 * Data_In_Rows and Uncertainty flags, reordering row-oriented data in place. It calls
 * LantarioCopulaBiGumbelFitP_Core for alpha and direction. Those results go straight into
 * LantarioCopulaBiGumbel_Core, whose two outputs are laid out to match the selection.
 */
namespace CyvaTra;

using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;


/// <summary>
/// Custom function LantarioCopulaBiGumbelFit
/// </summary>
public class LantarioCopulaBiGumbelFit : ICustomFunction
{
    private readonly ParameterInfo[] functionParameters;

    /// <summary>
    /// The fit sets rc and Direction through out parameters. Evaluate treats any return other than
    /// 1 as failure, whereas the generation call fails only on 0.
    /// </summary>
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
	public extern static byte LantarioCopulaBiGumbelFitP_Core(out double rc, out int Direction, double[] data, int PairsCount, int uncertainty, int idTwister = -1, byte[] error_buffer = null);

	[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
	public extern static byte LantarioCopulaBiGumbel_Core(double[] rc, int rc_len, double alpha, int Direction, int idTwister = -1, byte[] error_bufer = null);

	private string functionName = "LantarioCopulaBiGumbelFit";
	public LantarioCopulaBiGumbelFit()
	{
		// The data argument is typed Array. The two optional flags are read only when
		// parameters.Count shows they were supplied; otherwise both stay false.
		functionParameters = new ParameterInfo[] {
			new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
			new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
			new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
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
		string functionCellAddress;
		int numOfRows = 0, numOfCols = 0;

		int output_numCells = Utils.GetOutputCellsCount(out functionCellAddress, out numOfRows, out numOfCols, ref context);

		if (output_numCells != 2)
			return "Error: Please select 2 cells";


		double[] data;
		int rows, cols, nalloc;

		if (!CDigitsArray.InitArray(parameters[0], out data, out rows, out cols, out nalloc, true))
			return Utils.ReturnErrorStr("Error: data must be a valid array!");

		bool data_in_rows = false;

		if (parameters.Count > 1)
		{
			if (!Utils.GetDefaultArgBool(parameters[1], ref data_in_rows))
				return "Error: Data_In_Rows must be boolean";
		}


		bool uncertainty = false;


		if (parameters.Count > 2)
		{
			if (!Utils.GetDefaultArgBool(parameters[2], ref uncertainty))
				return "Error: Uncertainty must boolean";
		}


		// Example: a 50x2 range with Data_In_Rows false gives Rows_S = cols = 2 and Pairs_S = rows
		// = 50. A 2x50 range needs Data_In_Rows true to give the same counts.
		int Rows_S = data_in_rows ? rows : cols;
		int Pairs_S = data_in_rows ? cols : rows;

		if (Rows_S != 2)
		{
			if (data_in_rows)
			{
				return "Error: For Data_In_Rows=true {data} array must contain 2 rows";
			}
			else
			{
				return "Error: For Data_In_Rows=false {data} array must contain 2 columns";
			}
		}

		if (data_in_rows)
		{
			// Only row-oriented data is reordered, in place, before fitting, so the native call
			// gets the same Pairs_S count for either layout.
			Utils.rotate_array_itself(data, rows, cols);
		}

		double rc;
		int Direction;

		// Uncertainty is passed as 1 or 0, and the fitted rc and Direction are used unchanged as
		// the alpha and direction of the generation call below.
		if (1 != LantarioCopulaBiGumbelFitP_Core(out rc, out Direction, data, Pairs_S, uncertainty ? 1 : 0, -1, error_buffer))
			return Utils.ReturnErrorStr(ref error_buffer);

		int k;
		double[] output = new double[2];
		k = LantarioCopulaBiGumbel_Core(output, 2, rc, Direction, -1, error_buffer);

		if (k == 0)
			return Utils.ReturnErrorStr(ref error_buffer);

		// The result array is sized [rows, cols]; a 2x1 vertical selection takes the pair along
		// the first index, and any other shape takes it along the second.
		CellValue[,] rc_values = new CellValue[numOfRows, numOfCols];
		rc_values[0, 0] = output[0]; //sic

		if (numOfRows > numOfCols)
		{
			rc_values[1, 0] = output[1];
		}
		else
		{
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
