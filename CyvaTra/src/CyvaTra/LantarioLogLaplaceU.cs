using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using CyvaTra;

namespace CyvaTra
{
	/// <summary>
	/// Spreadsheet function LantarioLogLaplaceU. Arguments are alpha, beta, delta, U, then optional
	/// Min, Max, Shift and Truncate. It returns one sample or fills the caller's range, with
	/// invalid input reported as error text.
	/// </summary>
	public class LantarioLogLaplaceU : ICustomFunction // Define the class name as a function's name
	{
		// define the function Name as it should not be changed if future versions of the dll are released
		private string functionName = "LantarioLogLaplaceU";

        // Simulation engine
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioLogLaplace_Core(out double rc, double alpha, double beta, double delta, ref double U, 
                           int[] pBoundsMode = null, double[] pMin = null,
                           double[] pMax = null, 
                           double[] pShiftValue = null,
                           int idTwister = -1, // TWISTER_OPTION_DEFAULT
                           Byte[] error_bufer = null);

        // Simulation engine
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioLogLaplaceArray_Core(double[] rc, int rc_len, double alpha, double beta, double delta, ref double U,
                                                   int[] pBoundsMode = null, double[] pMin = null,
                                                   double[] pMax = null, 
                                                   double[] pShiftValue = null, 
                                                   int idTwister = -1, // TWISTER_OPTION_DEFAULT
                                                   Byte[] error_bufer = null);




        /// <summary>
        /// This is the count of shape arguments before U and also the index of U.
        /// CDistrExtendedParams starts reading bounds and shift after it, so changing the value
        /// moves every optional argument.
        /// </summary>
        public static int BaseParametersCount = 3;

		/// <summary>
		/// The native engine writes error text here. It is read back only when a core call returns
		/// 0.
		/// </summary>
		private static Byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE]; // used only in the Evaluate function

        // specify your parameters through the coersion (such as ConvertEmptyValueToZero = true)
        private readonly ParameterInfo[] functionParameters;

		// Specify function parameters
		public LantarioLogLaplaceU()
		{
            // The order must match both the Evaluate indexes and the native signature. Because
            // ConvertEmptyValueToZero is off, a blank cell is not read as 0, and a blank U can be
            // treated as missing.
            functionParameters = new ParameterInfo[]
            {
                        new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) {  ConvertEmptyValueToZero = false}, // alpha
                        new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) {  ConvertEmptyValueToZero = false},//beta
                        new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) {   ConvertEmptyValueToZero = false},// delta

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


            double dtDelta = 0;
            if (Utils.coerce_to_double(parameters[2], ref dtDelta) == false)
                return (ParameterValue)"Error: delta is not valid";

            //minimum of input parameters
            double dtU = -1; // missing argument
            CDistrExtendedParams dstrParams = null; ;
            if (parameters.Count >= BaseParametersCount + 1)
            {
                // A missing U leaves dtU at -1. That value goes to the engine by ref.
                if (Utils.param_is_missing(parameters[BaseParametersCount]) == false)
                {
                    if (Utils.coerce_to_double(parameters[BaseParametersCount], ref dtU) == false)
                        return (ParameterValue)"Error: U is not valid";
                }

                if (parameters.Count > BaseParametersCount + 1)
                {
                    // This is created only when an argument follows U. Bound reflection must pass
                    // before sampling, or its error text is returned.
                    dstrParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (dstrParams.ReflectDistribBounds() == false)
                        return (ParameterValue)dstrParams.Error;

                    // A fixed static result returns before the output size is known, so it yields
                    // one value even over a multi-cell range.
                    if (dstrParams.IsAllowedFixedTwister() == true)
                        if (dstrParams.IsStaticValue() == true)
                            return (ParameterValue)dstrParams.GetStaticValue();

                }


            }


            int rc_rows = 1, rc_cols = 1;
            // The count is rows times columns of the calling range. For example, a 4x1 range gives
            // 4, and only a count of 1 takes the scalar path.
            int OutputCellsCount = Utils.GetOutputCellsCount(out rc_rows, out rc_cols, ref context);


            byte byRes = 0;


            // single value
            if (OutputCellsCount == 1)
            {
                double dtRC;

                if (dstrParams == null) // no reflecting params are used
                    byRes = LantarioLogLaplace_Core(out dtRC, dtAlpha, dtBeta, dtDelta, ref dtU,
                              null, null, null, null,
                              -1, error_buffer);
                else
                {
                    // Shift is sent only when UseShiftValue is set. Otherwise null means no shift
                    // is applied.
                    byRes = LantarioLogLaplace_Core(out dtRC, dtAlpha, dtBeta, dtDelta, ref dtU,
                                  dstrParams.pBoundsMode, dstrParams.pMin, dstrParams.pMax, dstrParams.UseShiftValue == true ? dstrParams.pShift : null,
                                  -1, error_buffer);

                    dstrParams = null;
                }

                if (byRes == 0)
                {
                    return (ParameterValue)Utils.ReturnErrorStr(ref error_buffer);
                }
                // double.MaxValue and double.MinValue mark unbounded results from the engine. They
                // are tested ahead of is_infinity so each maps to its own text.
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
                byRes = LantarioLogLaplaceArray_Core(inbuffer, OutputCellsCount, dtAlpha, dtBeta, dtDelta, ref dtU,
                                          null, null, null, null,
                                          -1, error_buffer);
            else
            {
                byRes = LantarioLogLaplaceArray_Core(inbuffer, OutputCellsCount, dtAlpha, dtBeta, dtDelta, ref dtU,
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
			// The fill is row-major, so cell [r,c] takes inbuffer[r*rc_cols+c]. In a 2x2 range,
			// cell [1,1] gets inbuffer[3].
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
