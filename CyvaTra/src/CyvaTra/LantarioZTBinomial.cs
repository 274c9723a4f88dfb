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
    /// Spreadsheet function that draws zero-truncated Binomial samples from n and p, with an
    /// optional U and optional bounds or shift settings.
    /// </summary>
    public class LantarioZTBinomial : ICustomFunction {

        //['BaseClass'] = "LantarioZTBinomial"
        //['Category'] = "Distributions (without a template)"
        //['Description'] = "Returns a random distribution readOnly class instance of type Zero -Truncated Binomial"
        //['Examples'] = "{"","""""", True,1},{"""""""""""""""""}"
        //['Period'] = "date-time,1,30,365"
        //['BasedOnStochasticLib'] = "Returns a zero -truncated Binomial(s, p) distribution, where if parameter values are outside their respective domains of existence then it returns the boundary value closest to the value. U is optional and governs the sampling method used in the simultion: U = -1 or is absent, the sampling method is determined by the global simulation setting.; U = 0 then Monte Carlo sampling will be used where each trial generates independent random variables.; U can be any value between 0 0 and 1 then Latin hypercube sampling will be used, where the U parameter is the cell reference to its input parameter stream to which the distribution belongs."
        //['FunctionArguments'] = "float , float , variant , variant ,2, variant ,2, variant ,2, variant ,2, variant ,2, variant ,2, variant ,2"
        //['Image'] = "LantarioZTBinomial1.png-LantarioZTBinomial2.png-LantarioZTBinomial3.png-LantarioZTBinomial4.png"
        //['ImplementationStochasticLibDLL_x86'] = "=LantarioZTBinomial_Core(double *rc, double n, double p, double* U, int* pBoundsMode = NULL, double* pMin = NULL, double* pMax = NULL, double* pShiftValue = NULL, int idTwister = -1, char* error_bufer = NULL)"
        //['ImplementationStochasticLibDLL_x64'] = "=LantarioZTBinomial_Core(&rc, n, p, &U, NULL, NULL, NULL, NULL, -1, error_buffer)"
        //['ImplementationStochasticLibDLLArray_x86'] = "=LantarioZTBinomial_Core(double *rc, double n, double p, double* U, int* pBoundsMode = NULL, double* pMin = NULL, double* pMax = NULL, double* pShiftValue = NULL, int idTwister = -1, char* error_bufer = NULL)"
        //['ImplementationStochasticLibDLLArray_x64'] = "=LantarioZTBinomialArray_Core(&rc[0], rc_len, n, p, &U, NULL, NULL, NULL, NULL, -1, error_buffer)"
        //['isHasExtendedParams'] = True
        //['isObjectFinction'] = False
        //['isStochasticModelFunction'] = False
        //['isStochasticLib'] = True
        //['isSupported_ExcelModelRisk_dll'] = True
        //['isSupported_StdRiskLib'] = True
        //['isStaticArrayFunction'] = False
        //['ReturnType'] = 9
        //['ReturnMatType'] = 0
        //['SummaryDescription'] = "Zero -Truncated Binomial Distribution function"
        //['InterfaceName'] = "CyvaTra"
        //['InterfaceFunctionName'] = "LantarioZTBinomial"

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

         /// <summary>
         /// Seven slots: n and p are required, then U and four extended settings. Blanks stay
         /// blank.
         /// </summary>
         private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Index of U and the start of the extended settings. It must equal the two required slots.
        /// </summary>
        public static int BaseParametersCount = 2;

        /// <summary>
        /// Scalar entry point. A return of 0 is failure, with text in error_bufer. U may be updated
        /// by reference.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioZTBinomial_Core")]
        public static extern byte LantarioZTBinomial_Core(
            out double rc,
            double n,
            double p,
            ref double U, 
            int[]? pBoundsMode = null, 
            double[]? pMin = null,     
            double[]? pMax = null,     
            double[]? pShiftValue = null,
            int idTwister = -1, // TWISTER_UseGlobal
            byte[]? error_bufer = null);

        /// <summary>
        /// Array entry point. SizeParamIndex = 1 sizes rc from rc_len.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioZTBinomialArray_Core")]
        public static extern byte LantarioZTBinomialArray_Core(
            [Out]
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]
            double[]  rc,
            int rc_len,
            double n,
            double p,
            ref double U, 
            int[]? pBoundsMode = null,  // is null there
            double[]? pMin = null,      // is null there
            double[]? pMax = null,      // is null there
            double[]? pShiftValue = null,       // is null there
            int idTwister = -1, // TWISTER_UseGlobal
            byte[]? error_bufer = null);

        public LantarioZTBinomial() {
            functionParameters = 
            [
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
        /// Volatile, so a fresh sample is drawn on each recalculation.
        /// </summary>
        bool IFunction.Volatile => true;

        private string functionName = "LantarioZTBinomial";

        /// <summary>
        /// Returns an error string, a static value, a scalar, or a grid for the output range.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {

            CDistrExtendedParams? pDistribExt = null;

            // n
            double n = 0;
            if (!Utils.coerce_to_double(parameters[0], ref n))
                return "Error: n is not valid";
            
            // p
            double p = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref p))
                return "Error: p is not valid";
            
            // U
            double U = -1.0;
            // U remains -1, the global sampling setting, when it is omitted or missing.
            if (parameters.Count >= BaseParametersCount + 1){
                
                if (!Utils.param_is_missing(parameters[BaseParametersCount])){
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // extended params, maybe bounds &&/|| shift
                if (parameters.Count > BaseParametersCount + 1){
                    // Bounds and shift are parsed from the arguments after U.
                    pDistribExt = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!pDistribExt.ReflectDistribBounds())
                        return pDistribExt.Error;
                    
                    // A fixed twister with a static value returns that value directly.
                    if (pDistribExt.IsAllowedFixedTwister()){
                        if (pDistribExt.IsStaticValue())
                            return pDistribExt.GetStaticValue();
                    }
                }
            }

            // check if output range is horizontal or vertical array or a single cell (horizontal arrays preferred)
            int rows = 1;
            int cols = 1;
            // For a 2 by 2 output range, rows=2, cols=2 and outputCount is 4.
            int outputCount = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            // COMPUTING
            byte resultCode = 0;
            
            // scalar
            if (outputCount == 1) {
                
                double dd;
                if (pDistribExt == null){
                    resultCode = LantarioZTBinomial_Core(out dd, n, p, ref U, null, null, null, null, -1, error_buffer);
                }else{
                    // Null shift is passed unless UseShiftValue is set.
                    resultCode = LantarioZTBinomial_Core(out dd, n, p, ref U, pDistribExt.pBoundsMode, pDistribExt.pMin, pDistribExt.pMax, pDistribExt.UseShiftValue ? pDistribExt.pShift : null, -1, error_buffer);
                    pDistribExt = null;
                }

                if (resultCode == 0) {
                    return Utils.ReturnErrorStr(ref error_buffer);
                } else {
                        // double.MaxValue and double.MinValue come back from the engine as
                        // infinity sentinels.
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
                resultCode = LantarioZTBinomialArray_Core(resArr, outputCount, n, p, ref U, null, null, null, null, -1, error_buffer);
            }else{
                // Engine failures write into the shared static error_buffer.
                resultCode = LantarioZTBinomialArray_Core(resArr, outputCount, n, p, ref U, pDistribExt.pBoundsMode, pDistribExt.pMin, pDistribExt.pMax, pDistribExt.UseShiftValue ? pDistribExt.pShift : null, -1, error_buffer);
                pDistribExt = null;
            }

            if (resultCode == 0) {
                return Utils.ReturnErrorStr(ref error_buffer);
            } else {
                CellValue[,] arrRes = new CellValue[rows, cols];
                int icount = 0;

                // Row-major fill that relies on rows*cols == outputCount.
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
