/*
 * Turns a worksheet formula with Mean, High and p arguments into a call to a native routine, and
 * returns either one value or a block of values. Evaluate coerces the three required arguments and
 * optionally reads U. When still more arguments follow, it builds an extended-parameter object
 * that can reject the bounds or end evaluation early with a static value. It then asks how many
 * output cells the formula spans: one cell uses the scalar native entry point, and several cells
 * use the array entry point. A zero status from either call turns the class-wide error buffer into
 * the returned error.
 */
namespace CyvaTra;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

public class LantarioLognormalAlt3U : ICustomFunction {

    #region Implementation
    /// <summary>
    /// The result comes back through rc and the byte return is the status, which Evaluate treats as
    /// failure when zero; the four optional arrays default to null.
    /// </summary>
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
    public static extern byte LantarioLognormalAlt3_Core(out double rc, double Mean, double High, double p, ref double U, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, int idTwister = -1, byte[]? error_bufer = null);

    /// <summary>
    /// Fills rc with rc_len values in one native call, with the same arguments and status rule as
    /// the scalar entry.
    /// </summary>
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
	public static extern byte LantarioLognormalAlt3Array_Core(double[] rc, int rc_len, double Mean, double High, double p, ref double U, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, int idTwister =  - 1, byte[]? error_bufer = null);
    #endregion Implementation


	/// <summary>
	/// One buffer is shared by every evaluation of this class; it is passed to each native call and
	/// read by Utils.ReturnErrorStr after a failure.
	/// </summary>
	static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
	/// <summary>
	/// With 3, U sits at parameters[3], and any argument past index 3 makes Evaluate build
	/// CDistrExtendedParams.
	/// </summary>
	public static int BaseParametersCount = 3;
	public LantarioLognormalAlt3U()
	{
		// There are eight slots: three distribution arguments, the U slot declared Required, and
		// four optional ones; ConvertEmptyValueToZero is false so an empty cell is not read as 0.
		functionParameters = new ParameterInfo[] {
												  new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
												  new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
												  new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, 
												  new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) {ConvertEmptyValueToZero = false},
												  new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
												  new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
												  new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
												  new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
											   };
	 }

    readonly ParameterInfo[] functionParameters;
    string functionName = "LantarioLognormalAlt3U";
    public string Name { get { return functionName; } }

    ParameterInfo[] IFunction.Parameters{
        get { return functionParameters; }
    }


    ParameterType IFunction.ReturnType {
        get{ return ParameterType.Value; }
    }

    /// <summary>
    /// True makes the spreadsheet recalculate this function on every recalculation, not only when
    /// its arguments change.
    /// </summary>
    bool IFunction.Volatile {
        get { return true;	}
    }


   ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
   {
	  // required params
	  CDistrExtendedParams? extended_params_input = null; 
	  double Mean_input = 0;
	  // The first required argument that fails to coerce ends evaluation with an error string
	  // naming it.
	  if(!Utils.coerce_to_double(parameters[0], ref Mean_input)) return "Error: Mean is not valid";
	  double XHigh_input = 0;
	  if(!Utils.coerce_to_double(parameters[1], ref XHigh_input)) return "Error: XHigh is not valid";
	  double p_input = 0;
	  if(!Utils.coerce_to_double(parameters[2], ref p_input)) return "Error: p is not valid";
	  // -1 is what the native call receives when U is absent or missing.
	  double U_input = -1;
	  if(parameters.Count >= LantarioLognormalAlt3U.BaseParametersCount + 1)
		{
		  if(! Utils.param_is_missing( parameters[LantarioLognormalAlt3U.BaseParametersCount]))
		  {
			  if(!Utils.coerce_to_double(parameters[LantarioLognormalAlt3U.BaseParametersCount], ref U_input)) return "Error: U is not valid";
		  }
		   
		  if(parameters.Count > LantarioLognormalAlt3U.BaseParametersCount + 1)	// extended parameters are present?
		  {
			  extended_params_input = new CDistrExtendedParams(parameters, LantarioLognormalAlt3U.BaseParametersCount, false);
			  if(! extended_params_input.ReflectDistribBounds()) return extended_params_input.Error;
			  // A static value allowed with a fixed twister is returned at once, and no native
			  // call is made.
			  if(extended_params_input.IsAllowedFixedTwister()) if(extended_params_input.IsStaticValue()) return extended_params_input.GetStaticValue();
		  }
		}
	
      
        int x_count =  1;
        int y_count =  1;
        // check for array forced by the output cells count
        int output_array_cells_count = Utils.GetOutputCellsCount(out x_count, out  y_count, ref context); 
		
        byte proc_success =  0;
        // Only an output cell count of exactly 1 takes the scalar path.
        if(output_array_cells_count == 1)
		{   // call distribution like usual
			double retVal = 0.0;
            if(extended_params_input == null)
            {        
			proc_success = LantarioLognormalAlt3_Core(out retVal, Mean_input,	XHigh_input, p_input,	ref U_input, null, null, null, null, -1, error_buffer);
            }
			else
			{
			proc_success = LantarioLognormalAlt3_Core(out retVal, Mean_input,	XHigh_input, p_input,	ref U_input, extended_params_input.pBoundsMode, extended_params_input.pMin, extended_params_input.pMax, extended_params_input.UseShiftValue ? extended_params_input.pShift : null, -1, error_buffer );
            extended_params_input = null;
            }

			if(proc_success == 0) return  Utils.ReturnErrorStr(ref error_buffer);
            else
            {
            // double.MaxValue and double.MinValue are checked before Utils.is_infinity, so those
            // exact values map to INFINITE_POSITIVE and INFINITE_NEGATIVE instead of INFINITE_ALL.
            if(retVal == double.MaxValue) return Utils.INFINITE_POSITIVE;
			else if(retVal == double.MinValue) return Utils.INFINITE_NEGATIVE;
			else if(Utils.is_infinity(retVal)) return Utils.INFINITE_ALL;
			else return retVal;
            }
		}
		else
		{
			double[] RetValArray = new double[output_array_cells_count];
            if(extended_params_input == null)
            {     
			    proc_success = LantarioLognormalAlt3Array_Core(RetValArray, output_array_cells_count, Mean_input, XHigh_input, p_input, ref U_input, null, null, null, null, -1, error_buffer);
            }
            else
            {
			    proc_success = LantarioLognormalAlt3Array_Core(RetValArray, output_array_cells_count, Mean_input, XHigh_input, p_input, ref U_input, extended_params_input.pBoundsMode, extended_params_input.pMin, extended_params_input.pMax, extended_params_input.UseShiftValue ? extended_params_input.pShift : null,
                    -1, error_buffer);	// fixed_twister
                extended_params_input = null;
            }               

			if(proc_success == 0)  return Utils.ReturnErrorStr(ref error_buffer);
			else
			{
				// y varies fastest: with x_count 2 and y_count 3, result[0,0..2] takes
				// RetValArray[0..2] and result[1,0..2] takes RetValArray[3..5].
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
    /// culture is ignored, so every culture gets the same name.
    /// </summary>
    string IFunction.GetName(CultureInfo culture) {
        return functionName;
    }
}		
