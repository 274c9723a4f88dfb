/*
 * Computes a Beta-distribution probability from subjectively estimated mode, mean, minimum and
 * maximum, as a DevExpress spreadsheet custom function whose arithmetic is done entirely by a
 * native routine. The spreadsheet reads the declared parameter list and then calls Evaluate.
 * Evaluate turns x into a double array, coerces the four shape values, and may read a cumulative
 * flag and bound settings. It then calls the imported core routine, passing null bound arrays when
 * no bound settings were given. A zero status becomes an error string read from a buffer shared by
 * every instance; otherwise the native result is returned.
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
    /// Returns the probability of a given Beta distribution with subjectively estimated
    /// mode, mean, minimum and maximum.
    /// Can be whole array.
    /// </summary>
    public class LantarioBetaSubjProb
	: ICustomFunction
	{
        /// <summary>
        /// The native routine gets the x values with their count and the four shape values, writes
        /// its result into rc and returns a status byte. Evaluate treats a zero status as failure
        /// and then reads error_bufer. The trailing arrays may be null, which is what Evaluate
        /// passes when no bound settings exist.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioBetaSubjProb_Core(out double rc, 
                                      [In] double[] x,
                                      [In] int x_count,
                                      [In] double mode, 
                                      [In] double mean, 
                                      [In] double minimum, 
                                      [In] double maximum, 
                                      [In] int[]    pCumulative = null,
                                      [In] int[]    pBoundsMode = null, 
                                      [In] double[] pMin        = null, 
                                      [In] double[] pMax        = null,
                                      [In] double[] pShiftValue = null,
                                      [In, Out] byte[]   error_bufer = null);

        /// <summary>
        /// One buffer serves the whole class, sized by Utils.ERROR_BUFFERS_SIZE; each native call
        /// writes into it, so the message must be read straight after the failed call it belongs
        /// to.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// This is the count of leading arguments, x included. Cumulative is read at parameters[5],
        /// and 5 is the offset handed to CDistrExtendedParams; since the field is public and not
        /// readonly, changing it shifts parsing for every instance.
        /// </summary>
        public static int BaseParametersCount = 5;  // valid for all Beta Subjective functions

        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioBetaSubjProb";

        public LantarioBetaSubjProb() 
        {
            // The list has eight slots: array x, four required numbers and three optional numbers.
            // ConvertEmptyValueToZero is false throughout, so an empty cell is not handed in as
            // zero and the coercion helpers decide what it means.
            this.functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },	// x
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },	// mode
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },	// mean
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },	// minimum
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },	// maximum
                // 5 base parameters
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

		ParameterType IFunction.ReturnType
		{
			get { return ParameterType.Number; }
		}

		bool IFunction.Volatile
		{
			get { return false; }
		}

		/// <summary>
		/// Arguments are checked strictly in order and the method returns at the first bad one, so
		/// an invalid x is reported even if mode is also invalid; nothing reaches the native
		/// routine until every given argument has passed.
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
         
            double pMode = 0;
            if (!Utils.coerce_to_double(parameters[1], ref pMode)) return "Error: mode is not valid";

            double pMean = 0;
            if (!Utils.coerce_to_double(parameters[2], ref pMean)) return "Error: mean is not valid";

            double pMinimum = 0;
            if (!Utils.coerce_to_double(parameters[3], ref pMinimum)) return "Error: minimum is not valid";

            double pMaximum = 0;
            if (!Utils.coerce_to_double(parameters[4], ref pMaximum)) return "Error: maximum is not valid";

            // optional arguments -----------
            bool pCumulative = false;       // Cumulative          - optional
            // With exactly five arguments nothing optional is read: Cumulative stays false and
            // distrExtParams stays null, which selects the unbounded native call.
            if(  parameters.Count >  BaseParametersCount )
            {
                    if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref pCumulative))          return "Error: Cumulative is not valid";

                    // Bound settings are parsed only when something follows Cumulative; six
                    // arguments give a flag but no CDistrExtendedParams.
                    if (parameters.Count > BaseParametersCount + 1)
                    {
                        distrExtParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                        if (!distrExtParams.ReflectDistribBounds()) return distrExtParams.Error;
                    }
            }

            // The flag travels as a one-element int array, 1 or 0, matching the int[] in the
            // import.
            int[]     pCumulative_j     = new int[] { pCumulative ? 1 : 0 };
       
            byte      ret_val    = 0;
            double    rc = 0;

            if (distrExtParams == null)
            {
                   ret_val = LantarioBetaSubjProb_Core(out rc, // result
                                          pX,      // x  double array	
                                          n_x,     // n			
                                          pMode,   // mode			
										  pMean,   // mean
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
                // Shift is passed only when UseShiftValue is set; otherwise the native side gets
                // null for it, as in the unbounded call.
                ret_val = LantarioBetaSubjProb_Core(out rc, // result
                                          pX,      // x  double array	
                                          n_x,     // n			
                                          pMode,   // mode			
										  pMean,   // mean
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

            // A zero status means rc is not used, and the text returned is whatever the native
            // call left in error_buffer.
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
