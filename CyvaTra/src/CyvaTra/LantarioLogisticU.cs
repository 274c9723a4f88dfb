using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
namespace CyvaTra
{
	/// <summary>
	/// Spreadsheet function LantarioLogisticU. Arguments are alpha, beta, U, then optional Min,
	/// Max, Shift and Truncate. It returns one sample or fills the caller's range.
	/// </summary>
	public class LantarioLogisticU : ICustomFunction // Define the class name as a function's name
	{
		// define the function Name as it should not be changed if future versions of the dll are released
		private string functionName = "LantarioLogisticU";

        // Simulation engine
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioLogistic_Core(out double rc, double alpha, double beta, ref double U,
                          int[] pBoundsMode = null, double[] pMin = null,
                          double[] pMax = null,
                          double[] pShiftValue = null,
                          int idTwister = -1,
                          Byte[] error_bufer = null);

        // Simulation engine
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioLogisticArray_Core(double[] rc, int rc_len, double alpha, double beta, ref double U,
                          int[] pBoundsMode = null, double[] pMin = null,
                          double[] pMax = null,
                          double[] pShiftValue = null,
                          int idTwister = -1,
                          Byte[] error_bufer = null);



        /// <summary>
        /// There are only two shape arguments here, so U sits at index 2 and the extended arguments
        /// begin after it.
        /// </summary>
        public static int BaseParametersCount = 2;

		/// <summary>
		/// The native engine fills this buffer with error text. It is read only after a core call
		/// returns 0.
		/// </summary>
		private static Byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE]; // used only in the Evaluate function

		// specify your parameters through the coersion (such as ConvertEmptyValueToZero = true)
		private readonly ParameterInfo[] functionParameters;

		// Specify function parameters
		public LantarioLogisticU()
		{
            // The order must match the Evaluate indexes. Empty cells stay empty rather than
            // becoming 0, so a blank U can still count as missing.
            functionParameters = new ParameterInfo[]
            {

                        new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) {  ConvertEmptyValueToZero = false},
                        new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) {   ConvertEmptyValueToZero = false},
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


            //minimum of input parameters
            double dtU = -1; // missing argument
            CDistrExtendedParams dstrParams = null; ;
            if (parameters.Count >= BaseParametersCount + 1)
            {
                // When U is missing, dtU stays at -1 and is passed to the engine by ref.
                if (Utils.param_is_missing(parameters[BaseParametersCount]) == false)
                {
                    if (Utils.coerce_to_double(parameters[BaseParametersCount], ref dtU) == false)
                        return (ParameterValue)"Error: U is not valid";
                }

                if (parameters.Count > BaseParametersCount + 1)
                {
                    // This runs only when an argument follows U. A failed bounds check returns its
                    // error text before any sampling.
                    dstrParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (dstrParams.ReflectDistribBounds() == false)
                        return (ParameterValue)dstrParams.Error;

                    // A fixed static result skips the engine and the output range, returning a
                    // single value.
                    if (dstrParams.IsAllowedFixedTwister() == true)
                        if (dstrParams.IsStaticValue() == true)
                            return (ParameterValue)dstrParams.GetStaticValue();

                }


            }
            
            


            int rc_rows = 1, rc_cols = 1;
            // The count is rows times columns of the caller. A value of 1 selects the scalar call,
            // and anything larger fills a buffer of that size.
            int OutputCellsCount = Utils.GetOutputCellsCount(out rc_rows, out rc_cols, ref context);


            byte byRes = 0;


            // single value
            if (OutputCellsCount == 1)
            {
                double dtRC;

                if (dstrParams == null) // no reflecting params are used
                    byRes = LantarioLogistic_Core(out dtRC, dtAlpha, dtBeta, ref dtU,
                              null, null, null, null,
                              -1, error_buffer);
                else
                {
                    // The shift array is passed only when UseShiftValue is set.
                    byRes = LantarioLogistic_Core(out dtRC, dtAlpha, dtBeta, ref dtU, 
                                  dstrParams.pBoundsMode, dstrParams.pMin, dstrParams.pMax, dstrParams.UseShiftValue == true ? dstrParams.pShift : null,
                                  -1, error_buffer);

                    dstrParams = null;
                }

                if (byRes == 0)
                {
                    return (ParameterValue)Utils.ReturnErrorStr(ref error_buffer);
                }
                // double.MaxValue and double.MinValue act as markers for unbounded results. They
                // are checked before is_infinity so each gets its own text.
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
                byRes = LantarioLogisticArray_Core(inbuffer, OutputCellsCount, dtAlpha, dtBeta, ref dtU, 
                                          null, null, null, null,
                                          -1, error_buffer);
            else
            {
                byRes = LantarioLogisticArray_Core(inbuffer, OutputCellsCount, dtAlpha, dtBeta, ref dtU, 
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
			// The fill is row-major. For a 3x2 range, cell [2,1] takes inbuffer[5].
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
