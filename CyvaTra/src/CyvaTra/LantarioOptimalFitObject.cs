/*
 * Exposes five spreadsheet functions that pass a range of fit objects to the native core library.
 * The first returns the fit object the core picks; the other four each return one statistic. Every
 * Evaluate follows the same path. Utils.GetFitDistributionsArray splits parameter 0 into three
 * parallel string arrays, and the count is taken from the formula array. The native entry point is
 * then called with an IC code that is either user-supplied or fixed. A zero return byte turns the
 * class's static error buffer into the returned error string. LantarioOptimalFitObject reads IC
 * from its second argument and returns a string, while the other four fix IC and return a double.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using CyvaTra;
using System.Linq;
using DevExpress.Spreadsheet;
namespace CyvaTra
{
	/// <summary>
	/// Two-argument function taking a fit-object range and an IC code. It returns the text of the
	/// fit object at the index the native core chooses, passing TypeOfObject 1.
	/// </summary>
	public class LantarioOptimalFitObject : ICustomFunction {
        /// <summary>
        /// Built once in the constructor and handed to the spreadsheet engine through
        /// IFunction.Parameters. Its order fixes which index of Evaluate's parameters list holds
        /// each argument.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

		/// <summary>
		/// Native entry point. Evaluate treats a return of 0 as failure, and in that case reads a
		/// message from error_buffer. On success the chosen position arrives through
		/// OptimalFitObjectIndex. The three string arrays are marshalled as arrays of UTF-16 string
		/// pointers, with their length passed separately.
		/// </summary>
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
		/// Static, so one buffer is shared by every instance and every call of this class.
		/// Utils.ReturnErrorStr reads the message the core wrote here after a failed call.
		/// </summary>
		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		/// <summary>
		/// Returned by both Name and GetName, so the function carries the same name in every
		/// culture.
		/// </summary>
		string functionName = "LantarioOptimalFitObject";

		public LantarioOptimalFitObject() {
            // The first argument is an array of fit objects and the second a single IC value.
            // ConvertEmptyValueToZero = false keeps empty cells from arriving as 0.
            functionParameters = new ParameterInfo[]
			{
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required){ConvertEmptyValueToZero = false},
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ConvertEmptyValueToZero = false}
			};
		}

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
        /// <summary>
        /// Not volatile, so the engine recalculates it only when its inputs change.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }

        /// <summary>
        /// Validation runs in argument order, so a bad range is reported before a bad IC. Each
        /// failure is returned as an error string in the cell rather than thrown.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{   
			String[] argFitObjects;
			String[] refRngs = null;
			String[] formulaRngs = null;

            // Fills the fit-object array plus parallel formula and reference arrays. The formula
            // and reference arrays start as null, and a null formula array is handled below.
            if(!Utils.GetFitDistributionsArray(parameters[0], out argFitObjects, out formulaRngs, out refRngs))
				return "Error: {FitObjects} is not valid" ;

			// Here IC is only checked for being an integer. A value the core rejects comes back as
			// a failed call whose message is read from error_buffer.
			int IC = 0;
			if (!Utils.coerce_to_int(parameters[1], ref IC))
				return "Error: IC must be a valid integer in [1..3]" ;

			// The count comes from the formula array, so a null formula array sends 0 to the core
			// even if fit objects were parsed.
			int nCountOfFitObjects = formulaRngs == null ? 0 : formulaRngs.Length;

			int OptimalFitObjectIndex;

			// The core reads the arrays by position: refRngs goes into the slot declared as
			// FitObjectsFormulas and formulaRngs into the FitObjectRefs slot. Keep this order when
			// editing.
			Byte rc = LantarioOptimalFitObject_Index_LIBCore( 
				out OptimalFitObjectIndex, 
				argFitObjects, 
				refRngs, 
				formulaRngs, 
				nCountOfFitObjects,
				IC,
				1,
				error_buffer 
				);

			// A zero byte marks failure. The message is then taken from the shared buffer that
			// this call has just written.
			if (rc == 0)
			{
				return Utils.ReturnErrorStr( ref error_buffer );
			}

			// This check runs after the native call. A range that parsed but yielded no fit-object
			// array gives N/A instead of an index lookup.
			if (argFitObjects == null)
				return "N/A";

			// The native index is used directly as a zero-based position, e.g. index 2 over {A, B,
			// C} returns C.
			return argFitObjects[OptimalFitObjectIndex];

		}

		string IFunction.GetName(CultureInfo culture)
		{
			return functionName;
		}
	}

	/// <summary>
	/// Single-argument function that returns one double statistic from the native core for a
	/// fit-object range. IC is fixed at 1 and the object type at 7.
	/// </summary>
	public class LantarioOptimalFitAIC : ICustomFunction {
        private readonly ParameterInfo[] functionParameters;

		[DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioOptimalFit_GetStatisticValue", 
			CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
		public static extern Byte LantarioOptimalFit_GetStatisticValue(
		out Double rc,
		[MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 4)]String[] FitObjects,
		[MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 4)]String[] FitObjectsFormulas,
		[MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 4)]String[] FitObjectRefs,

		Int32 nCountOfFitObjects,
		Int32 IC,
		Int32 nTypeOfObject,

		[MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1, SizeParamIndex = 7)]Byte[] error_buffer
		);

		/// <summary>
		/// Static, so one buffer is shared across all instances and calls of this class. It holds
		/// the core's message after a failed call.
		/// </summary>
		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		string functionName = "LantarioOptimalFitAIC";

		public LantarioOptimalFitAIC() {
            functionParameters = new ParameterInfo[]
			{
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required){ConvertEmptyValueToZero = false}
			};
		}

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
        bool IFunction.Volatile { get { return false; } }

        /// <summary>
        /// Same parsing as LantarioOptimalFitObject.Evaluate, but without an IC argument. The
        /// statistic comes back through the out double and is returned as a number.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{   
			String[] argFitObjects;
			String[] refRngs = null;
			String[] formulaRngs = null;

            if(!Utils.GetFitDistributionsArray(parameters[0], out argFitObjects, out formulaRngs, out refRngs))
				return "Error: {FitObjects} is not valid" ;

			// Count() on an array yields the same value as Length.
			int nCountOfFitObjects = formulaRngs == null ? 0 : formulaRngs.Count();

			Double rc;

			// IC code 1 and object type 7 are fixed. The sibling statistic classes differ from
			// this call only in the IC code.
			Byte rc_bool = LantarioOptimalFit_GetStatisticValue( 
				out rc, 
				argFitObjects, 
				refRngs, 
				formulaRngs, 
				nCountOfFitObjects,
				1,
				7,
				error_buffer 
				);

			if (rc_bool == 0)
			{
				return Utils.ReturnErrorStr( ref error_buffer );
			}

			return rc;
		}

		string IFunction.GetName(CultureInfo culture)
		{
			return functionName;
		}

	}

	/// <summary>
	/// Same as LantarioOptimalFitAIC except that the IC code passed to the core is 3.
	/// </summary>
	public class LantarioOptimalFitHQIC : ICustomFunction {
        private readonly ParameterInfo[] functionParameters;

		[DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioOptimalFit_GetStatisticValue", 
			CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
		public static extern Byte LantarioOptimalFit_GetStatisticValue(
		out Double rc,
		[MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 4)]String[] FitObjects,
		[MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 4)]String[] FitObjectsFormulas,
		[MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 4)]String[] FitObjectRefs,

		Int32 nCountOfFitObjects,
		Int32 IC,
		Int32 nTypeOfObject,

		[MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1, SizeParamIndex = 7)]Byte[] error_buffer
		);

		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		string functionName = "LantarioOptimalFitHQIC";

		public LantarioOptimalFitHQIC() {
            functionParameters = new ParameterInfo[]
			{
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required){ConvertEmptyValueToZero = false}
			};
		}

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{   
			String[] argFitObjects;
			String[] refRngs = null;
			String[] formulaRngs = null;

            if(!Utils.GetFitDistributionsArray(parameters[0], out argFitObjects, out formulaRngs, out refRngs))
				return "Error: {FitObjects} is not valid" ;

			int nCountOfFitObjects = formulaRngs == null ? 0 : formulaRngs.Count();

			Double rc;

			// Only the IC code 3 differs from the other statistic functions; object type 7 is
			// shared.
			Byte rc_bool = LantarioOptimalFit_GetStatisticValue( 
				out rc, 
				argFitObjects, 
				refRngs, 
				formulaRngs, 
				nCountOfFitObjects,
				3,
				7,
				error_buffer 
				);

			if (rc_bool == 0)
			{
				return Utils.ReturnErrorStr( ref error_buffer );
			}

			return rc;
		}

		string IFunction.GetName(CultureInfo culture)
		{
			return functionName;
		}
	}

	/// <summary>
	/// Same as LantarioOptimalFitAIC except that the IC code passed to the core is 4.
	/// </summary>
	public class LantarioOptimalFitLLH : ICustomFunction {
        private readonly ParameterInfo[] functionParameters;

		[DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioOptimalFit_GetStatisticValue", 
			CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
		public static extern Byte LantarioOptimalFit_GetStatisticValue(
		out Double rc,
		[MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 4)]String[] FitObjects,
		[MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 4)]String[] FitObjectsFormulas,
		[MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 4)]String[] FitObjectRefs,

		Int32 nCountOfFitObjects,
		Int32 IC,
		Int32 nTypeOfObject,

		[MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1, SizeParamIndex = 7)]Byte[] error_buffer
		);

		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		string functionName = "LantarioOptimalFitLLH";

		public LantarioOptimalFitLLH() {
            functionParameters = new ParameterInfo[]
			{
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required){ConvertEmptyValueToZero = false}
			};
		}

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{   
			String[] argFitObjects;
			String[] refRngs = null;
			String[] formulaRngs = null;

            if(!Utils.GetFitDistributionsArray(parameters[0], out argFitObjects, out formulaRngs, out refRngs))
				return "Error: {FitObjects} is not valid" ;

			int nCountOfFitObjects = formulaRngs == null ? 0 : formulaRngs.Count();

			Double rc;

			// IC code 4 with object type 7.
			Byte rc_bool = LantarioOptimalFit_GetStatisticValue( 
				out rc, 
				argFitObjects, 
				refRngs, 
				formulaRngs, 
				nCountOfFitObjects,
				4,
				7,
				error_buffer 
				);

			if (rc_bool == 0)
			{
				return Utils.ReturnErrorStr( ref error_buffer );
			}

			return rc;
		}

		string IFunction.GetName(CultureInfo culture)
		{
			return functionName;
		}

	}

	/// <summary>
	/// Same as LantarioOptimalFitAIC except that the IC code is 2. Across the four statistic
	/// classes, the codes 1 to 4 are each used once.
	/// </summary>
	public class LantarioOptimalFitSIC : ICustomFunction {
        private readonly ParameterInfo[] functionParameters;

		[DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioOptimalFit_GetStatisticValue", 
			CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
		public static extern Byte LantarioOptimalFit_GetStatisticValue(
		out Double rc,
		[MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 4)]String[] FitObjects,
		[MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 4)]String[] FitObjectsFormulas,
		[MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 4)]String[] FitObjectRefs,

		Int32 nCountOfFitObjects,
		Int32 IC,
		Int32 nTypeOfObject,

		[MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1, SizeParamIndex = 7)]Byte[] error_buffer
		);

		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		string functionName = "LantarioOptimalFitSIC";

		public LantarioOptimalFitSIC() {
            functionParameters = new ParameterInfo[]
			{
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required){ConvertEmptyValueToZero = false}
			};
		}

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{   
			String[] argFitObjects;
			String[] refRngs = null;
			String[] formulaRngs = null;

            if(!Utils.GetFitDistributionsArray(parameters[0], out argFitObjects, out formulaRngs, out refRngs))
				return "Error: {FitObjects} is not valid" ;

			int nCountOfFitObjects = formulaRngs == null ? 0 : formulaRngs.Count();

			Double rc;

			// IC code 2 with object type 7.
			Byte rc_bool = LantarioOptimalFit_GetStatisticValue( 
				out rc, 
				argFitObjects, 
				refRngs, 
				formulaRngs, 
				nCountOfFitObjects,
				2,
				7,
				error_buffer 
				);

			if (rc_bool == 0)
			{
				return Utils.ReturnErrorStr( ref error_buffer );
			}

			return rc;
		}

		string IFunction.GetName(CultureInfo culture)
		{
			return functionName;
		}

	}

}
