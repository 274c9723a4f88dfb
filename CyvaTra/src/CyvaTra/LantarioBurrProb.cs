/*
 * Computes a Burr-distribution probability from parameters a, b, c and d, as a DevExpress
 * spreadsheet custom function whose math runs in a native routine. Evaluate builds a double array
 * from x and coerces the four parameters, stopping with a message at the first invalid one. It
 * then optionally reads a cumulative flag and, with more arguments, bound settings via
 * CDistrExtendedParams. A single native call follows, with bound arrays or nulls. The returned
 * status byte decides between the numeric result and an error string held in a static buffer
 * shared by every instance.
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
    /// Returns the probability of a given Burr distribution with subjectively estimated
    /// a, b, c and d parameters.
    /// Can be whole array.
    /// </summary>
    public class LantarioBurrProb
	: ICustomFunction
	{
        /// <summary>
        /// The routine receives x with its length and the four parameters in a, b, c, d order,
        /// matching Evaluate's argument order. It returns zero on failure, with a message in
        /// error_bufer, and otherwise writes the result into rc.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioBurrProb_Core(out double rc, 
                                      [In] double[] x,
                                      [In] int x_count,
                                      [In] double a, 
                                      [In] double b,                                       
                                      [In] double c, 
                                      [In] double d,  
                                      [In] int[]    pCumulative = null,
                                      [In] int[]    pBoundsMode = null, 
                                      [In] double[] pMin = null, 
                                      [In] double[] pMax = null,
                                      [In] double[] pShiftValue = null,
                                      [In, Out] byte[]   error_bufer = null);

        /// <summary>
        /// The class-wide buffer is rewritten by each native call, so a failure message is valid
        /// only until the next call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// This counts x plus a, b, c and d, so Cumulative is read at parameters[5]. The same 5 is
        /// the offset passed to CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 5;  // valid for all Subj Burr functions

        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioBurrProb";

        public LantarioBurrProb() 
        {
            // The slots are array x, four required numbers and three optional numbers. Empty cells
            // are kept empty rather than converted to zero, so coercion can reject them.
            this.functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },	// x
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },	// a
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },	// b
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },	// c
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },	// d
                // 5 base parameters
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },	// Cumulative
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },	// Boundsmode
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },	// Min
		    };
        }

        #region IFunction Members:

        /// <summary>
        /// This returns the same fixed text as GetName, so the function's name does not depend on
        /// culture.
        /// </summary>
        public string Name
		{
			get { return functionName; }
		}

		ParameterInfo[] IFunction.Parameters
        {
            get { return this.functionParameters; }
        }

		ParameterType IFunction.ReturnType
		{
			get { return ParameterType.Number; }
		}

		bool IFunction.Volatile
		{
			get { return false; }
		}

		/// <summary>
		/// Arguments are parsed left to right and the method returns at the first failure, so only
		/// the earliest invalid argument is reported.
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
         
            double pA = 0;
            if (!Utils.coerce_to_double(parameters[1], ref pA)) return "Error: a is not valid";

            double pB = 0;
            if (!Utils.coerce_to_double(parameters[2], ref pB)) return "Error: b is not valid";

            double pC = 0;
            if (!Utils.coerce_to_double(parameters[3], ref pC)) return "Error: c is not valid";

            double pD = 0;
            if (!Utils.coerce_to_double(parameters[4], ref pD)) return "Error: d is not valid";

            // optional arguments -----------
            bool pCumulative = false;       // Cumulative          - optional
            // With exactly five arguments Cumulative stays false and no bound object exists, so
            // the unbounded call is used.
            if(  parameters.Count >  BaseParametersCount )
            {
                    if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref pCumulative))          return "Error: Cumulative is not valid";

                    // Bound settings are parsed only when a seventh argument is present; a failing
                    // ReflectDistribBounds returns its Error text.
                    if (parameters.Count > BaseParametersCount + 1)
                    {
                        distrExtParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                        if (!distrExtParams.ReflectDistribBounds()) return distrExtParams.Error;
                    }
            }

            // The flag is wrapped as a one-element int array, 1 or 0, to fit the import's int[].
            int[]     pCumulative_j     = new int[] { pCumulative ? 1 : 0 };
       
            byte      ret_val    = 0;
            double    rc = 0;

            if (distrExtParams == null)
            {
                   ret_val = LantarioBurrProb_Core(out rc, // result
                                          pX,      // x  double array	
                                          n_x,     // n			
                                          pA,			
										  pB,
                                          pC,	    
                                          pD,	                                   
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
                // The bound arrays come from CDistrExtendedParams, and the shift is sent only when
                // UseShiftValue is set, otherwise null.
                ret_val = LantarioBurrProb_Core(out rc, // result
                                          pX,      // x  double array	
                                          n_x,     // n			
                                          pA,			
										  pB,	                                
                                          pC,
                                          pD,
										  pCumulative_j,     // Cumulative
                                        distrExtParams.pBoundsMode,        	    // BoundsMode
                                        distrExtParams.pMin,                    // Min
                                        distrExtParams.pMax,                    // Max
                                        distrExtParams.UseShiftValue ? distrExtParams.pShift : null,       // shift
                                        error_buffer                       				
										);             
                distrExtParams = null;
            }

            // A zero status means the native routine failed; rc is ignored and the shared buffer
            // supplies the message.
            if (ret_val == 0) 
			{
                   return Utils.ReturnErrorStr(ref error_buffer);
            }

            // On success the single double result becomes the cell's numeric value.
            return rc;
		}
		/// <summary>
		/// GetName ignores the culture argument and returns the fixed function name.
		/// </summary>
		string IFunction.GetName( System.Globalization.CultureInfo culture)
		{
			return functionName;
		}
		#endregion
	}
}
