/*
 * Fits two parameters, nu and Covariance, to paired data through the native
 * LantarioCopulaBiTFitP_Core and passes both to LantarioCopulaBiT_Core. That routine fills the two
 * values returned into a two-cell selection. Evaluate validates the selection first, then the data
 * array and the optional Data_In_Rows and Uncertainty flags, and requires exactly two series.
 * Every failure returns text instead of an array.
 */
namespace CyvaTra;

using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;


/// <summary>
/// Custom function LantarioCopulaBiTFit
/// </summary>
public class LantarioCopulaBiTFit : ICustomFunction
{
    private readonly ParameterInfo[] functionParameters;

    /// <summary>
    /// Both fitted values come back through out parameters, and only a return of 1 counts as
    /// success. They are passed on unchanged to the generation call.
    /// </summary>
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
	public extern static byte LantarioCopulaBiTFitP_Core(out double Nu, out double Covariance, double[] data, int PairsCount, int uncertainty, int idTwister = -1, byte[] error_buffer = null);

	[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
	public extern static byte LantarioCopulaBiT_Core(double[] rc, int rc_len, double nu, double Covariance, int idTwister = -1, byte[] error_bufer = null);

	private string functionName = "LantarioCopulaBiTFit";
	public LantarioCopulaBiTFit()
	{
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

		// Two cells are required because the native generator is asked for exactly two values, one
		// per cell.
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


		int Rows_S = data_in_rows ? rows : cols;
		int Pairs_S = data_in_rows ? cols : rows;

		// Rows_S counts the series and must be 2, while Pairs_S counts the observations. Example:
		// a 1000x3 range with the flag false gives Rows_S 3 and returns the two-columns error.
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
			// Called only for row-oriented data, before the fit, so the same buffer and Pairs_S
			// work for both layouts.
			Utils.rotate_array_itself(data, rows, cols);
		}

		double nu;
		double Covariance;

		if (1 != LantarioCopulaBiTFitP_Core(out nu, out Covariance, data, Pairs_S, uncertainty ? 1 : 0, -1, error_buffer))
			return Utils.ReturnErrorStr(ref error_buffer);

		int k;
		double[] output = new double[2];
		k = LantarioCopulaBiT_Core(output, 2, nu, Covariance, -1, error_buffer);

		if (k == 0)
			return Utils.ReturnErrorStr(ref error_buffer);

		// The array is indexed [row, column]; a vertical selection gets the pair down, and any
		// other selection gets it across.
		CellValue[,] rc_values = new CellValue[numOfRows, numOfCols];
		// output[0] always goes to the top-left cell. A 2x1 selection puts output[1] at [1,0], and
		// a 1x2 selection puts it at [0,1].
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

	/// <summary>
	/// Static, so one buffer is shared by both native calls and all instances of this class.
	/// </summary>
	private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
}
