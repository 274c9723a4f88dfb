/*
 * Serves a worksheet function built from three value and probability pairs by passing them to a
 * native routine, returning either a single number or a grid of numbers. Evaluate validates the
 * six required arguments in order and then reads an optional U. Any arguments beyond U are wrapped
 * in CDistrExtendedParams, which may refuse the bounds or supply a static value that skips the
 * native routine. The output cell count from Utils.GetOutputCellsCount decides between the scalar
 * and array entry points. Failures from either entry point are reported through a static error
 * buffer shared by all evaluations of the class.
 */
namespace CyvaTra;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

public class LantarioLognormalAlt6U : ICustomFunction {

    #region Implementation
    /// <summary>
    /// The status is returned as a byte and the value is returned through rc; Evaluate reads a
    /// status of zero as failure and then reads error_bufer.
    /// </summary>
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
    public static extern byte LantarioLognormalAlt6_Core(out double rc, double value1, double probability1, double value2, double probability2, double value3, double probability3, ref double U, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, int idTwister =  - 1, byte[]? error_bufer = null);

    /// <summary>
    /// Writes rc_len results into the caller-allocated rc; Evaluate sizes rc to the output cell
    /// count.
    /// </summary>
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
    public static extern byte LantarioLognormalAlt6Array_Core(double[] rc, int rc_len, double value1, double probability1, double value2, double probability2, double value3, double probability3, ref double U, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, int idTwister = -1, byte[]? error_bufer = null);

    #endregion Implementation


	/// <summary>
	/// This buffer is static, so every evaluation of this class writes native error text into the
	/// same array.
	/// </summary>
	static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
	/// <summary>
	/// Six required arguments come before U, so U is parameters[6] and extended parameters begin
	/// after it.
	/// </summary>
	public static int BaseParametersCount = 6;

	public LantarioLognormalAlt6U()
	{
		// There are eleven slots: six required distribution arguments, the U slot at index 6
		// marked Required, and four optional trailing slots; empty cells are not converted to
		// zero.
		functionParameters = new ParameterInfo[] {
												  new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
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
    string functionName = "LantarioLognormalAlt6U";
    public string Name { get { return functionName; } }

    ParameterInfo[] IFunction.Parameters{
        get { return functionParameters; }
    }


    ParameterType IFunction.ReturnType {
        get{ return ParameterType.Value; }
    }

    /// <summary>
    /// False lets the spreadsheet skip recalculation unless an argument changes.
    /// </summary>
    bool IFunction.Volatile {
        get { return false;	}
    }


   ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
   {
		// required params
		 CDistrExtendedParams? extended_params_input = null; 
		 double value1_input = 0;
		 // Arguments are coerced in order, and the first failure returns an error naming that
		 // argument, so later arguments are never examined.
		 if(!Utils.coerce_to_double(parameters[0], ref value1_input)) return "Error: value1 is not valid";
		 double probability1_input = 0;
		 if(!Utils.coerce_to_double(parameters[1], ref probability1_input)) return "Error: probability1 is not valid";
		 double value2_input = 0;
		 if(!Utils.coerce_to_double(parameters[2], ref value2_input)) return "Error: value2 is not valid";
		 double probability2_input = 0;
		 if(!Utils.coerce_to_double(parameters[3], ref probability2_input)) return "Error: probability2 is not valid";
		 double value3_input = 0;
		 if(!Utils.coerce_to_double(parameters[4], ref value3_input)) return "Error: value3 is not valid";
		 double probability3_input = 0;
		 if(!Utils.coerce_to_double(parameters[5], ref probability3_input)) return "Error: probability3 is not valid";
		 // U stays at -1 unless parameters[6] exists, is not missing and coerces to a double.
		 double U_input = -1;
		 if(parameters.Count >= LantarioLognormalAlt6U.BaseParametersCount + 1)
		{
		  if(! Utils.param_is_missing( parameters[LantarioLognormalAlt6U.BaseParametersCount]))
		  {
			  if(!Utils.coerce_to_double(parameters[LantarioLognormalAlt6U.BaseParametersCount], ref U_input)) return "Error: U is not valid";
		  }
		   
		  // For example, eight arguments give a count of 8, which is greater than 7, so the
		  // extended parameters are parsed.
		  if(parameters.Count > LantarioLognormalAlt6U.BaseParametersCount + 1)	// extended parameters are present?
		  {
		      extended_params_input = new CDistrExtendedParams(parameters, LantarioLognormalAlt6U.BaseParametersCount, false);
			  // A failed bounds check returns the object's own Error text before any native call.
			  if(! extended_params_input.ReflectDistribBounds()) return extended_params_input.Error;
			  if(extended_params_input.IsAllowedFixedTwister()) if(extended_params_input.IsStaticValue()) return extended_params_input.GetStaticValue();
		  }
		}
	
 
        int x_count =  1;
        int y_count =  1;
        // check for array forced by the output cells count
        int output_array_cells_count = Utils.GetOutputCellsCount(out x_count, out  y_count, ref context); 
		
        byte proc_success =  0;
        // A single output cell calls the scalar entry point; any larger count allocates one array
        // slot per cell and calls the array entry point.
        if(output_array_cells_count == 1)
		{   // call distribution like usual
			double retVal = 0.0;
            if(extended_params_input == null)
            {             
			    proc_success = LantarioLognormalAlt6_Core(out retVal, value1_input, probability1_input, value2_input, probability2_input, value3_input, probability3_input, ref U_input, null, null, null, null, -1, error_buffer);
            }
            else
            {
			    // pShift is forwarded only when UseShiftValue is set; otherwise that argument is
			    // null, as in the call without extended parameters.
			    proc_success = LantarioLognormalAlt6_Core(out retVal, value1_input, probability1_input, value2_input, probability2_input, value3_input, probability3_input, ref U_input, extended_params_input.pBoundsMode, extended_params_input.pMin, extended_params_input.pMax, extended_params_input.UseShiftValue ? extended_params_input.pShift : null, -1, error_buffer );

                extended_params_input = null;
            }

			if(proc_success == 0) return  Utils.ReturnErrorStr(ref error_buffer);
            else
            {
            // Scalar results equal to double.MaxValue or double.MinValue become the positive or
            // negative infinity marker; other infinite values become INFINITE_ALL.
            if(retVal == double.MaxValue) return Utils.INFINITE_POSITIVE;
			else if(retVal == double.MinValue) return Utils.INFINITE_NEGATIVE;
			else if(Utils.is_infinity(retVal)) return Utils.INFINITE_ALL;
			else return retVal;
            }
		}
		else
		{
			// The array length and rc_len are the same count, so the native call has exactly one
			// slot for each output cell.
			double[] RetValArray = new double[output_array_cells_count];
            if(extended_params_input == null)
            {         
			proc_success = LantarioLognormalAlt6Array_Core(RetValArray, output_array_cells_count, value1_input, probability1_input, value2_input, probability2_input, value3_input, probability3_input, ref U_input, null, null, null, null, -1, error_buffer);
            }
            else
            {
			proc_success = LantarioLognormalAlt6Array_Core(RetValArray, output_array_cells_count, value1_input, probability1_input, value2_input, probability2_input, value3_input, probability3_input, 
            ref U_input,  
            extended_params_input.pBoundsMode, 
            extended_params_input.pMin, 
            extended_params_input.pMax, 
            extended_params_input.UseShiftValue ? extended_params_input.pShift : null,
            -1, error_buffer
            );
            extended_params_input = null;
            }

			if(proc_success == 0)  return Utils.ReturnErrorStr(ref error_buffer);
			else
			{
				// The flat array is copied into an x_count by y_count grid with y varying fastest,
				// and each value passes through Utils.return_distrib_value.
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
    /// The name is the same for every culture.
    /// </summary>
    string IFunction.GetName(CultureInfo culture) {
        return functionName;
    }
	
}		
