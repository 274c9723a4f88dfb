/*
 * Exposes five spreadsheet functions that hand a data array to native fitting routines and spread
 * the routines' results over the cells the formula occupies. Each class declares its argument list
 * for the DevExpress engine. Its Evaluate method follows one fixed path: size the output from the
 * calling range, convert the data argument, get truncation bounds from Utils.CheckTruncData, read
 * the optional arguments in order, call the imported routine, then copy the flat result array into
 * a two-dimensional CellValue grid. The native call has to come after the output count is known,
 * because the result buffer is allocated with that many slots and its length is passed along.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
	/// <summary>
	/// Spreadsheet function that sends a data array, plus optional Uncertainty, U, Min and Max, to
	/// LantarioBeta4Fit_Core and returns the results as an array spanning the formula's cells.
	/// </summary>
	public class LantarioBeta4Fit : ICustomFunction
	{
		/// <summary>
		/// Argument descriptors in sheet order. Evaluate reads parameters by these same positions,
		/// so reordering entries here means reordering the index reads there too.
		/// </summary>
		readonly ParameterInfo[] functionParameters;
	    private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];


		/// <summary>
		/// Imported native fit. Evaluate allocates rc with rc_len slots and reads results from it
		/// only after a return of 1. Only the length is passed, not the array bound, so rc must
		/// really hold rc_len doubles.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioBeta4Fit_Core", CharSet = CharSet.Unicode)]
		public static extern byte LantarioBeta4Fit_Core(int idTwister, double[] rc, double[] data, int data_len, double Min = 1e+100, double Max = 1e+100, int[] uncertainty = null , double cMin = 1e+100, double cMax = 1e+100, double U = 1e+100,
			int rc_len = 1, byte bCahingFunction = 0);
		/// <summary>
		/// Reported to the spreadsheet through both Name and GetName.
		/// </summary>
		string functionName = "LantarioBeta4Fit";

		public LantarioBeta4Fit()
		{
			// ConvertEmptyValueToZero = false keeps blank arguments from arriving in Evaluate as
			// 0. The sheet order here (data, Uncertainty, U, Min, Max) is not the order the native
			// call takes.
			this.functionParameters = new ParameterInfo[7] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },      // reg_data
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },     // Uncertainty  ~1
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },     // U ~0
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },     // Min ~ 0
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },     // Max ~ 0
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },     // ConstantMin ~ 0
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }      // Constant Max ~ 0
            };
		}
		public string Name { get { return functionName; } }

		ParameterInfo[] IFunction.Parameters { get { return this.functionParameters; } }
		/// <summary>
		/// A single Value return type is declared even though Evaluate hands back a CellValue grid
		/// that fills a range.
		/// </summary>
		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }	
		
		/// <summary>
		/// Marked volatile, so the engine recomputes it on every recalculation rather than only
		/// when its inputs change.
		/// </summary>
		bool IFunction.Volatile { get { return true; } }

		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			string cell_reference;
			int rows_count = 0, columns_count = 0;
			// rows_count and columns_count describe the range holding the formula, and cells_count
			// is the number of results requested. All three must be known before the native buffer
			// is allocated.
			int cells_count = Utils.GetOutputCellsCount(out cell_reference, out rows_count, out columns_count, ref context);    // dimensions for returned array and output cells count
			double[] reg_data; int reg_data_len;

			// The required data argument is flattened into reg_data. If that fails, an error
			// string is returned and the native code is never called.
			if (!CDigitsArray.InitSingleDimArray(parameters[0], out reg_data, out reg_data_len))     // convert input array...
				return Utils.ReturnErrorStr("Error: data must be a valid array!");
			double cMin, cMax;
			// The truncation bounds cMin and cMax come from this helper, not from the argument
			// list.
			Utils.CheckTruncData(out cMin, out cMax);

			bool uncertainty = false;
			// An optional argument is read only when the call supplied at least that many
			// arguments; otherwise its default stays. An unreadable value ends evaluation with a
			// message string returned to the cell.
			if (parameters.Count > 1) { if (!Utils.GetDefaultArgBool(parameters[1], ref uncertainty)) return "Error: Uncertainty must boolean"; }

			// Utils.FITPARAM_INFINITY stands for an argument the user left out. In that case it is
			// passed to the native routine unchanged.
			double U = Utils.FITPARAM_INFINITY;
			if (parameters.Count > 2) { if (!Utils.GetDefaultArgDouble(parameters[2], ref U)) return "Error: U must be value in [0,1]"; }

			double Min = Utils.FITPARAM_INFINITY;
			double Max = Utils.FITPARAM_INFINITY;
			// Sheet positions 3 and 4 hold Min and Max. When only Min is given, Max keeps its
			// default.
			if (parameters.Count > 3) { if (!Utils.GetDefaultArgDouble(parameters[3], ref Min)) { return "Error: Min is invalid"; } }
			if (parameters.Count > 4) { if (!Utils.GetDefaultArgDouble(parameters[4], ref Max)) { return "Error: Max is invalid"; } }

			// A one-element array, so the flag crosses the native boundary as a pointer to int: 1
			// when uncertainty was requested, 0 otherwise.
			int[] uncertainty_type = { uncertainty ? 1 : 0 };

			// Exactly cells_count slots, matching the rc_len argument passed below.
			double[] rcs = new double[cells_count];  // allocate dinamically memory for many outputs...

                // Arguments follow the import's order, not the sheet's: Min and Max come before
                // the uncertainty flag, and U comes after cMin and cMax. The first and last
                // arguments are fixed at -1 and 0.
                if (1 != LantarioBeta4Fit_Core(-1, rcs, reg_data, reg_data_len,
                    Min, Max, uncertainty_type, cMin, cMax, U, cells_count,0))
					return Utils.GetFitCoreError();

			// Results are copied row by row. For a 2 by 3 range with cells_count 6, rcs[0..2] fill
			// row 0 and rcs[3..5] fill row 1. With cells_count 4, copying stops after cell (1,0)
			// and the remaining cells are left unassigned.
			CellValue[,] output_range = new CellValue[rows_count, columns_count];   // return array file...
			int counter = 0;
			for (int i = 0; i < rows_count; ++i)
				for (int j = 0; j < columns_count; ++j)
				{
					output_range[i, j] = rcs[counter++];
					// Stops once every result has been placed, so the loop never reads past the
					// end of rcs when the grid has more cells than there are results.
					if (counter == cells_count) return output_range;
				}
			// Reached only when the grid holds fewer cells than cells_count, including an empty
			// grid. Results beyond the grid's size are not shown.
			return output_range;
		}



		/// <summary>
		/// Returns the same name whatever the culture.
		/// </summary>
		public string GetName(System.Globalization.CultureInfo culture)
		{
			return this.functionName;
		}
	}
}

namespace CyvaTra
{
	/// <summary>
	/// Spreadsheet function that fits a beta-binomial distribution. It follows the same steps as
	/// LantarioBeta4Fit, with s taking the place of Min and Max.
	/// </summary>
	public class LantarioBetaBinomialFit : ICustomFunction
	{
		/// <summary>
		/// Descriptor positions match the six entries built in the constructor; index 3 is s.
		/// </summary>
		readonly ParameterInfo[] functionParameters;
	    private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];


		/// <summary>
		/// Takes no Min or Max. The value read as s is passed in the slot this import calls N, and
		/// a return of 1 means success.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioBetaBinomialFit_Core", CharSet = CharSet.Unicode)]
		public static extern byte LantarioBetaBinomialFit_Core(int idTwister, double[] rc, double[] data, int data_len, int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double U = 1e+100, double N = 1e+100,
			int rc_len = 1, byte bCahingFunction = 0);
		string functionName = "LantarioBetaBinomialFit";

		public LantarioBetaBinomialFit()
		{
			// Blank arguments stay blank rather than becoming 0, as in the other fit functions
			// here.
			this.functionParameters = new ParameterInfo[6] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },      // reg_data
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },     // Uncertainty  ~1
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },     // U ~0
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },     // s ~ 0
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },     // ConstantMin ~ 0
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }      // Constant Max ~ 0
            };
		}
		public string Name { get { return functionName; } }

		ParameterInfo[] IFunction.Parameters { get { return this.functionParameters; } }
		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }

		bool IFunction.Volatile { get { return true; } }



		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			string cell_reference;
			int rows_count = 0, columns_count = 0;
			// The output dimensions come from the calling range before any argument is parsed, so
			// the buffer size is fixed for the rest of the call.
			int cells_count = Utils.GetOutputCellsCount(out cell_reference, out rows_count, out columns_count, ref context);    // dimensions for returned array and output cells count
			double[] reg_data; int reg_data_len;

			if (!CDigitsArray.InitSingleDimArray(parameters[0], out reg_data, out reg_data_len))     // convert input array...
				return Utils.ReturnErrorStr("Error: data must be a valid array!");
			double cMin, cMax;
			Utils.CheckTruncData(out cMin, out cMax);

			bool uncertainty = false;
			if (parameters.Count > 1) { if (!Utils.GetDefaultArgBool(parameters[1], ref uncertainty)) return "Error: Uncertainty must boolean"; }

			double U = Utils.FITPARAM_INFINITY;
			if (parameters.Count > 2) { if (!Utils.GetDefaultArgDouble(parameters[2], ref U)) return "Error: U must be value in [0,1]"; }

			double s = Utils.FITPARAM_INFINITY;
			// s is optional. When it is absent, the native routine receives
			// Utils.FITPARAM_INFINITY.
			if (parameters.Count > 3) { if (!Utils.GetDefaultArgDouble(parameters[3], ref s)) return "Error: s must be valid value"; }

			int[] uncertainty_type = { uncertainty ? 1 : 0 };

			double[] rcs = new double[cells_count];  // allocate dinamically memory for many outputs...

                // s goes right after U, into the import's N position. cells_count tells the
                // routine how many slots rcs has.
                if (1 != LantarioBetaBinomialFit_Core(-1, rcs, reg_data, reg_data_len,
                    uncertainty_type, cMin, cMax, U, s, cells_count,0))
					return Utils.GetFitCoreError();

			// Same row-major copy: counter indexes rcs and only advances as cells are assigned.
			CellValue[,] output_range = new CellValue[rows_count, columns_count];   // return array file...
			int counter = 0;
			for (int i = 0; i < rows_count; ++i)
				for (int j = 0; j < columns_count; ++j)
				{
					output_range[i, j] = rcs[counter++];
					if (counter == cells_count) return output_range;
				}
			return output_range;
		}



		public string GetName(System.Globalization.CultureInfo culture)
		{
			return this.functionName;
		}
	}
}

namespace CyvaTra
{
	/// <summary>
	/// Spreadsheet function that passes a data array with optional Uncertainty and U to
	/// LantarioBetaFit_Core and spreads its results over the formula's range. It reads neither
	/// bounds nor s.
	/// </summary>
	public class LantarioBetaFit : ICustomFunction
	{
		readonly ParameterInfo[] functionParameters;
	    private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];


		/// <summary>
		/// This import has no Min, Max or s, so rc_len comes directly after U.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioBetaFit_Core", CharSet = CharSet.Unicode)]
		public static extern byte LantarioBetaFit_Core(int idTwister, double[] rc, double[] data, int data_len, int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double U = 1e+100,
			int rc_len = 1, byte bCahingFunction = 0);
		string functionName = "LantarioBetaFit";

		public LantarioBetaFit()
		{
			// Five descriptors: the required data array, then four optional values read by
			// position.
			this.functionParameters = new ParameterInfo[5] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },      // reg_data
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },     // Uncertainty  ~1
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },     // U ~0
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },     // ConstantMin ~ 0
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }      // Constant Max ~ 0
            };
		}
		public string Name { get { return functionName; } }

		ParameterInfo[] IFunction.Parameters { get { return this.functionParameters; } }
		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }

		bool IFunction.Volatile { get { return true; } }



		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			string cell_reference;
			int rows_count = 0, columns_count = 0;
			// cells_count sizes both the native buffer and the loop's stopping point below.
			int cells_count = Utils.GetOutputCellsCount(out cell_reference, out rows_count, out columns_count, ref context);    // dimensions for returned array and output cells count
			double[] reg_data; int reg_data_len;

			if (!CDigitsArray.InitSingleDimArray(parameters[0], out reg_data, out reg_data_len))     // convert input array...
				return Utils.ReturnErrorStr("Error: data must be a valid array!");
			double cMin, cMax;
			Utils.CheckTruncData(out cMin, out cMax);

			bool uncertainty = false;
			if (parameters.Count > 1) { if (!Utils.GetDefaultArgBool(parameters[1], ref uncertainty)) return "Error: Uncertainty must boolean"; }

			double U = Utils.FITPARAM_INFINITY;
			// U is read from sheet position 2. An unreadable value returns the message string and
			// skips the native call.
			if (parameters.Count > 2) { if (!Utils.GetDefaultArgDouble(parameters[2], ref U)) return "Error: U must be value in [0,1]"; }

			int[] uncertainty_type = { uncertainty ? 1 : 0 };

			double[] rcs = new double[cells_count];  // allocate dinamically memory for many outputs...

                // Any result other than 1 returns Utils.GetFitCoreError before the output grid is
                // created.
                if (1 != LantarioBetaFit_Core(-1, rcs, reg_data, reg_data_len,
                    uncertainty_type, cMin, cMax, U, cells_count,0))
					return Utils.GetFitCoreError();

			CellValue[,] output_range = new CellValue[rows_count, columns_count];   // return array file...
			int counter = 0;
			for (int i = 0; i < rows_count; ++i)
				for (int j = 0; j < columns_count; ++j)
				{
					output_range[i, j] = rcs[counter++];
					if (counter == cells_count) return output_range;
				}
			// Reached only when the grid has fewer cells than cells_count.
			return output_range;
		}



		public string GetName(System.Globalization.CultureInfo culture)
		{
			return this.functionName;
		}
	}
}

namespace CyvaTra
{
	/// <summary>
	/// Spreadsheet function that fits a beta-geometric distribution. Its arguments and flow are the
	/// same as LantarioBetaFit.
	/// </summary>
	public class LantarioBetaGeometricFit : ICustomFunction
	{
		readonly ParameterInfo[] functionParameters;
	    private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];


		/// <summary>
		/// Same parameter layout as LantarioBetaFit_Core, bound to a different entry point.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioBetaGeometricFit_Core", CharSet = CharSet.Unicode)]
		public static extern byte LantarioBetaGeometricFit_Core(int idTwister, double[] rc, double[] data, int data_len, int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double U = 1e+100,
			int rc_len = 1, byte bCahingFunction = 0);
		string functionName = "LantarioBetaGeometricFit";

		public LantarioBetaGeometricFit()
		{
			this.functionParameters = new ParameterInfo[5] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },      // reg_data
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },     // Uncertainty  ~1
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },     // U ~0
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },     // ConstantMin ~ 0
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }      // Constant Max ~ 0
            };
		}
		public string Name { get { return functionName; } }

		ParameterInfo[] IFunction.Parameters { get { return this.functionParameters; } }
		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }

		bool IFunction.Volatile { get { return true; } }



		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			string cell_reference;
			int rows_count = 0, columns_count = 0;
			// Output dimensions are taken from the calling range first; they decide how many
			// results are requested from the native routine.
			int cells_count = Utils.GetOutputCellsCount(out cell_reference, out rows_count, out columns_count, ref context);    // dimensions for returned array and output cells count
			double[] reg_data; int reg_data_len;

			if (!CDigitsArray.InitSingleDimArray(parameters[0], out reg_data, out reg_data_len))     // convert input array...
				return Utils.ReturnErrorStr("Error: data must be a valid array!");
			double cMin, cMax;
			Utils.CheckTruncData(out cMin, out cMax);

			bool uncertainty = false;
			if (parameters.Count > 1) { if (!Utils.GetDefaultArgBool(parameters[1], ref uncertainty)) return "Error: Uncertainty must boolean"; }

			double U = Utils.FITPARAM_INFINITY;
			if (parameters.Count > 2) { if (!Utils.GetDefaultArgDouble(parameters[2], ref U)) return "Error: U must be value in [0,1]"; }

			// 1 when uncertainty was requested, 0 otherwise, passed by pointer through the
			// one-element array.
			int[] uncertainty_type = { uncertainty ? 1 : 0 };

			double[] rcs = new double[cells_count];  // allocate dinamically memory for many outputs...

                // Any result other than 1 ends evaluation with the value from
                // Utils.GetFitCoreError.
                if (1 != LantarioBetaGeometricFit_Core(-1, rcs, reg_data, reg_data_len,
                    uncertainty_type, cMin, cMax, U, cells_count,0))
					return Utils.GetFitCoreError();

			CellValue[,] output_range = new CellValue[rows_count, columns_count];   // return array file...
			int counter = 0;
			// Fills rows left to right, top to bottom, and returns as soon as cells_count results
			// have been placed.
			for (int i = 0; i < rows_count; ++i)
				for (int j = 0; j < columns_count; ++j)
				{
					output_range[i, j] = rcs[counter++];
					if (counter == cells_count) return output_range;
				}
			return output_range;
		}



		public string GetName(System.Globalization.CultureInfo culture)
		{
			// The name does not depend on the culture argument.
			return this.functionName;
		}
	}
}

namespace CyvaTra
{
	/// <summary>
	/// Spreadsheet function that fits a beta-negative-binomial distribution. It follows the same
	/// steps as LantarioBetaBinomialFit, with s passed last before the output length.
	/// </summary>
	public class LantarioBetaNegBinFit : ICustomFunction
	{
		readonly ParameterInfo[] functionParameters;
	    private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];


		/// <summary>
		/// The extra S parameter sits after U. Evaluate fills it from sheet position 3.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioBetaNegBinFit_Core", CharSet = CharSet.Unicode)]
		public static extern byte LantarioBetaNegBinFit_Core(int idTwister, double[] rc, double[] data, int data_len, int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double U = 1e+100, double S = 1e+100,
			int rc_len = 1, byte bCahingFunction = 0);
		string functionName = "LantarioBetaNegBinFit";

		public LantarioBetaNegBinFit()
		{
			// Same six-argument layout as LantarioBetaBinomialFit, with s at index 3.
			this.functionParameters = new ParameterInfo[6] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },      // reg_data
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },     // Uncertainty  ~1
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },     // U ~0
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },     // s ~ 0
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },     // ConstantMin ~ 0
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }      // Constant Max ~ 0
            };
		}
		public string Name { get { return functionName; } }

		ParameterInfo[] IFunction.Parameters { get { return this.functionParameters; } }
		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }

		bool IFunction.Volatile { get { return true; } }



		/// <summary>
		/// Follows the same steps as LantarioBetaBinomialFit.Evaluate; only the imported routine
		/// differs.
		/// </summary>
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			string cell_reference;
			int rows_count = 0, columns_count = 0;
			int cells_count = Utils.GetOutputCellsCount(out cell_reference, out rows_count, out columns_count, ref context);    // dimensions for returned array and output cells count
			double[] reg_data; int reg_data_len;

			if (!CDigitsArray.InitSingleDimArray(parameters[0], out reg_data, out reg_data_len))     // convert input array...
				return Utils.ReturnErrorStr("Error: data must be a valid array!");
			double cMin, cMax;
			Utils.CheckTruncData(out cMin, out cMax);

			bool uncertainty = false;
			if (parameters.Count > 1) { if (!Utils.GetDefaultArgBool(parameters[1], ref uncertainty)) return "Error: Uncertainty must boolean"; }

			double U = Utils.FITPARAM_INFINITY;
			if (parameters.Count > 2) { if (!Utils.GetDefaultArgDouble(parameters[2], ref U)) return "Error: U must be value in [0,1]"; }

			double s = Utils.FITPARAM_INFINITY;
			// When s is omitted, the native routine receives Utils.FITPARAM_INFINITY.
			if (parameters.Count > 3) { if (!Utils.GetDefaultArgDouble(parameters[3], ref s)) return "Error: s must be valid value"; }

			int[] uncertainty_type = { uncertainty ? 1 : 0 };

			double[] rcs = new double[cells_count];  // allocate dinamically memory for many outputs...

                // The order is cMin, cMax, U, s, then the buffer length cells_count and the fixed
                // 0.
                if (1 != LantarioBetaNegBinFit_Core(-1, rcs, reg_data, reg_data_len,
                    uncertainty_type, cMin, cMax, U, s, cells_count,0))
					return Utils.GetFitCoreError();

			// Row-major copy of rcs into the calling range, stopping once cells_count values are
			// placed.
			CellValue[,] output_range = new CellValue[rows_count, columns_count];   // return array file...
			int counter = 0;
			for (int i = 0; i < rows_count; ++i)
				for (int j = 0; j < columns_count; ++j)
				{
					output_range[i, j] = rcs[counter++];
					if (counter == cells_count) return output_range;
				}
			return output_range;
		}



		public string GetName(System.Globalization.CultureInfo culture)
		{
			// Returns the same name for every culture.
			return this.functionName;
		}
	}
}
