/*
 * Backs a worksheet function taking two value and probability pairs plus a minimum by delegating
 * the computation to a native routine, and returns one value or a block of values. Evaluate
 * coerces the five required arguments, then optionally a U value at index 5. When more arguments
 * follow U, it builds CDistrExtendedParams, which can fail its bounds check or provide a static
 * value that is returned without any native call. The number of output cells then selects the
 * scalar or array native entry point. A zero status from either one is turned into an error
 * through the class's shared static buffer.
 */
namespace CyvaTra;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

public class LantarioLognormalAltU : ICustomFunction {
   #region Implementation
    /// <summary>
    /// Evaluate treats a return of zero as failure; on success the value is in rc, and the optional
    /// arrays stay null unless extended parameters were supplied.
    /// </summary>
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
    public static extern byte LantarioLognormalAlt_Core(out double rc, double value1, double probability1, double value2, double probability2, double minimum, ref double U, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, int idTwister = -1, byte[]? error_bufer = null);   

    /// <summary>
    /// This variant fills the first rc_len entries of rc, one per output cell, in a single call.
    /// </summary>
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
    public static extern byte LantarioLognormalAltArray_Core(double[] rc, int rc_len, double value1, double probability1, double value2, double probability2, double minimum, ref double U, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, int idTwister =  - 1, byte[]? error_bufer = null);
   #endregion Implementation
	/// <summary>
	/// Static and shared by all evaluations of this class, this buffer is both the native error
	/// target and the input to Utils.ReturnErrorStr.
	/// </summary>
	static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
	/// <summary>
	/// Five required arguments precede U, so U is read from parameters[5] and anything past index 5
	/// counts as extended parameters.
	/// </summary>
	public static int BaseParametersCount = 5;
	public LantarioLognormalAltU()
	{
		// There are ten slots: five required arguments, the U slot declared Required at index 5,
		// and four optional slots; ConvertEmptyValueToZero is false so missing cells can be
		// detected instead of read as 0.
		functionParameters = new ParameterInfo[] {
												  new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
												  new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
												  new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, 
												  new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, 
												  new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, 
												  new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
												  new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
												  new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
												  new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
												  new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
											   };
	
	
	 }
	
	readonly ParameterInfo[] functionParameters;
    string functionName = "LantarioLognormalAltU";
    public string Name { get { return functionName; } }

    ParameterInfo[] IFunction.Parameters{
        get { return functionParameters; }
    }


    ParameterType IFunction.ReturnType {
        get{ return ParameterType.Value; }
    }

    /// <summary>
    /// False means the function is recalculated only when its inputs change.
    /// </summary>
    bool IFunction.Volatile {
        get { return false;	}
    }


   ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
   {
		 // required params
		 CDistrExtendedParams? extended_params_input = null; 
		 double value1_input = 0;
		 if(!Utils.coerce_to_double(parameters[0], ref value1_input)) return "Error: value1 is not valid";
		 double probability1_input = 0;
		 if(!Utils.coerce_to_double(parameters[1], ref probability1_input)) return "Error: probability1 is not valid";
		 double value2_input = 0;
		 if(!Utils.coerce_to_double(parameters[2], ref value2_input)) return "Error: value2 is not valid";
		 double probability2_input = 0;
		 if(!Utils.coerce_to_double(parameters[3], ref probability2_input)) return "Error: probability2 is not valid";
		 double minimum_input = 0;
		 // minimum is the last required argument; if it fails to coerce, evaluation stops with an
		 // error naming it.
		 if(!Utils.coerce_to_double(parameters[4], ref minimum_input)) return "Error: minimum is not valid";
		 // Without a usable U argument, -1 is passed to the native call.
		 double U_input = -1;
		 if(parameters.Count >= LantarioLognormalAltU.BaseParametersCount + 1)
		{
		  if(! Utils.param_is_missing( parameters[LantarioLognormalAltU.BaseParametersCount]))
		  {
			  if(!Utils.coerce_to_double(parameters[LantarioLognormalAltU.BaseParametersCount], ref U_input)) return "Error: U is not valid";
		  }
		   
		  if(parameters.Count > LantarioLognormalAltU.BaseParametersCount + 1)	// extended parameters are present?
		  {
		      // The constructor receives the full argument list and the base count 5, so the
		      // extended arguments are located relative to U.
		      extended_params_input = new CDistrExtendedParams(parameters, LantarioLognormalAltU.BaseParametersCount, false);
			  if(! extended_params_input.ReflectDistribBounds()) return extended_params_input.Error;
			  // The static-value shortcut applies only when the fixed twister is allowed;
			  // otherwise evaluation continues to the native call.
			  if(extended_params_input.IsAllowedFixedTwister()) if(extended_params_input.IsStaticValue()) return extended_params_input.GetStaticValue();
		  }
		}
	
 
        int x_count =  1;
        int y_count =  1;
        // check for array forced by the output cells count
        int output_array_cells_count = Utils.GetOutputCellsCount(out x_count, out  y_count, ref context); 
		
        byte proc_success =  0;
        // An output cell count of 1 means a single cell; any other count goes to the array path,
        // sized to that count.
        if(output_array_cells_count == 1)
		{   // call distribution like usual
			double retVal = 0.0;
            if(extended_params_input == null)
            {        
			    proc_success = LantarioLognormalAlt_Core(out retVal, value1_input, probability1_input, value2_input, probability2_input,	minimum_input, ref U_input, null, null, null, null, -1, error_buffer);
            }
			else
			{
			    // The shift array reaches the native call only when UseShiftValue is true; the
			    // bounds mode, min and max arrays are always forwarded here.
			    proc_success = LantarioLognormalAlt_Core(out retVal, value1_input, probability1_input, value2_input, probability2_input,	minimum_input, ref U_input, extended_params_input.pBoundsMode, extended_params_input.pMin, extended_params_input.pMax, extended_params_input.UseShiftValue ? extended_params_input.pShift : null, -1, error_buffer);
                extended_params_input = null;
            }

			if(proc_success == 0) return  Utils.ReturnErrorStr(ref error_buffer);
            else
            {
            // The exact sentinels double.MaxValue and double.MinValue are tested before the
            // general infinity check, so they map to the signed infinity markers rather than
            // INFINITE_ALL.
            if(retVal == double.MaxValue) return Utils.INFINITE_POSITIVE;
			else if(retVal == double.MinValue) return Utils.INFINITE_NEGATIVE;
			else if(Utils.is_infinity(retVal)) return Utils.INFINITE_ALL;
			else return retVal;
            }
		}
		else
		{
			// One slot is allocated per output cell, and the same count is passed as rc_len.
			double[] RetValArray = new double[output_array_cells_count];
            if(extended_params_input == null)
            {     
			    proc_success = LantarioLognormalAltArray_Core(RetValArray, output_array_cells_count, value1_input, probability1_input, value2_input, probability2_input, minimum_input, ref U_input, null, null, null, null, -1, error_buffer);
            }
            else
            {
			    proc_success = LantarioLognormalAltArray_Core(RetValArray, output_array_cells_count, value1_input, probability1_input, value2_input, probability2_input, minimum_input, ref U_input,
                extended_params_input.pBoundsMode,  
                extended_params_input.pMin, 
                extended_params_input.pMax,
                extended_params_input.UseShiftValue ? extended_params_input.pShift : null,
                -1, error_buffer);	// fixed_twister
                extended_params_input = null;
            }                

			if(proc_success == 0)  return Utils.ReturnErrorStr(ref error_buffer);
			else
			{
				// local_index walks the flat array once; with x_count 3 and y_count 1,
				// result[0,0], result[1,0] and result[2,0] take RetValArray[0], [1] and [2].
				CellValue[,] result = new CellValue[x_count, y_count];
				uint local_index = 0;
				for(int x=0; x < x_count; ++x)
				{
				 for(int y=0; y < y_count; ++y) result[x,y] = Utils.return_distrib_value(RetValArray[local_index++]);
				}
				return result;
			}
		}
                          
   }

    /// <summary>
    /// culture is not used, and the fixed functionName is returned.
    /// </summary>
    string IFunction.GetName(CultureInfo culture) {
        return functionName;
    }

}		
