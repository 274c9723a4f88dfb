/*
 * Provides two functions that ask the native core to pick the best fit object from a range,
 * passing TypeOfObject 2. LantarioTimeOptimalFitObject returns the text of that fit object.
 * LantarioTimeOptimalFit goes further: it hands the chosen fit-object string to a second native
 * call that fills one value per cell of the calling range, using an optional U. It returns a
 * number for a single cell and a matrix otherwise. Each class reports a failed native call through
 * its own static error buffer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
	/// <summary>
	/// Volatile, so both native calls run again on every recalculation. Its arguments are the
	/// range, IC and an optional U, in that order.
	/// </summary>
	public class LantarioTimeOptimalFit : ICustomFunction {
        private readonly ParameterInfo[] functionParameters;

		[DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioOptimalFitObject_Index_LIBCore", 
			CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
	    public static extern Byte LantarioOptimalFitObject_Index_LIBCore(
        out Int32 OptimalFitObjectIndex,
        [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 4)]String[] FitObjects,
        [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 4)]String[] FitObjectsFormulas,
        [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 4)]String[] FitObjectRefs,

        Int32 nCountOfFitObjects,
        Int32 IC,
        Int32 TypeOfObject,
        [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1, SizeParamIndex = 6)]Byte[] error_buffer
        );

		/// <summary>
		/// The trailing parameters default to null and -1, so Evaluate passes only the distribution
		/// string and U and names error_bufer explicitly. The bounds and shift arrays it omits
		/// reach the core as null.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioSimulate_LIBCore", CharSet = CharSet.Unicode)]
		public static extern Byte LantarioSimulate_LIBCore(
		[MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 1), In, Out]Double[] rc, Int32 rc_len,
		Int32 OutRows, Int32 OutCols,

		[MarshalAs(UnmanagedType.LPWStr)]String lpstrDistribution,
		[MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 6)]Double[] pU = null,
		[MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4, SizeParamIndex = 6)]Int32[] pBoundsMode = null,
		[MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 6)]Double[] pMin = null,
		[MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 6)]Double[] pMax = null,
		[MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 6)]Double[] pShiftValue = null,

		Int32 idTwister = -1,
		[MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1, SizeParamIndex = 7)]Byte[] error_bufer = null
		);

		/// <summary>
		/// Static and shared by both native calls in Evaluate and by every instance of this class.
		/// </summary>
		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		/// <summary>
		/// Index of the optional U argument in the parameters list; the range and IC occupy indices
		/// 0 and 1.
		/// </summary>
		static public int BaseParametersCount = 2;

		string functionName = "LantarioTimeOptimalFit";

		public LantarioTimeOptimalFit() {
            functionParameters = new ParameterInfo[]
			{
				new ParameterInfo(ParameterType.Array, ParameterAttributes.Required){ConvertEmptyValueToZero = false},
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
				// [OPTIONAL] Number U (only uncertain distribution)
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
			};
		}

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{   
			Int32 InRows = 1, InCols = 1;
			// Both are out arguments, so the initial 1s are replaced by the calling range's shape.
			Int32 cellsCount = Utils.GetOutputCellsCount(out InRows, out InCols, ref context);

			// -1.0 is what the core receives when argument 2 is absent or missing.
			Double U = -1.0;

			// U is parsed before the range and IC, so an invalid U is reported first.
			if (parameters.Count > BaseParametersCount) {
				// [ PARAM 2 ] U / Uncertainty
				if (!Utils.param_is_missing(parameters[BaseParametersCount]) )
				{	
					if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U) )
						return "Error: U is not valid";
				}
			}

			String[] argFitObjects;
			String[] refRngs = null;
			String[] formulaRngs = null;

            if(!Utils.GetFitDistributionsArray(parameters[0], out argFitObjects, out formulaRngs, out refRngs))
				return "Error: {FitObjects} is not valid" ;

			int IC = 0;

			// IC is declared optional but is enforced here: with fewer than two arguments the IC
			// error is returned.
			if (parameters.Count < 2 || !Utils.coerce_to_int(parameters[1], ref IC))
				return "Error: IC must be a valid integer in [1..3]" ;

			int nCountOfFitObjects = formulaRngs == null ? 0 :  formulaRngs.Count() ;

			int OptimalFitObjectIndex;

			// Passes TypeOfObject 2, whereas LantarioOptimalFitObject passes 1.
			Byte rc = LantarioOptimalFitObject_Index_LIBCore( 
				out OptimalFitObjectIndex, 
				argFitObjects, 
				refRngs, 
				formulaRngs, 
				nCountOfFitObjects,
				IC,
				2,
				error_buffer 
				);

			if (rc == 0)
			{
				return Utils.ReturnErrorStr( ref error_buffer );
			}

			if (argFitObjects == null)
				return "N/A";

			// U is always wrapped in a one-element array, so the simulation call never receives a
			// null pU.
			Double[] U_Param = { U };
			string OptimalFitValue = argFitObjects[OptimalFitObjectIndex] ;

				Double[] output_values = new Double[cellsCount];

				// rc and the shared error_buffer are reused for this second call. The chosen fit
				// object's text is passed as the distribution string, and the output shape is
				// passed with it.
				rc = LantarioSimulate_LIBCore(
					output_values, cellsCount, InRows, InCols, 
					OptimalFitValue,
					U_Param,
					error_bufer: error_buffer
					);

			if (rc == 0)
			{
				return Utils.ReturnErrorStr( ref error_buffer );
			}

			// If output is only one cell, then return a number
			if (cellsCount == 1)
				return Utils.return_distrib_value( output_values[0] );

			{
				DevExpress.Spreadsheet.CellValue[,] return_matrix = new DevExpress.Spreadsheet.CellValue[InRows, InCols]; // El número de filas y columnas del resultado que se escribirá en las hojas de cálc

				// Fills every cell row-major. With InRows 2 and InCols 2, output_values[0..3] go
				// to [0,0], [0,1], [1,0] and [1,1]. It relies on output_values holding
				// InRows*InCols entries.
				int idx = 0;
				for (int ir = 0; ir < InRows; ir++)
				{
					for (int ic = 0; ic < InCols; ic++)
						return_matrix[ir, ic] = Utils.return_distrib_value(output_values[idx++]);
				}
				return return_matrix;
			}
		}

		string IFunction.GetName(CultureInfo culture)
		{
			return functionName;
		}
	}

	/// <summary>
	/// Same as LantarioOptimalFitObject, but ranks time-series fit objects, with TypeOfObject 2.
	/// </summary>
	public class LantarioTimeOptimalFitObject : ICustomFunction {
        private readonly ParameterInfo[] functionParameters;

		[DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioOptimalFitObject_Index_LIBCore", 
			CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
	    public static extern Byte LantarioOptimalFitObject_Index_LIBCore(
        out Int32 OptimalFitObjectIndex,
        [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 4)]String[] FitObjects,
        [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 4)]String[] FitObjectsFormulas,
        [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 4)]String[] FitObjectRefs,

        Int32 nCountOfFitObjects,
        Int32 IC,
        Int32 TypeOfObject,
        [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1, SizeParamIndex = 6)]Byte[] error_buffer
        );

		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		string functionName = "LantarioTimeOptimalFitObject";

		public LantarioTimeOptimalFitObject() {
            functionParameters = new ParameterInfo[]
			{
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required){ConvertEmptyValueToZero = false},
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ConvertEmptyValueToZero = false}
			};
		}

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
        bool IFunction.Volatile { get { return false; } }

        /// <summary>
        /// Same flow as LantarioOptimalFitObject.Evaluate. The only difference is the object type
        /// passed to the core.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{   
			String[] argFitObjects;
			String[] refRngs = null;
			String[] formulaRngs = null;

            if(!Utils.GetFitDistributionsArray(parameters[0], out argFitObjects, out formulaRngs, out refRngs))
				return "Error: {FitObjects} is not valid" ;

			int IC = 0;
			if (!Utils.coerce_to_int(parameters[1], ref IC))
				return "Error: IC must be a valid integer in [1..3]" ;

			// A null formula array sends a count of 0 even when fit objects were parsed.
			int nCountOfFitObjects = formulaRngs == null ? 0 :  formulaRngs.Length ;
			int OptimalFitObjectIndex;

			// TypeOfObject 2 is the only argument that differs from the call in
			// LantarioOptimalFitObject.
			Byte rc = LantarioOptimalFitObject_Index_LIBCore( 
				out OptimalFitObjectIndex, 
				argFitObjects, 
				refRngs, 
				formulaRngs, 
				nCountOfFitObjects,
				IC,
				2,
				error_buffer 
				);

			if (rc == 0)
			{
				return Utils.ReturnErrorStr( ref error_buffer );
			}

			if (argFitObjects == null)
			return "N/A";

			// The returned index is used as a zero-based position into argFitObjects.
			return argFitObjects[OptimalFitObjectIndex];

		}

		string IFunction.GetName(CultureInfo culture)
		{
			return functionName;
		}
	}
}
