using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
#pragma warning disable CS0169 // unused field
#pragma warning disable CS8605
#pragma warning disable CS3021
#pragma warning disable CS9113

//*******************************************************************************************************************
// DISTRIBUTIONS (without a template)

namespace CyvaTra {

    /// <summary>
    /// Spreadsheet function that draws zero-truncated Beta-Binomial samples through the native
    /// engine. Three required arguments (n, alpha, beta) come first. The optional U and the bounds
    /// or shift settings follow them.
    /// </summary>
    public class LantarioZTBetaBinomial : ICustomFunction {

        //['BaseClass'] = "LantarioZTBetaBinomial"
        //['Category'] = "Distributions (without a template)"
        //['Description'] = "Returns a random distribution readOnly class instance of type Zero -Truncated Beta Binomial"
        //['Examples'] = "{"","""""","""""", True,1},{"""""""""""""""""}"
        //['Period'] = "date-time,1,30,365"
        //['BasedOnStochasticLib'] = "Returns a zero -truncated Beta-binomial(n, alpha, beta) distribution, where if parameter values are outside their respective domains of existence then it returns the boundary value closest to the value. U is optional and governs the sampling method used in the simultion: U = -1 or is absent, the sampling method is determined by the global simulation setting. U=0 then Monte Carlo sampling will be used where each trial generates independent random variables. U=0 the Latin hypercube sampling will be used, where the U parameter is the cell reference to its input parameter stream to which the distribution belongs."
        //['FunctionArguments'] = "float , float , float , variant ,2, float , float ,1, variant ,2, variant ,2, variant ,2, variant ,2, variant ,2, variant ,2"
        //['Image'] = "LantarioZTBetaBinomial1.png-LantarioZTBetaBinomial2.png-LantarioZTBetaBinomial3.png-LantarioZTBetaBinomial4.png"
        //['ImplementationStochasticLibDLL_x86'] = "=LantarioZTBetaBinomial_Core(double *rc, double n, double alpha, double beta, double* U, int* pBoundsMode = NULL, double* pMin = NULL, double* pMax = NULL, double* pShiftValue = NULL, int idTwister = -1, char* error_bufer = NULL)"
        //['ImplementationStochasticLibDLL_x64'] = "=LantarioZTBetaBinomial_Core(&rc, n, alpha, beta, &U, NULL, NULL, NULL, NULL, -1, error_buffer)"
        //['ImplementationStochasticLibDLLArray_x86'] = "=LantarioZTBetaBinomial_Core(double *rc, double n, double alpha, double beta, double* U, int* pBoundsMode = NULL, double* pMin = NULL, double* pMax = NULL, double* pShiftValue = NULL, int idTwister = -1, char* error_bufer = NULL)"
        //['ImplementationStochasticLibDLLArray_x64'] = "=LantarioZTBetaBinomialArray_Core(&rc[0], rc_len, n, alpha, beta, &U, NULL, NULL, NULL, NULL, -1, error_buffer)"
        //['isHasExtendedParams'] = True
        //['isObjectFinction'] = False
        //['isStochasticModelFunction'] = False
        //['isStochasticLib'] = True
        //['isSupported_ExcelModelRisk_dll'] = True
        //['isSupported_StdRiskLib'] = True
        //['isStaticArrayFunction'] = False
        //['ReturnType'] = 9
        //['ReturnMatType'] = 0
        //['SummaryDescription'] = "Zero -Truncated Beta-Binomial Distribution function"
        //['InterfaceName'] = "CyvaTra"
        //['InterfaceFunctionName'] = "LantarioZTBetaBinomial"

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

         /// <summary>
         /// Eight slots: three required doubles, then U and four extended settings. All are
         /// optional and keep blanks as blanks, so a missing argument is never read as zero.
         /// </summary>
         private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Index of U in the argument list, which is also where the extended settings start. It
        /// must match the number of required entries in functionParameters.
        /// </summary>
        public static int BaseParametersCount = 3;

        /// <summary>
        /// Scalar entry point. A return of 0 means failure, with the message written into
        /// error_bufer. U is passed by reference, so the engine may change it.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioZTBetaBinomial_Core")]
        public static extern byte LantarioZTBetaBinomial_Core(
            out double rc,
            double n,
            double alpha,
            double beta,
            ref double U, 
            int[]? pBoundsMode = null, 
            double[]? pMin = null,     
            double[]? pMax = null,     
            double[]? pShiftValue = null,
            int idTwister = -1, // TWISTER_UseGlobal
            byte[]? error_bufer = null);

        /// <summary>
        /// Array entry point. SizeParamIndex = 1 ties the marshalled length of rc to rc_len, so
        /// rc_len must equal rc.Length.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioZTBetaBinomialArray_Core")]
        public static extern byte LantarioZTBetaBinomialArray_Core(
            [Out]
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]
            double[]  rc,
            int rc_len,
            double n,
            double alpha,
            double beta,
            ref double U, 
            int[]? pBoundsMode = null,  // is null there
            double[]? pMin = null,      // is null there
            double[]? pMax = null,      // is null there
            double[]? pShiftValue = null,       // is null there
            int idTwister = -1, // TWISTER_UseGlobal
            byte[]? error_bufer = null);

        /// <summary>
        /// Order matters: n, alpha, beta, U, then the extended slots that CDistrExtendedParams
        /// reads from BaseParametersCount onward.
        /// </summary>
        public LantarioZTBetaBinomial() {
            functionParameters = 
            [
                new ParameterInfo(ParameterType.Double, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Double, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Double, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            ];
        }

        public string Name => functionName;
        
        ParameterInfo[] IFunction.Parameters => functionParameters;

        ParameterType IFunction.ReturnType => ParameterType.Double;

        /// <summary>
        /// Volatile, so the sheet recalculates the function and draws a fresh sample on every
        /// recalculation.
        /// </summary>
        bool IFunction.Volatile => true;

        private string functionName = "LantarioZTBetaBinomial";

        /// <summary>
        /// Returns either an error string, a static value, one double, or a CellValue grid shaped
        /// to the caller's output range.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {

            CDistrExtendedParams? pDistribExt = null;

            // n
            double n = 0;
            if (!Utils.coerce_to_double(parameters[0], ref n))
                return "Error: n is not valid";
            
            // alpha
            double alpha = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref alpha))
                return "Error: alpha is not valid";
            
            // beta
            double beta = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref beta))
                return "Error: beta is not valid";
            
            // U
            double U = -1.0;
            // U stays -1, the global sampling setting, when it is absent or passed as a missing
            // argument.
            if (parameters.Count >= BaseParametersCount + 1){
                
                if (!Utils.param_is_missing(parameters[BaseParametersCount])){
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // extended params, maybe bounds &&/|| shift
                if (parameters.Count > BaseParametersCount + 1){
                    // Extended settings are parsed only when at least one argument follows U.
                    pDistribExt = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!pDistribExt.ReflectDistribBounds())
                        return pDistribExt.Error;
                    
                    // With a fixed twister and a static value, the engine call is skipped
                    // entirely.
                    if (pDistribExt.IsAllowedFixedTwister()){
                        if (pDistribExt.IsStaticValue())
                            return pDistribExt.GetStaticValue();
                    }
                }
            }

            // check if output range is horizontal or vertical array or a single cell (horizontal arrays preferred)
            int rows = 1;
            int cols = 1;
            // rows and cols receive the output range's row and column counts. For a 2 by 3 range,
            // outputCount is 6.
            int outputCount = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            // COMPUTING
            byte resultCode = 0;
            
            // scalar
            if (outputCount == 1) {
                
                double dd;
                if (pDistribExt == null){
                    resultCode = LantarioZTBetaBinomial_Core(out dd, n, alpha, beta, ref U, null, null, null, null, -1, error_buffer);
                }else{
                    // The shift array is passed only when UseShiftValue is set. Otherwise null
                    // tells the engine to apply no shift.
                    resultCode = LantarioZTBetaBinomial_Core(out dd, n, alpha, beta, ref U, pDistribExt.pBoundsMode, pDistribExt.pMin, pDistribExt.pMax, pDistribExt.UseShiftValue ? pDistribExt.pShift : null, -1, error_buffer);
                    pDistribExt = null;
                }

                if (resultCode == 0) {
                    return Utils.ReturnErrorStr(ref error_buffer);
                } else {
                        // The engine signals infinities through double.MaxValue and
                        // double.MinValue sentinels, which are mapped to their display values
                        // here.
                        if (dd == double.MaxValue)
                            return Utils.INFINITE_POSITIVE;
                        else if (dd == double.MinValue)
                            return Utils.INFINITE_NEGATIVE;
                        else if (Utils.is_infinity(dd))
                            return Utils.INFINITE_ALL;
                        
                        return dd;
                }
            }

            // array
            double[] resArr = new double[outputCount];

            if (pDistribExt == null){
                // error_buffer is static and shared by every call to this function.
                resultCode = LantarioZTBetaBinomialArray_Core(resArr, outputCount, n, alpha, beta, ref U, null, null, null, null, -1, error_buffer);
            }else{
                resultCode = LantarioZTBetaBinomialArray_Core(resArr, outputCount, n, alpha, beta, ref U, pDistribExt.pBoundsMode, pDistribExt.pMin, pDistribExt.pMax, pDistribExt.UseShiftValue ? pDistribExt.pShift : null, -1, error_buffer);
                pDistribExt = null;
            }

            if (resultCode == 0) {
                return Utils.ReturnErrorStr(ref error_buffer);
            } else {
                CellValue[,] arrRes = new CellValue[rows, cols];
                int icount = 0;

                // Fills row-major: resArr[0..cols-1] goes to row 0, and so on, so rows times cols must
                // equal outputCount.
                for (int irow = 0; irow < rows; irow++) {
                    for (int icol = 0; icol < cols; icol++)
                        arrRes[irow, icol] = Utils.return_distrib_value(resArr[icount++]);
                }

                return arrRes;
            }
        }
        
        string IFunction.GetName(CultureInfo culture) => functionName;

    }
}
