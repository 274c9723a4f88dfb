/*
 * Computes a Bradford-distribution probability from theta, minimum and maximum, as a DevExpress
 * spreadsheet function that delegates the computation to a native routine. Evaluate converts x
 * into a double array and coerces the three required numbers, returning an error string on the
 * first failure. It then reads an optional cumulative flag and, if further arguments exist, bound
 * settings through CDistrExtendedParams. One native call follows, with null bound arrays when
 * those settings are absent. Its status byte picks between the numeric result and a message from a
 * static buffer shared across instances.
 */
using System;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;

using System.Runtime.InteropServices;			//dll 

using System.Runtime.CompilerServices;


namespace CyvaTra
{
    /// <summary>
    /// Returns the probability of a given Bradford distribution with subjectively estimated
    /// theta, minimum and maximum.
    /// Can be whole array.
    /// </summary>
    public class LantarioBradfordProb
	: ICustomFunction
	{
        /// <summary>
        /// The routine returns a status byte, zero meaning failure, and places the result in rc. On
        /// failure it writes a message into error_bufer, which Utils.ReturnErrorStr later reads.
        /// The pointer-style optional arrays may be null.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioBradfordProb_Core(out double rc, 
                                      [In] double[] x,
                                      [In] int x_count,
                                      [In] double theta, 
                                      [In] double minimum, 
                                      [In] double maximum, 
                                      [In] int[]    pCumulative = null,
                                      [In] int[]    pBoundsMode = null, 
                                      [In] double[] pMin = null, 
                                      [In] double[] pMax = null,
                                      [In] double[] pShiftValue = null,
                                      [In, Out] byte[]   error_bufer = null);

        /// <summary>
        /// This single static buffer is reused by every call, so a failure message is valid only
        /// until the next native call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// This counts x, theta, minimum and maximum. Index 4 therefore holds Cumulative, and 4 is
        /// the offset CDistrExtendedParams receives.
        /// </summary>
        public static int BaseParametersCount = 4;  // valid for all Subj Bradford functions

        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioBradfordProb";

        public LantarioBradfordProb() 
        {
            // The slots are array x, three required numbers and three optional ones. Empty cells
            // are not turned into zero, leaving the helpers to reject or accept them.
            this.functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },	// x
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },	// theta
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },	// minimum
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },	// maximum
                // 4 base parameters
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },	// Cumulative
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },	// Boundsmode
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },	// Min
		    };
        }

        #region IFunction Members:

        public string Name
		{
			get { return functionName; }
		}

		ParameterInfo[] IFunction.Parameters
        {
            get { return this.functionParameters; }
        }

		/// <summary>
		/// The function is declared numeric, but every validation or native failure returns text
		/// instead.
		/// </summary>
		ParameterType IFunction.ReturnType
		{
			get { return ParameterType.Number; }
		}

		bool IFunction.Volatile
		{
			get { return false; }
		}

		/// <summary>
		/// Arguments are read left to right and the method returns at the first failure, so the
		/// reported message always names the earliest bad argument.
		/// </summary>
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
            CDistrExtendedParams distrExtParams = null;

            double[] pX;
            int n_x;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out pX, out n_x))
            {
                return "Error: x is not valid";
            }
         
            // Each value starts at 0 and is overwritten through ref only when coercion succeeds.
            double pTheta = 0;
            if (!Utils.coerce_to_double(parameters[1], ref pTheta)) return "Error: theta is not valid";

            double pMinimum = 0;
            if (!Utils.coerce_to_double(parameters[2], ref pMinimum)) return "Error: minimum is not valid";

            double pMaximum = 0;
            if (!Utils.coerce_to_double(parameters[3], ref pMaximum)) return "Error: maximum is not valid";

            // optional arguments -----------
            bool pCumulative = false;       // Cumulative          - optional
            // With only four arguments, the flag stays false and distrExtParams stays null,
            // selecting the call without bounds.
            if(  parameters.Count >  BaseParametersCount )
            {
                    if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref pCumulative))          return "Error: Cumulative is not valid";

                    if (parameters.Count > BaseParametersCount + 1)
                    {
                        // Bound settings are parsed only from a sixth argument onward; if
                        // ReflectDistribBounds fails, its Error text is returned and the native
                        // routine is never reached.
                        distrExtParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                        if (!distrExtParams.ReflectDistribBounds()) return distrExtParams.Error;
                    }
            }

            // The native side takes the flag as a one-element int array: 1 when cumulative, 0
            // otherwise.
            int[]     pCumulative_j     = new int[] { pCumulative ? 1 : 0 };
       
            byte      ret_val    = 0;
            double    rc = 0;

            if (distrExtParams == null)
            {
                   ret_val = LantarioBradfordProb_Core(out rc, // result
                                          pX,      // x  double array	
                                          n_x,     // n			
                                          pTheta, // theta							
                                          pMinimum,	    // minimum
                                          pMaximum,	    // maximum                        
										  pCumulative_j,     // Cumulative
                                          null,              // BoundsMode
                                          null,              // Min
                                          null,              // Max
                                          null,              // shift
                                          error_buffer                       			
                                           );  
            }
            else
            {
                // This call differs from the unbounded one only in the bound arrays, and the shift
                // is null unless UseShiftValue is set.
                ret_val = LantarioBradfordProb_Core(out rc, // result
                                          pX,      // x  double array	
                                          n_x,     // n			
                                          pTheta, // theta										 
                                          pMinimum,	    // minimum
                                          pMaximum,	    // maximum                        
										  pCumulative_j,     // Cumulative
                                        distrExtParams.pBoundsMode,        	    // BoundsMode
                                        distrExtParams.pMin,                    // Min
                                        distrExtParams.pMax,                    // Max
                                        distrExtParams.UseShiftValue ? distrExtParams.pShift : null,       // shift
                                        error_buffer                       				
										);             
                distrExtParams = null;
            }

            // Zero means failure, so rc is discarded and the buffer's message is returned.
            if (ret_val == 0) 
			{
                   return Utils.ReturnErrorStr(ref error_buffer);
            }

            return rc;
		}
		string IFunction.GetName( System.Globalization.CultureInfo culture)
		{
			return functionName;
		}
		#endregion
	}
}
