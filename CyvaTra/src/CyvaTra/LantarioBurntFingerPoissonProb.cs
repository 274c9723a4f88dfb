/*
 * Computes probabilities for a distribution parameterized by Lambda1 and Lambda2, registered as a
 * DevExpress spreadsheet custom function whose computation lives in a native library. Evaluate
 * converts x into a double array, coerces both lambdas, and optionally reads a cumulative flag and
 * bound settings. It then makes one native call, passing the bound arrays only when
 * CDistrExtendedParams was built. A zero status byte makes the cell show an error message from a
 * static buffer shared by all instances; otherwise the double result is returned.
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
    /// Returns the probability of a given Burnt Finger distribution 
    /// parameterized by Lambda1 and Lambda2.
    /// Can be whole array.
    /// </summary>
    public class LantarioBurntFingerPoissonProb
	: ICustomFunction
	{
        /// <summary>
        /// The native routine gets x with its element count plus both lambdas. It fills rc and
        /// returns a status byte, zero meaning failure, in which case error_bufer holds the
        /// message. The optional arrays may be null.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioBurntFingerPoissonProb_Core(out double rc, 
                                      [In] double[] x,
                                      [In] int x_count,
                                      [In] double Lambda1, 
                                      [In] double Lambda2, 
                                      [In] int[]    pCumulative = null,
                                      [In] int[]    pBoundsMode = null, 
                                      [In] double[] pMin = null, 
                                      [In] double[] pMax = null,
                                      [In] double[] pShiftValue = null,
                                      [In, Out] byte[]   error_bufer = null);

        /// <summary>
        /// The buffer is shared class-wide and overwritten by each native call, so it is read
        /// immediately after a failed one.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// This counts x, Lambda1 and Lambda2, which puts Cumulative at parameters[3]; 3 is also
        /// the offset CDistrExtendedParams is given.
        /// </summary>
        public static int BaseParametersCount = 3;  // valid for all Subj Burnt Finger functions

        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioBurntFingerPoissonProb";

        public LantarioBurntFingerPoissonProb() 
        {
            // The list has six slots: array x, two required lambdas and three optional numbers.
            // ConvertEmptyValueToZero false keeps empty cells from arriving as zero.
            this.functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },	// x
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },	// Lambda1
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },	// Lambda2
                // 3 base parameters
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

		/// <summary>
		/// Not volatile, so the spreadsheet recalculates the cell only when its inputs change.
		/// </summary>
		bool IFunction.Volatile
		{
			get { return false; }
		}

		/// <summary>
		/// Each argument is validated in order and the first failure returns a message naming it;
		/// no native call happens before all given arguments pass.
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
         
            double pLambda1 = 0;
            if (!Utils.coerce_to_double(parameters[1], ref pLambda1)) return "Error: Lambda1 is not valid";

            double pLambda2 = 0;
            if (!Utils.coerce_to_double(parameters[2], ref pLambda2)) return "Error:  Lambda2 is not valid";

            // optional arguments -----------
            bool pCumulative = false;       // Cumulative          - optional
            // With just three arguments nothing optional is read, and the unbounded call runs
            // non-cumulative.
            if(  parameters.Count >  BaseParametersCount )
            {
                    if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref pCumulative))          return "Error: Cumulative is not valid";

                    // Bound settings need a fifth argument; a failed ReflectDistribBounds returns
                    // its Error text at once.
                    if (parameters.Count > BaseParametersCount + 1)
                    {
                        distrExtParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                        if (!distrExtParams.ReflectDistribBounds()) return distrExtParams.Error;
                    }
            }

            // This is the one-element int array form the import expects: 1 for cumulative, 0 for
            // not.
            int[]     pCumulative_j     = new int[] { pCumulative ? 1 : 0 };
       
            byte      ret_val    = 0;
            double    rc = 0;

            // A null distrExtParams means no bound settings were supplied, so all four trailing
            // arrays go as null.
            if (distrExtParams == null)
            {
                   ret_val = LantarioBurntFingerPoissonProb_Core(out rc, // result
                                          pX,                       // x double array  
                                          n_x,						// n array number                           
                                          pLambda1,                 // Lambda1            
                                          pLambda2,	                // Lambda2           
										  pCumulative_j,            // Cumulative
                                          null,                     // BoundsMode
                                          null,                     // Min
                                          null,                     // Max
                                          null,                     // shift
                                          error_buffer                       				
                                           );  
            }
            else
            {
                ret_val = LantarioBurntFingerPoissonProb_Core(out rc, // result
										  pX,                       // x double array  
                                          n_x,						// n array number                         
                                          pLambda1,                 // Lambda1            
                                          pLambda2,	                // Lambda2                        
										  pCumulative_j,            // Cumulative
                                        distrExtParams.pBoundsMode,			// BoundsMode
                                        distrExtParams.pMin,				// Min
                                        distrExtParams.pMax,				// Max
                                        distrExtParams.UseShiftValue ? distrExtParams.pShift : null,  // shift
                                        error_buffer                       				
										);             
                distrExtParams = null;
            }

            // On a zero status the result in rc is not trusted, and the error text from
            // error_buffer is returned.
            if (ret_val == 0) 
			{
                   return Utils.ReturnErrorStr(ref error_buffer);
            }


            // The result is one double even when x holds several values.
            return rc;
		}
		string IFunction.GetName( System.Globalization.CultureInfo culture)
		{
			return functionName;
		}
		#endregion
	}
}
