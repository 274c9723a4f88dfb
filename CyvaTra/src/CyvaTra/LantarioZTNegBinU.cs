using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;
using System.Globalization;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that returns a zero-truncated negative binomial sample or percentile
    /// from s and p, in one cell or across a whole array range.
    /// </summary>
    public class LantarioZTNegBinU : ICustomFunction
    {
	/// <summary>
	/// One error buffer shared by every call of this class, so a call that runs at the same time
	/// can overwrite the message before it is read.
	/// </summary>
	private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];	
	/// <summary>
	/// This is the index of U in the argument list: s and p take positions 0 and 1, so the bound
	/// mode is at 3.
	/// </summary>
	public static int BaseParametersCount = 2;
	readonly ParameterInfo[] functionParameters;
	string functionName = "LantarioZTNegBinU";

	//constructor
	public LantarioZTNegBinU() {
	    functionParameters = new ParameterInfo[] {
		new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },	//s		
		new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },	//p		
		new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },	//U					
		new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },	//pBoundsMode
		new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
		new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
		new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }			
	    };
	}	

	public string Name { get { return functionName; } }

	#region IFunction Members
	ParameterInfo[] IFunction.Parameters {
	    get {
		return functionParameters;
	    }
	}

	ParameterType IFunction.ReturnType {
	    get {
		return ParameterType.Number;
	    }
	}

	bool IFunction.Volatile {
	    get {
		return false;
	    }
	}	
	
	/// <summary>
	/// Checks s, p and U, may return a fixed value early, then calls the native core once for a
	/// single cell or once for the whole array.
	/// </summary>
	ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {
	    //values reflected from the Excel plugin
	    CDistrExtendedParams modeParams = null;

	    //first mandatory parameter must be a double
	    double dTmp = 0;
	    if (Utils.coerce_to_double(parameters[0], ref dTmp) == false)
	    {
	        return "Error: s is not valid";
	    }
	    double s = dTmp;

	    //second mandatory parameter must be a double
	    if (Utils.coerce_to_double(parameters[1], ref dTmp) == false)
	    {
	        return "Error: p is not valid";
	    }
	    double p = dTmp;

	    //third parameter is 'U' (optional), fourth parameter is 'u' optional, and might be missing, if all variables are fixed
	    double U = -1;
	    // The list can be shorter than the declared parameters, so the Count is checked before
	    // index 2 is read.
	    if (parameters.Count >= BaseParametersCount + 1) //need to check the the 3rd parameter of this function [U]
	    {
		if(Utils.param_is_missing(parameters[BaseParametersCount]) == false) //if 'U' is missing, then it's OK
		{		    
		    //First optional param is a double (can be missing, though)
		    if(Utils.coerce_to_double(parameters[BaseParametersCount], ref U) == false)
		    {
			return "Error: U is not valid";
		    }
		}
	    }

	    // The extended parameters object is only built when at least one optional argument follows
	    // U.
	    if (parameters.Count > BaseParametersCount + 1)
	    {
		//another set of optional params are passed too (generalized distribution)
		//parameters[3] -> is the bound mode
		//doubles are bound min and max, plus shift
		modeParams = new CDistrExtendedParams(parameters, BaseParametersCount, false); //false no truncation

		if(modeParams.ReflectDistribBounds() == false)
		    return modeParams.Error;

		// A fixed result is only returned early when the generator may be fixed. Then the native
		// core is never called.
		if(modeParams.IsAllowedFixedTwister()) //no 'U' parameter? might be a fixed value we can calc. and return
		    if(modeParams.IsStaticValue())
			return modeParams.GetStaticValue();
	    }
	    
	    //how many cells we need to output
	    int rows = 1, columns = 1;
	    int cellsCount = Utils.GetOutputCellsCount(out rows, out columns, ref context);

	    if (cellsCount == 1)
	    {
		//just 1 cell value
		double dRes = 0;

		byte status = 0;

		//try to call the core code
		if (modeParams == null)
		{
		    // A status of 0 means failure. The text is then left in error_buffer, which must stay
		    // 400 bytes to match what the core expects.
		    status = LantarioZTNegBin_Core(out dRes, s, p, ref U, null, null, null, null, -1, error_buffer);                    
		}
		else
		{
		    status = LantarioZTNegBin_Core(out dRes, s, p, ref U, modeParams.pBoundsMode, modeParams.pMin, modeParams.pMax, modeParams.UseShiftValue ? modeParams.pShift : null, -1, error_buffer);
		    modeParams = null; //remove it from the session, no longer required
		}

		//core code failed?
		if (status == 0)
		{
		    return Utils.ReturnErrorStr(ref error_buffer);
		}

		//values out of [0,1]? return the nearest bound		
		if (dRes == double.MaxValue)
		    return Utils.INFINITE_POSITIVE;
		else if (dRes == double.MinValue)
		    return Utils.INFINITE_NEGATIVE;
		else if (Utils.is_infinity(dRes))
		    return Utils.INFINITE_ALL;
		else //normal value
		    return dRes;
	    }

	    //more cell values to output
	    double[] arrResults = new double[cellsCount];

	    byte status2 = 0;

	    //try to call the core code
	    if (modeParams == null)
	    {
		status2 = LantarioZTNegBinArray_Core(arrResults, cellsCount, s, p, ref U, null, null, null, null, -1, error_buffer);		
	    }
	    else
	    {
		status2 = LantarioZTNegBinArray_Core(arrResults, cellsCount, s, p, ref U, modeParams.pBoundsMode, modeParams.pMin, modeParams.pMax, modeParams.UseShiftValue ? modeParams.pShift : null, -1, error_buffer);
		modeParams = null; //remove it from the session, no longer required
	    }

	    //something failed
	    if (status2 == 0)
	    {
		//ok, lets provide a status string
		return Utils.ReturnErrorStr(ref error_buffer);
	    }

	    //OK
	    CellValue[,] out_arr = new CellValue[rows, columns];
	    // The results are filled in row-major order, so index = rr*columns + cc.
	    int index = 0;
	    for (int rr = 0; rr < rows; rr++)
		for (int cc = 0; cc < columns; cc++)
		    out_arr[rr, cc] = Utils.return_distrib_value(arrResults[index++]);

	    //return the generated array
	    return out_arr;	    
	}

	string IFunction.GetName(CultureInfo culture) {
	    return functionName;
	}
	#endregion

	//add the typedef to per-call the Distrib core function
	[DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioZTNegBin_Core", CharSet = CharSet.Unicode)]
	public static extern byte LantarioZTNegBin_Core(out double rc,
	                            double s,
					double p,
							    ref double U,
							    //extended options
							    int[] pBoundsMode = null,
							    double[] pMin = null,
							    double[] pMax = null,
							    double[] pShiftValue = null,
							    //generator options
							    int idTwister = -1,
							    //error buffer
							    byte[] error_bufer = null);

	[DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioZTNegBinArray_Core", CharSet = CharSet.Unicode)]
	public static extern byte LantarioZTNegBinArray_Core(double[] rc,
			int rc_len,
			double s,
	                double p,
			ref double U,
			//Extended options
			int[] pBoundsMode = null,
			double[] pMin = null,
			double[] pMax = null,
			double[] pShiftValue = null,
			//generator options
			int idTwister = -1,
			//error buffer
			byte[] error_bufer = null);
    }
}
