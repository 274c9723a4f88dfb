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
    /// Spreadsheet function that draws zero-truncated Beta-Negative Binomial samples from s, alpha
    /// and beta, with an optional U and optional bounds or shift settings.
    /// </summary>
    public class LantarioZTBetaNegBin : ICustomFunction {

        //['BaseClass'] = "LantarioZTBetaNegBin"
        //['Category'] = "Distributions (without a template)"
        //['Description'] = "Returns a random distribution readOnly class instance of type Zero -Truncated Beta Negative Binomial"
        //['Examples'] = "{"","""""","""""", True,1},{"""""""""""""""""}"
        //['Period'] = "date-time,1,30,365"
        //['BasedOnStochasticLib'] = "Returns a zero -truncated Beta-Negative Binomial(s, alpha, beta) distribution, where if parameter values are outside their respective domains of existence then it returns the boundary value closest to the value. U is optional and governs the sampling method used in the simultion: U = -1 or is absent, the sampling method is determined by the global simulation setting.; U = 0 then Monte Carlo sampling will be used where each trial generates independent random variables.; U can be any value between 0 0 and 1 then Latin hypercube sampling will be used, where the U parameter is the cell reference to its input parameter stream to which the distribution belongs."
        //['FunctionArguments'] = "float , float , float , variant ,2, variant ,2, variant ,2, variant ,2, variant ,2, variant ,2, variant ,2"
        //['Image'] = "LantarioZTBetaNegBin1.png-LantarioZTBetaNegBin2.png-LantarioZTBetaNegBin3.png-LantarioZTBetaNegBin4.png"
        //['ImplementationStochasticLibDLL_x86'] = "=LantarioZTBetaNegBin_Core(double *rc, double s, double alpha, double beta, double* U, int* pBoundsMode = NULL, double* pMin = NULL, double* pMax = NULL, double* pShiftValue = NULL, int idTwister = -1, char* error_bufer = NULL)"
        //['ImplementationStochasticLibDLL_x64'] = "=LantarioZTBetaNegBin_Core(&rc, s, alpha, beta, &U, NULL, NULL, NULL, NULL, -1, error_buffer)"
        //['ImplementationStochasticLibDLLArray_x86'] = "=LantarioZTBetaNegBin_Core(double *rc, double s, double alpha, double beta, double* U, int* pBoundsMode = NULL, double* pMin = NULL, double* pMax = NULL, double* pShiftValue = NULL, int idTwister = -1, char* error_bufer = NULL)"
        //['ImplementationStochasticLibDLLArray_x64'] = "=LantarioZTBetaNegBinArray_Core(&rc[0], rc_len, s, alpha, beta, &U, NULL, NULL, NULL, NULL, -1, error_buffer)"
        //['isHasExtendedParams'] = True
        //['isObjectFinction'] = False
        //['isStochasticModelFunction'] = False
        //['isStochasticLib'] = True
        //['isSupported_ExcelModelRisk_dll'] = True
        //['isSupported_StdRiskLib'] = True
        //['isStaticArrayFunction'] = False
        //['ReturnType'] = 9
        //['ReturnMatType'] = 0
        //['SummaryDescription'] = "Zero -Truncated Beta--Negative_Binomial Distribution function"
        //['InterfaceName'] = "CyvaTra"
        //['InterfaceFunctionName'] = "LantarioZTBetaNegBin"

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

         /// <summary>
         /// Eight slots: s, alpha and beta are required, followed by U and four extended settings.
         /// Empty arguments are not converted to zero.
         /// </summary>
         private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Index of U, where the extended settings begin. It must match the three required slots.
        /// </summary>
        public static int BaseParametersCount = 3;

        /// <summary>
        /// Scalar entry point. A return of 0 means error text is in error_bufer. U is passed by
        /// reference.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioZTBetaNegBin_Core")]
        public static extern byte LantarioZTBetaNegBin_Core(
            out double rc,
            double s,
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
        /// Array entry point. rc is marshalled with rc_len elements because of SizeParamIndex = 1.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioZTBetaNegBinArray_Core")]
        public static extern byte LantarioZTBetaNegBinArray_Core(
            [Out]
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]
            double[]  rc,
            int rc_len,
            double s,
            double alpha,
            double beta,
            ref double U, 
            int[]? pBoundsMode = null,  // is null there
            double[]? pMin = null,      // is null there
            double[]? pMax = null,      // is null there
            double[]? pShiftValue = null,       // is null there
            int idTwister = -1, // TWISTER_UseGlobal
            byte[]? error_bufer = null);

        public LantarioZTBetaNegBin() {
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
        /// Volatile, so the function resamples on every recalculation.
        /// </summary>
        bool IFunction.Volatile => true;

        private string functionName = "LantarioZTBetaNegBin";

        /// <summary>
        /// Produces an error string, a static value, a scalar, or a grid shaped like the output
        /// range.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {

            CDistrExtendedParams? pDistribExt = null;

            // s
            double s = 0;
            if (!Utils.coerce_to_double(parameters[0], ref s))
                return "Error: s is not valid";
            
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
            // U defaults to -1, the global sampling mode, unless it is supplied and valid.
            if (parameters.Count >= BaseParametersCount + 1){
                
                if (!Utils.param_is_missing(parameters[BaseParametersCount])){
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // extended params, maybe bounds &&/|| shift
                if (parameters.Count > BaseParametersCount + 1){
                    // The extended settings are read starting at BaseParametersCount.
                    pDistribExt = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!pDistribExt.ReflectDistribBounds())
                        return pDistribExt.Error;
                    
                    // A static value under a fixed twister bypasses the engine.
                    if (pDistribExt.IsAllowedFixedTwister()){
                        if (pDistribExt.IsStaticValue())
                            return pDistribExt.GetStaticValue();
                    }
                }
            }

            // check if output range is horizontal or vertical array or a single cell (horizontal arrays preferred)
            int rows = 1;
            int cols = 1;
            // For a 3 by 1 output range, rows=3, cols=1 and outputCount is 3.
            int outputCount = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            // COMPUTING
            byte resultCode = 0;
            
            // scalar
            if (outputCount == 1) {
                
                double dd;
                if (pDistribExt == null){
                    resultCode = LantarioZTBetaNegBin_Core(out dd, s, alpha, beta, ref U, null, null, null, null, -1, error_buffer);
                }else{
                    // The shift array goes to the engine only when UseShiftValue is set.
                    resultCode = LantarioZTBetaNegBin_Core(out dd, s, alpha, beta, ref U, pDistribExt.pBoundsMode, pDistribExt.pMin, pDistribExt.pMax, pDistribExt.UseShiftValue ? pDistribExt.pShift : null, -1, error_buffer);
                    pDistribExt = null;
                }

                if (resultCode == 0) {
                    return Utils.ReturnErrorStr(ref error_buffer);
                } else {
                        // Sentinel maxima and minima from the engine become infinity markers for
                        // the cell.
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
                resultCode = LantarioZTBetaNegBinArray_Core(resArr, outputCount, s, alpha, beta, ref U, null, null, null, null, -1, error_buffer);
            }else{
                // error_buffer is static and shared across calls.
                resultCode = LantarioZTBetaNegBinArray_Core(resArr, outputCount, s, alpha, beta, ref U, pDistribExt.pBoundsMode, pDistribExt.pMin, pDistribExt.pMax, pDistribExt.UseShiftValue ? pDistribExt.pShift : null, -1, error_buffer);
                pDistribExt = null;
            }

            if (resultCode == 0) {
                return Utils.ReturnErrorStr(ref error_buffer);
            } else {
                CellValue[,] arrRes = new CellValue[rows, cols];
                int icount = 0;

                // Row-major fill. A mismatch between rows*cols and outputCount would misindex resArr.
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
