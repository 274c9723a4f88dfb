/*
 * Estimates a single parameter from paired data with the native LantarioCopulaBiNormalFitP_Core.
 * That value is passed as the Covariance argument to LantarioCopulaBiNormal_Core, and the
 * routine's two values are returned into a two-cell selection. The data array must hold two
 * series, in columns by default or in rows when Data_In_Rows is true, and row data is reordered in
 * place before fitting. Uncertainty is passed to the fit as 1 or 0.
 */
namespace CyvaTra;

using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;


/// <summary>
/// Custom function LantarioCopulaBiNormalFit
/// </summary>
public class LantarioCopulaBiNormalFit : ICustomFunction
{
    private readonly ParameterInfo[] functionParameters;

    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
	public extern static byte LantarioCopulaBiNormalFitP_Core(out double rc, double[] data, int PairsCount, int uncertainty, int idTwister = -1, byte[] error_buffer = null);

	/// <summary>
	/// Unlike the other generators here, this one takes no direction argument, only the fitted
	/// value as Covariance.
	/// </summary>
	[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
	public extern static byte LantarioCopulaBiNormal_Core(double[] rc, int rc_len, double Covariance, int idTwister = -1, byte[] error_bufer = null);

	private string functionName = "LantarioCopulaBiNormalFit";
	public LantarioCopulaBiNormalFit()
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

		// The selection is checked before the data is read, so a wrong output size fails without
		// touching the input array.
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


		// Example: Data_In_Rows true with a 2x30 range gives Rows_S = rows = 2 and Pairs_S = cols
		// = 30. The same range with the flag false gives Rows_S = 30 and returns the two-columns
		// error.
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
			Utils.rotate_array_itself(data, rows, cols);
		}

		double rc;
		// A return other than 1 is a failure, and the message comes from error_buffer; the
		// generation call below fails only on 0.
		if (1 != LantarioCopulaBiNormalFitP_Core(out rc, data, Pairs_S, uncertainty ? 1 : 0, -1, error_buffer))
			return Utils.ReturnErrorStr(ref error_buffer);

		int k;
		double[] output = new double[2];
		k = LantarioCopulaBiNormal_Core(output, 2, rc, -1, error_buffer);

		if (k == 0)
			return Utils.ReturnErrorStr(ref error_buffer);

		// Cells are addressed [row, column]; a taller-than-wide selection places the second value
		// below, and otherwise it goes to the right.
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

	/// <summary>
	/// Static, so every instance and call of this class shares one message buffer of
	/// Utils.ERROR_BUFFERS_SIZE bytes.
	/// </summary>
	private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
}
