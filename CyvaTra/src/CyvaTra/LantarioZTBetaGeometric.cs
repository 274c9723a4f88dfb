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
    /// Spreadsheet function that draws zero-truncated Beta-Geometric samples. It takes two required
    /// arguments (alpha, beta), then the optional U and the bounds or shift settings.
    /// </summary>
    public class LantarioZTBetaGeometric : ICustomFunction {

        //['Category'] = "Distributions (without a template)"
        //['Description'] = "Returns a random distribution readOnly class instance of type Zero -Truncated Beta Geometric"
        //['Examples'] = "{"","""""", True,1},{"""""""""""""""""}"
        //['Period'] = "date-time,1,30,365"
        //['BasedOnStochasticLib'] = "Returns a zero - truncated Beta Geometric(s, alpha, beta) distribution, where if parameter values are outside their respective domains of existence then it returns the boundary value closest to the value. U is optional and governs the sampling method used in the simultion: U = -1 or is absent, the sampling method is determined by the global simulation setting.; U = 0 then Monte Carlo sampling will be used where each trial generates independent random variables.; U can be any value between 0 0 and 1 then Latin hypercube sampling will be used, where the U parameter is the cell reference to its input parameter stream to which the distribution belongs.This function will have shifted distribution if MIN is set and MIN is greater than 1."
        //['FunctionArguments'] = "float , float , variant , variant ,2, variant ,2, variant ,2, variant ,2, variant ,2, variant ,2, variant ,2"
        //['Image'] = "LantarioZTBetaGeometric1.png-LantarioZTBetaGeometric2.png-LantarioZTBetaGeometric3.png-LantarioZTBetaGeometric4.png"
        //['ImplementationStochasticLibDLL_x86'] = "=LantarioZTBetaGeometric_Core(double *rc, double alpha, double beta=-1.0, double* U, int* pBoundsMode = NULL, double* pMin = NULL, double* pMax = NULL, double* pShiftValue = NULL, int idTwister = -1, char* error_bufer = NULL)"
        //['ImplementationStochasticLibDLL_x64'] = "=LantarioZTBetaGeometric_Core(&rc, alpha, beta, &U, NULL, NULL, NULL, NULL, -1, error_buffer)"
        //['ImplementationStochasticLibDLLArray_x86'] = "=LantarioZTBetaGeometric_Core(double *rc, double alpha, double beta=-1.0, double* U, int* pBoundsMode = NULL, double* pMin = NULL, double* pMax = NULL, double* pShiftValue = NULL, int idTwister = -1, char* error_bufer = NULL)"
        //['ImplementationStochasticLibDLLArray_x64'] = "=LantarioZTBetaGeometricArray_Core(&rc[0], rc_len, alpha, beta, &U, NULL, NULL, NULL, NULL, -1, error_buffer)"
        //['isHasExtendedParams'] = True
        //['isObjectFinction'] = False
        //['isStochasticModelFunction'] = False
        //['isStochasticLib'] = True
        //['isSupported_ExcelModelRisk_dll'] = True
        //['isSupported_StdRiskLib'] = True
        //['isStaticArrayFunction'] = False
        //['ReturnType'] = 9
        //['ReturnMatType'] = 0
        //['SummaryDescription'] = "Zero -Truncated Beta-Geometric Distribution function"
        //['InterfaceName'] = "CyvaTra"
        //['InterfaceFunctionName'] = "LantarioZTBetaGeometric"

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

         /// <summary>
         /// Seven slots: alpha and beta are required, then U and four extended settings. Blanks
         /// stay blanks rather than becoming zero.
         /// </summary>
         private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Index of U and the start of the extended settings. It must equal the number of required
        /// slots, which here is 2.
        /// </summary>
        public static int BaseParametersCount = 2;

        /// <summary>
        /// Scalar entry point. A return of 0 means failure, with the message written into
        /// error_bufer. U is passed by reference and may be changed by the engine.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioZTBetaGeometric_Core")]
        public static extern byte LantarioZTBetaGeometric_Core(
            out double rc,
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
        /// Array entry point. SizeParamIndex = 1 marshals rc with rc_len elements, so the two must
        /// match.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioZTBetaGeometricArray_Core")]
        public static extern byte LantarioZTBetaGeometricArray_Core(
            [Out]
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]
            double[]  rc,
            int rc_len,
            double alpha,
            double beta,
            ref double U, 
            int[]? pBoundsMode = null,  // is null there
            double[]? pMin = null,      // is null there
            double[]? pMax = null,      // is null there
            double[]? pShiftValue = null,       // is null there
            int idTwister = -1, // TWISTER_UseGlobal
            byte[]? error_bufer = null);

        public LantarioZTBetaGeometric() {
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
        /// Volatile, so every recalculation produces a new draw.
        /// </summary>
        bool IFunction.Volatile => true;

        private string functionName = "LantarioZTBetaGeometric";

        /// <summary>
        /// Returns an error string, a static value, a scalar, or a grid matching the caller's
        /// output range.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {

            CDistrExtendedParams? pDistribExt = null;

            // alpha
            double alpha = 0.0;
            if (!Utils.coerce_to_double(parameters[0], ref alpha))
                return "Error: alpha is not valid";
            
            // beta
            double beta = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref beta))
                return "Error: beta is not valid";
            
            // U
            double U = -1.0;
            // When U is missing, it stays -1, which defers to the global sampling setting.
            if (parameters.Count >= BaseParametersCount + 1){
                
                if (!Utils.param_is_missing(parameters[BaseParametersCount])){
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // extended params, maybe bounds &&/|| shift
                if (parameters.Count > BaseParametersCount + 1){
                    // CDistrExtendedParams reads the bounds and shift settings that follow U at
                    // BaseParametersCount.
                    pDistribExt = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!pDistribExt.ReflectDistribBounds())
                        return pDistribExt.Error;
                    
                    // A fixed twister combined with a static value returns early without sampling.
                    if (pDistribExt.IsAllowedFixedTwister()){
                        if (pDistribExt.IsStaticValue())
                            return pDistribExt.GetStaticValue();
                    }
                }
            }

            // check if output range is horizontal or vertical array or a single cell (horizontal arrays preferred)
            int rows = 1;
            int cols = 1;
            // For a 1 by 4 output range, rows=1, cols=4 and outputCount is 4.
            int outputCount = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            // COMPUTING
            byte resultCode = 0;
            
            // scalar
            if (outputCount == 1) {
                
                double dd;
                if (pDistribExt == null){
                    resultCode = LantarioZTBetaGeometric_Core(out dd, alpha, beta, ref U, null, null, null, null, -1, error_buffer);
                }else{
                    // Without UseShiftValue, null is passed so the engine applies no shift.
                    resultCode = LantarioZTBetaGeometric_Core(out dd, alpha, beta, ref U, pDistribExt.pBoundsMode, pDistribExt.pMin, pDistribExt.pMax, pDistribExt.UseShiftValue ? pDistribExt.pShift : null, -1, error_buffer);
                    pDistribExt = null;
                }

                if (resultCode == 0) {
                    return Utils.ReturnErrorStr(ref error_buffer);
                } else {
                        // double.MaxValue and double.MinValue are engine sentinels for infinities
                        // and are translated before returning.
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
                resultCode = LantarioZTBetaGeometricArray_Core(resArr, outputCount, alpha, beta, ref U, null, null, null, null, -1, error_buffer);
            }else{
                // The same static error_buffer receives any failure message from the engine.
                resultCode = LantarioZTBetaGeometricArray_Core(resArr, outputCount, alpha, beta, ref U, pDistribExt.pBoundsMode, pDistribExt.pMin, pDistribExt.pMax, pDistribExt.UseShiftValue ? pDistribExt.pShift : null, -1, error_buffer);
                pDistribExt = null;
            }

            if (resultCode == 0) {
                return Utils.ReturnErrorStr(ref error_buffer);
            } else {
                CellValue[,] arrRes = new CellValue[rows, cols];
                int icount = 0;

                // Row-major copy: index irow*cols+icol, which relies on rows*cols == outputCount.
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
