/*
 * Exposes a spreadsheet function that checks its cell arguments and calls the native routine
 * LantarioKernelCUProb_Core in ModelRisk_CoreForLIB.dll. Evaluate reads a one-dimensional array x
 * and one required number, Data. It then reads an optional cumulative flag, and any later
 * arguments become bounds and shift settings through CDistrExtendedParams. The core returns its
 * value through an out parameter; a zero return byte means failure, and the text it wrote into the
 * static error_buffer is then returned.
 */
using DevExpress.Docs;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra 
{
	public class LantarioKernelCUProb : ICustomFunction 
	{
		private readonly ParameterInfo[] functionParameters;
		private string functionName = "LantarioKernelCUProb";
		/// <summary>
		/// One buffer for all instances and calls, since it is static; it holds the core's failure
		/// text.
		/// </summary>
		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
	    /// <summary>
	    /// Two leading arguments (x and Data); index 2 holds the cumulative flag and indices 3 and
	    /// 4 feed CDistrExtendedParams.
	    /// </summary>
	    public static int BaseParametersCount = 2;

		public LantarioKernelCUProb() 
		{
			// Five slots: x, the required Data value and three optional numbers, none of which
			// turns an empty cell into 0.
			functionParameters = new ParameterInfo[] {
				new ParameterInfo(ParameterType.Array, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
			};
		}
		public string Name  {
			get { return functionName; }
		}


		[DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioKernelCUProb_Core",CharSet = CharSet.Unicode)]
		public static extern byte LantarioKernelCUProb_Core(out double rc,double[] x, int x_count, double Data, int[] pCumulative = null, int[] pBoundsMode = null,
				double[] pMin = null, double[] pMax = null , double[] pShiftValue  = null, byte[] error_bufer = null);
				
		ParameterInfo[] IFunction.Parameters => functionParameters;

		ParameterType IFunction.ReturnType => ParameterType.Number;

		bool IFunction.Volatile => false;

		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) 
		{
			double[] x = null;
			int x_count;

			// A failure returns a message string shown in the cell in place of a number.
			if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
			{
			    return "Error: x is not valid";
			}
			
			double Data = 0.0; if (!Utils.coerce_to_double(parameters[1], ref Data)) return "Error: Data is not valid";
			
			bool bCumulative = false;
			CDistrExtendedParams ExtParams = null;

			// Two arguments skip this block; three read only the flag; four or five also parse
			// bounds, returning ExtParams.Error if ReflectDistribBounds fails.
			if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative)) return "Error: Cumulative is not valid";

                if (parameters.Count > (BaseParametersCount + 1))
                {
                 
                    ExtParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!ExtParams.ReflectDistribBounds())
                        return ExtParams.Error;
                }
            }

            
            // The core reads the flag through a pointer, so it is passed as a one-element array of
            // 1 or 0.
            int[] pCumulative = new int[] { bCumulative ? 1 : 0 };

            byte rc = 0;
			double result = 0;

			if (ExtParams == null)
			{

				rc = LantarioKernelCUProb_Core(out result, x, x_count, Data, pCumulative, null, null, null, null, error_buffer);
			}
			else {
				// The shift is passed only when UseShiftValue is set, and null otherwise.
				rc = LantarioKernelCUProb_Core(out result, x, x_count, Data, pCumulative, ExtParams.pBoundsMode, ExtParams.pMin, ExtParams.pMax, ExtParams.UseShiftValue ? ExtParams.pShift : null, error_buffer);
				ExtParams = null;
			}

			if (rc == 0) //some error
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            return result;
			
		}

		string IFunction.GetName(CultureInfo culture) {
			return functionName;
		}
	}
}
