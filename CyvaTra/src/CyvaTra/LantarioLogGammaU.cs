using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{
	/// <summary>
	/// Spreadsheet function LantarioLogGammaU. Arguments in order are alpha, beta, lambda, U, then
	/// optional Min, Max, Shift and Truncate. It returns one sample, or fills the caller's range
	/// with samples, and reports invalid input as error text.
	/// </summary>
	public class LantarioLogGammaU : ICustomFunction // Define the class name as a function's name
	{
		// define the function Name as it should not be changed if future versions of the dll are released
		private string functionName = "LantarioLogGammaU";

        // Simulation engine
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioLogGamma_Core(out double rc, double alpha, double beta, double lambda, ref double U,
                      int[] pBoundsMode = null, double[] pMin = null,
                      double[] pMax = null,
                      double[] pShiftValue = null,
                      int idTwister = -1, // TWISTER_OPTION_DEFAULT
                      Byte[] error_bufer = null);

        // Simulation engine
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioLogGammaArray_Core(double[] rc, int rc_len, double alpha, double beta, double lambda, ref double U,
                                       int[] pBoundsMode = null, double[] pMin = null,
                                       double[] pMax = null,
                                       double[] pShiftValue = null,
                                       int idTwister = -1, // TWISTER_OPTION_DEFAULT
                                       Byte[] error_bufer = null);


        /// <summary>
        /// This is the number of shape arguments before U, so it is also the index of U.
        /// CDistrExtendedParams reads the bound and shift arguments after this position. Changing
        /// it shifts every optional argument.
        /// </summary>
        public static int BaseParametersCount = 3;

		/// <summary>
		/// The native engine writes its error text into this buffer. It is read back only when a
		/// core call returns 0.
		/// </summary>
		private static Byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE]; // used only in the Evaluate function

        // specify your parameters through the coersion (such as ConvertEmptyValueToZero = true)
        private readonly ParameterInfo[] functionParameters;

		// Specify function parameters
		public LantarioLogGammaU()
		{
            // The order must match the Evaluate indexes and the native argument order. With
            // ConvertEmptyValueToZero off, an empty cell is not turned into 0, so a blank U can
            // still count as missing.
            functionParameters = new ParameterInfo[]
            {
                        new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) {  ConvertEmptyValueToZero = false}, // alpha
                        new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) {  ConvertEmptyValueToZero = false},//beta
                        new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) {   ConvertEmptyValueToZero = false},// lambda

                        new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) {ConvertEmptyValueToZero =false}, // U
                        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false}, // Min
                        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false}, // Max
                        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false}, // Shift
                        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false} // Truncate
            };
        }

		// define the Name property as read only method where you want the get the functionName
		public string Name
		{
			get { return functionName; }
		}

		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }

		bool IFunction.Volatile { get { return false; } } // if the Volatile property set to true then the function will be re-computed during each recalculation of the workbook

		// Function Evaluate
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			double dtAlpha = 0;
			if (Utils.coerce_to_double(parameters[0], ref dtAlpha) == false)
				return (ParameterValue)"Error: alpha is not valid";

            
            double dtBeta = 0;
            if (Utils.coerce_to_double(parameters[1], ref dtBeta) == false)
                return (ParameterValue)"Error: beta is not valid";


            double dtLambda = 0;
            if (Utils.coerce_to_double(parameters[2], ref dtLambda) == false)
                return (ParameterValue)"Error: lambda is not valid";

            //minimum of input parameters
            double dtU = -1; // missing argument
            // This stays null when no argument follows U. Null means the engine gets no bounds or
            // shift arrays.
            CDistrExtendedParams dstrParams = null; ;
            if (parameters.Count >= BaseParametersCount + 1)
            {
                // A missing U leaves dtU at -1, and the engine receives that value.
                if (Utils.param_is_missing(parameters[BaseParametersCount]) == false)
                {
                    if (Utils.coerce_to_double(parameters[BaseParametersCount], ref dtU) == false)
                        return (ParameterValue)"Error: U is not valid";
                }

                if (parameters.Count > BaseParametersCount + 1)
                {
                    // This is built only when at least one argument follows U. It must succeed
                    // before any sampling.
                    dstrParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (dstrParams.ReflectDistribBounds() == false)
                        return (ParameterValue)dstrParams.Error;

                    // A fixed static result returns before the output size is read, so it yields
                    // one value even when the formula spans a range.
                    if (dstrParams.IsAllowedFixedTwister() == true)
                        if (dstrParams.IsStaticValue() == true)
                            return (ParameterValue)dstrParams.GetStaticValue();

                }


            }


            int rc_rows = 1, rc_cols = 1;
            // This gives the rows and columns of the calling range, and the returned count is
            // their product. For example, a 2x3 range gives 6, while a single cell gives 1 and
            // takes the scalar path.
            int OutputCellsCount = Utils.GetOutputCellsCount(out rc_rows, out rc_cols, ref context);


            byte byRes = 0;


            // single value
            if (OutputCellsCount == 1)
            {
                double dtRC;

                if (dstrParams == null) // no reflecting params are used
                    byRes = LantarioLogGamma_Core(out dtRC, dtAlpha, dtBeta, dtLambda, ref dtU,
                              null, null, null, null,
                              -1, error_buffer);
                else
                {
                    // Shift is passed only when UseShiftValue is set. Otherwise the engine sees
                    // null and applies no shift.
                    byRes = LantarioLogGamma_Core(out dtRC, dtAlpha, dtBeta, dtLambda, ref dtU,
                                  dstrParams.pBoundsMode, dstrParams.pMin, dstrParams.pMax, dstrParams.UseShiftValue == true ? dstrParams.pShift : null,
                                  -1, error_buffer);

                    dstrParams = null;
                }

                if (byRes == 0)
                {
                    return (ParameterValue)Utils.ReturnErrorStr(ref error_buffer);
                }
                // The engine returns double.MaxValue and double.MinValue as markers for unbounded
                // results. They are tested before the general infinity check so each maps to its
                // own text.
                if (dtRC == double.MaxValue)
                    return (ParameterValue)Utils.INFINITE_POSITIVE;
                if (dtRC == double.MinValue)
                    return (ParameterValue)Utils.INFINITE_NEGATIVE;
                if (Utils.is_infinity(dtRC) == true)
                    return (ParameterValue)Utils.INFINITE_ALL;

                return (ParameterValue)dtRC;
            }

            // array

            double[] inbuffer = new double[OutputCellsCount];

            if (dstrParams == null) // no reflecting params are used
                byRes = LantarioLogGammaArray_Core(inbuffer, OutputCellsCount, dtAlpha, dtBeta, dtLambda, ref dtU,
                                          null, null, null, null,
                                          -1, error_buffer);
            else
            {
                byRes = LantarioLogGammaArray_Core(inbuffer, OutputCellsCount, dtAlpha, dtBeta, dtLambda, ref dtU,
                              dstrParams.pBoundsMode, dstrParams.pMin, dstrParams.pMax, dstrParams.UseShiftValue == true ? dstrParams.pShift : null,
                              -1, error_buffer);

                dstrParams = null;
            }

            if (byRes == 0)
            {
                return (ParameterValue)Utils.ReturnErrorStr(ref error_buffer);
            }

            CellValue[,] outBuffer = new CellValue[rc_rows, rc_cols];

            int indx = 0;
			// The fill is row-major, so cell [r,c] takes inbuffer[r*rc_cols+c]. In a 2x3 range,
			// cell [1,0] gets inbuffer[3].
			for (int r = 0; r < rc_rows; ++r)
			{
				for (int c = 0; c < rc_cols; ++c)
					outBuffer[r, c] = Utils.return_distrib_value(inbuffer[indx++]);
			}

			return (ParameterValue)outBuffer;
		}


        // Localization is not supported. 
        // Return the same name regardless of the input culture
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
