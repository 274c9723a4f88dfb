/*
 * Computes a Binomial(n, p) probability for spreadsheet cells as a DevExpress custom function
 * backed by a native routine. Evaluate converts x to a double array, then coerces n and p. It
 * optionally reads a cumulative flag and, when more arguments follow, bound settings through
 * CDistrExtendedParams. It then calls the imported core routine once, with or without those bound
 * arrays. The native status byte decides whether the cell gets the numeric result or an error
 * message taken from a class-wide buffer.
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
    /// Returns the probability of a given Binomial(n,p) distribution.
    /// Can be whole array.
    /// </summary>
    public class LantarioBinomialProb
	: ICustomFunction
	{
        /// <summary>
        /// A zero return byte means failure, with the message written into error_bufer; otherwise
        /// rc holds the result. The optional arrays default to null, which is what Evaluate passes
        /// when no bounds are given.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioBinomialProb_Core(out double rc, 
                                      [In] double[] x,
                                      [In] int x_count,
                                      [In] double n, 
                                      [In] double p, 
                                      [In] int[]    pCumulative = null,
                                      [In] int[]    pBoundsMode = null, 
                                      [In] double[] pMin        = null, 
                                      [In] double[] pMax        = null,
                                      [In] double[] pShiftValue = null,
                                      [In, Out] byte[]   error_bufer = null);

        /// <summary>
        /// This buffer is static, so every instance and every evaluation share it, and it is read
        /// right after the call that filled it.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// This counts x, n and p. The cumulative flag is read from parameters[3], and 3 is also
        /// the offset given to CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 3;  // valid for all Binomial functions

        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioBinomialProb";

        public LantarioBinomialProb() 
        {
            // There are six slots: array x, required n and p, then three optional numbers. Empty
            // cells are not converted to zero, so the coercion helpers see them as empty.
            this.functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },	// x
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },	// n
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },	// p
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

		bool IFunction.Volatile
		{
			get { return false; }
		}

		/// <summary>
		/// Evaluate stops at the first argument that fails to parse and names it in the returned
		/// text; n is passed on as a double, not rounded here.
		/// </summary>
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
            CDistrExtendedParams params_Ext = null;

            double[] pX;
            int n_x;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out pX, out n_x))
            {
                return "Error: x is not valid";
            }
         
            double pNn = 0;
            if (!Utils.coerce_to_double(parameters[1], ref pNn)) return "Error: n is not valid";

            double pPp = 0;
            if (!Utils.coerce_to_double(parameters[2], ref pPp)) return "Error: p is not valid";


            // optional arguments -----------
            bool pCumulative = false;       // Cumulative          - optional
            // With three arguments the call runs non-cumulative with all bound arrays null.
            if(  parameters.Count >  BaseParametersCount )
            {
                    if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref pCumulative))          return "Error: Cumulative is not valid";

                    // A fifth argument is what triggers bound parsing; a failing
                    // ReflectDistribBounds returns its own Error text before any native call.
                    if (parameters.Count > BaseParametersCount + 1)
                    {
                        params_Ext = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                        if (!params_Ext.ReflectDistribBounds()) return params_Ext.Error;
                    }
            }

            // The int array form mirrors the import's int[]; true maps to 1 and false to 0.
            int[]     pCumulative_j     = new int[] { pCumulative ? 1 : 0 };
       
            byte      ret_val    = 0;
            double    rc = 0;

            if (params_Ext == null)
            {
                   ret_val = LantarioBinomialProb_Core(out rc, //  result
                                          pX,
                                          n_x,
                                          pNn,
                                          pPp, 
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
                // Only the last four arrays differ from the unbounded call, and the shift is
                // omitted unless UseShiftValue is set.
                ret_val = LantarioBinomialProb_Core(out rc, //  result
                                      pX,
                                      n_x,
                                      pNn,
                                      pPp,
                                        pCumulative_j,     // Cumulative
                                        params_Ext.pBoundsMode,            // BoundsMode
                                        params_Ext.pMin,                   // Min
                                        params_Ext.pMax,                   // Max
                                        params_Ext.UseShiftValue ? params_Ext.pShift : null,      // shift
                                        error_buffer                      				
										);             
              params_Ext = null;
            }
           
            // On a zero status rc is ignored and the error text from the shared buffer is returned
            // instead.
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
