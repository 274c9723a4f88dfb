/*
 * Exposes a spreadsheet function that checks its cell arguments and passes them to the native
 * routine LantarioInvHypergeoProb_Core in ModelRisk_CoreForLIB.dll. Evaluate reads a
 * one-dimensional array x and three required numbers s, D and M. It then reads an optional
 * cumulative flag and, when more arguments follow, bounds and shift settings built by
 * CDistrExtendedParams. The core writes its value through an out parameter and signals failure
 * with a zero return byte; the message it left in the static error_buffer then becomes the
 * returned text.
 */
using DevExpress.Docs;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra 
{
	public class LantarioInvHypergeoProb : ICustomFunction 
	{
		private readonly ParameterInfo[] functionParameters;
		private string functionName = "LantarioInvHypergeoProb";
		/// <summary>
		/// Static, so one buffer serves every instance and every call; the core writes its failure
		/// text here and Utils.ReturnErrorStr turns it into the returned string.
		/// </summary>
		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		/// <summary>
		/// Count of leading arguments (x, s, D, M); the argument at this index is the cumulative
		/// flag and any after it are read by CDistrExtendedParams.
		/// </summary>
		public static int BaseParametersCount = 4;
		
		public LantarioInvHypergeoProb() 
		{
			// Seven slots: the array x, three required numbers and three optional ones;
			// ConvertEmptyValueToZero is false everywhere, so an empty cell reaches the coercion
			// helpers as empty rather than as 0.
			functionParameters = new ParameterInfo[] {
				new ParameterInfo(ParameterType.Array, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
			};
		}
		
		public string Name  {
			get { return functionName; }
		}
		
		
		[DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioInvHypergeoProb_Core",CharSet = CharSet.Unicode)]
		public static extern byte LantarioInvHypergeoProb_Core(out double rc,double[] x, int x_count,double s, double D, double M, int[] pCumulative = null, int[] pBoundsMode = null,
				double[] pMin = null, double[] pMax = null , double[] pShiftValue  = null, byte[] error_bufer = null);
				
		ParameterInfo[] IFunction.Parameters => functionParameters;

		ParameterType IFunction.ReturnType => ParameterType.Number;

		bool IFunction.Volatile => false;

		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) 
		{
			double[] x = null;
			int x_count;

			// A failure here returns text instead of a number, so the cell shows the message; the
			// same holds for each check below, and the first failing argument ends evaluation.
			if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
			{
			    return "Error: x is not valid";
			}
			
			double s = 0.0; if (!Utils.coerce_to_double(parameters[1], ref s)) return "Error: s is not valid";
			double D = 0.0; if (!Utils.coerce_to_double(parameters[2], ref D)) return "Error: D is not valid";
			double M = 0.0; if (!Utils.coerce_to_double(parameters[3], ref M)) return "Error: M is not valid";
			
			bool bCumulative = false;
			CDistrExtendedParams ExtParams = null;

			// Four arguments leave the flag false and use no bounds; five read only the flag; six
			// or seven also build the extended parameters.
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

            
            // The core takes the flag by pointer, so it is wrapped in a one-element array holding
            // 1 or 0.
            int[] pCumulative = new int[] { bCumulative ? 1 : 0 };

            byte rc = 0;
			double result = 0;

			if (ExtParams == null)
			{

				rc = LantarioInvHypergeoProb_Core(out result, x, x_count, s, D, M, pCumulative, null, null, null, null, error_buffer);
			}
			else {
				// The shift array is passed only when UseShiftValue is set; otherwise the core
				// gets null for it.
				rc = LantarioInvHypergeoProb_Core(out result, x, x_count, s, D, M, pCumulative, ExtParams.pBoundsMode, ExtParams.pMin, ExtParams.pMax, ExtParams.UseShiftValue ? ExtParams.pShift : null, error_buffer);
				ExtParams = null;
			}

			if (rc == 0) //some error
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            return result;
			
		}

		/// <summary>
		/// The same name is returned for every culture.
		/// </summary>
		string IFunction.GetName(CultureInfo culture) {
			return functionName;
		}
	}
}
