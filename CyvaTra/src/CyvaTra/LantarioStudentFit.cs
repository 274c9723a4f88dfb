namespace CyvaTra;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

/// <summary>
/// Fits the distribution this class is named for. The argument handling and output layout are the
/// same as in the sibling fit functions.
/// </summary>
public class LantarioStudentFit : ICustomFunction
{
    private readonly ParameterInfo[] functionParameters;

    [DllImport("ModelRisk_CoreForLIB.dll", CharSet=CharSet.Unicode, ExactSpelling=false)]
    public static extern byte LantarioStudentFit_Core(int idTwister, [Out, In] double[] rc, [In] double[] data, int data_len, [In] int[] uncertainty, double cMin = 1.0E+100, double cMax = 1.0E+100, double U = 1.0E+100, int rc_len = 1, byte bCahingFunction = 0);

    private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];


    // class constructor
    public LantarioStudentFit()
    {

        // set the names of the parameters as they appear in the description
        functionParameters = new ParameterInfo[] 
        { 
            new ParameterInfo(ParameterType.Array, ParameterAttributes.None) {ConvertEmptyValueToZero = false},
            new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false},
            new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false},
            new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false},
            new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false},
        };
    }

    // this property should return the name of the function as it will appear
    // in Microsoft Excel after its registration
    public string Name 
    { 
        get { return functionName; }
    } 

    // this property should return the list of the function parameters
    ParameterInfo[] IFunction.Parameters 
    {
        get { return functionParameters; }
	}
		
	// this property should return the function return type
	ParameterType IFunction.ReturnType
    {
        get { return ParameterType.Number; }
	}

    // this property should return true, if Microsoft Excel should re-evaluate
	// the function every time spreadsheet is recalculated
	bool IFunction.Volatile
	{
		// Returning true makes the engine recompute this cell on every recalculation, not only
		// when the data range changes.
		get { return true; }
	}

    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) 
    {
        string strRef; int r, c;
        // The size of the selected output range sets how many values the native core is asked for,
        // and the row and column counts of the returned array.
        int result_count = Utils.GetOutputCellsCount(out strRef, out r, out c, ref context);

        // ************************* decode the input data argument **********************************
        // read in the data array
        double[] data;
        int data_len;
        // Fails before any native call, so the core never receives an unreadable data argument.
        if(!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
            return Utils.ReturnErrorStr("Error: data must be a valid array!");

        // ************************* decode the input truncate arguments **********************************
        double cMin, cMax;
        // The truncation bounds come from Utils rather than from this function's own arguments.
        Utils.CheckTruncData(out cMin, out cMax);

        // ************************* decode all the uncertainty argument input **********************************
        bool bApplyUN = false;
        if (parameters.Count > 1)
        {
            if (!Utils.GetDefaultArgBool(parameters[1], ref bApplyUN))
                return "Error: Uncertainty must boolean";
        }

        // ************************* decode the confidence int argument **********************************

        double U = Utils.FITPARAM_INFINITY;
        // When no third argument is given, U keeps the FITPARAM_INFINITY default.
        if (parameters.Count > 2)
        {
            if (!Utils.GetDefaultArgDouble(parameters[2], ref U))
                return "Error: U must be value in [0,1]";
        }

        double[] RC = new double[result_count];
        // The flag goes to the core as a one-element int array: 1 means apply uncertainty, 0 means
        // do not.
        int[] rc_uncertainty = new int[] { (bApplyUN ? 1 : 0)};
        // A return value of 1 means success. Any other value turns into the core's error text, and
        // RC is not read.
        if (1 != LantarioStudentFit_Core(-1, RC, data, data_len, rc_uncertainty, cMin, cMax, U, result_count))
            return Utils.GetFitCoreError();

        CellValue[,] result_array = new CellValue[r, c];
        int p = 0;
        // Fills row-major. For example, with 3 rows, 2 columns and result_count 5, cell (2,1) is
        // left unset.
        for (int i = 0; i < r; i++)
        {
            for (int j = 0; j < c; j++)
            {
                result_array[i, j] = RC[p++];
                // Stops as soon as every requested value is placed, so p never reads past the end
                // of RC.
                if (p == result_count) return result_array;
            }
        }
        return result_array;
    }

    // it should return the name of the function that should appear in the user interface
    string IFunction.GetName(CultureInfo culture)
    {
        return functionName;
    }


    private string functionName = "LantarioStudentFit";

}
