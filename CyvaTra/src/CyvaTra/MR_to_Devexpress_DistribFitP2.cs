//=============================================================================================================
//
//  MR_to_Devexpress_DistribFitP2.cs
//  
//  Contains functions that link the Monte Carlo Risk Solver functions to the Devexpress spreadsheet library
//  related to probability distribution fitting
// 
// ============================================================================================================
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices; // for DLLimport
using System.Globalization;

using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using Microsoft.VisualBasic;
using System.Threading;
using DevExpress.Data.Linq;
using NLog.Filters;




namespace CyvaTra
{
#pragma warning disable 1591 // disable warnings on XML comments - i don't want to type it in for each function

    /*****************************************************************/
    /*FITTING DISTRIBUTIONS                                          */
    /*****************************************************************/

    public class LantarioMaxwellFitP : ICustomFunction
    {
        /// <summary>
        /// Binds the native fitting routine. Evaluate treats a return value of 1 as success and
        /// reads rc_len fitted values from rc; any other value is reported through
        /// Utils.GetFitCoreError. The uncertainty flag goes as a one-element int array holding 1 or
        /// 0. Evaluate passes only the first seven arguments, so Shift, UseStartValues and StartVal
        /// go as null and bCahingFunction as 0.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioMaxwellFitP_Core")]
        public static extern byte LantarioMaxwellFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioMaxwellFitP_Core")]
        public static extern byte LantarioMaxwellFitP_Core(out double rc, double[] x, int x_count, double mu, double sigma, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        /// <summary>
        /// Built once per instance in the constructor and handed to the spreadsheet engine. Their
        /// order fixes the positions Evaluate reads by index: 0 is the data range and 1 is the
        /// uncertainty flag.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Returned by both Name and GetName, so the formula name does not vary with the culture.
        /// </summary>
        private string functionName = "LantarioMaxwellFitP"; 
        /// <summary>
        /// Static, so every instance shares it. Evaluate resets it to 1 before each fit, and it
        /// sizes both the native result buffer and the number of output cells written.
        /// </summary>
        public static int rc_len = 1; // number of variables that the simulation can update

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Declares one required array argument followed by three optional scalar arguments. Only
        /// the first is mandatory in a formula.
        /// </summary>
        public LantarioMaxwellFitP()
        {
            this.functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Array) // data
                {
                    // Blank cells in the data range reach Evaluate as empty values rather than
                    // zeros, so InitSingleDimArray does not receive extra 0 data points for
                    // blanks.
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) // uncertainty
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) // cMin
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) // cMax
                {
                    ConvertEmptyValueToZero = false
                }
            };
        }

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
        /// <summary>
        /// Volatile functions are recalculated on every sheet recalculation, not only when their
        /// inputs change, so each recalculation runs the native fit again.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        /// <summary>
        /// Checks the shape of the output range, converts the data range to a double array, and
        /// collects the truncation bounds and the uncertainty flag. It then runs the native fit and
        /// spreads the rc_len results over the output cells in row-major order. Any failure returns
        /// a text message instead of numbers.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int ColCount;
            int RowCount;
            string strRef;

            // Gets the row and column counts of the range that holds the formula from the
            // evaluation context. These counts decide how many fitted values can be placed.
            Utils.GetOutputCellsCount(out strRef, out RowCount, out ColCount, ref context);

            // Passes 1xN, Nx1 and 1x1 ranges and rejects anything with more than one row and more
            // than one column, for example 2x3. The string converts implicitly to a
            // ParameterValue, so the message appears as the cell's text.
            if (RowCount != 1 && ColCount != 1)
                return ("Output CellRange must be one-dimensional");


            double[] dValArray = null;
            // Flattens the first argument into dValArray and reports its element count in
            // nSizeArray, which is passed to the native routine as data_len. If parsing fails, the
            // native call is never made.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out dValArray, out int nSizeArray))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            // Resets the shared static before allocating the result buffer, so the buffer length
            // and the rc_len passed to native code agree with this distribution's parameter count.
            rc_len = 1;
            double cMin, cMax;
            // The truncation bounds come from Utils.CheckTruncData through out parameters, not
            // from the third and fourth formula arguments, and are passed straight to the native
            // fit.
            Utils.CheckTruncData(out cMin, out cMax);
            bool bUncertainty = false;
            // The flag stays false, and is sent as 0, when the formula supplies only the data
            // argument. A second argument that cannot be read as a boolean ends evaluation with a
            // text error.
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty)) return ("Error: Uncertainty must boolean");
            }

            // Call the core function
            double[] value = new double[rc_len];
            // The native routine fills value in place. The fitted numbers are read from the buffer
            // only when the return byte is exactly 1.
            if (1 != LantarioMaxwellFitP_Core(value, rc_len, dValArray, nSizeArray, new int[1] { bUncertainty ? 1 : 0}, cMin, cMax))
                return (Utils.GetFitCoreError());

            // Sized to the whole output range even when it holds more cells than there are fitted
            // values. Cells beyond rc_len keep the array's default element.
            CellValue[,] ret = new CellValue[RowCount,ColCount];
            int k = 0;
            // Fills row by row and stops as soon as all rc_len values are placed. With rc_len 1,
            // the first cell ret[0,0] gets value[0], k becomes 1 and the method returns at once.
            for (int i = 0; i < RowCount; i++)
                for (int j = 0; j < ColCount; j++)
                {
                    ret[i, j] = value[k++];
                    if (k == rc_len)
                        return (ret);
                }
            // Reached only if the loops end before k reaches rc_len. That means the output range
            // had fewer cells than fitted values, and the extra values are dropped.
            return (ret); // to suppress warning
        }

        /// <summary>
        /// Ignores culture and returns the same fixed name that Name exposes.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }  // end public class LantarioMaxwellFitP


    /// <summary>
    /// Spreadsheet function with the same argument layout and control flow as LantarioMaxwellFitP,
    /// but it calls its own native entry point and returns two fitted values instead of one.
    /// </summary>
    public class LantarioNCChiSqFitP : ICustomFunction
    {
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioNCChiSqFitP_Core")]
        public static extern byte LantarioNCChiSqFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioNCChiSqFitP_Core")]
        public static extern byte LantarioNCChiSqFitP_Core(out double rc, double[] x, int x_count, double mu, double sigma, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioNCChiSqFitP";
        /// <summary>
        /// Two fitted values come back from native code. Evaluate resets this shared static to 2
        /// before each fit.
        /// </summary>
        public static int rc_len = 2; // number of variables that the simulation can update

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public LantarioNCChiSqFitP()
        {
            this.functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Array) // data
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) // uncertainty
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) // cMin
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) // cMax
                {
                    ConvertEmptyValueToZero = false
                }
            };
        }

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int ColCount;
            int RowCount;
            string strRef;

            Utils.GetOutputCellsCount(out strRef, out RowCount, out ColCount, ref context);

            // A 2x2 range is rejected here even though it has enough cells for both results. Only
            // a single row or a single column is accepted.
            if (RowCount != 1 && ColCount != 1)
                return ("Output CellRange must be one-dimensional");


            double[] dValArray = null;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out dValArray, out int nSizeArray))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            // Must match the length of value and the rc_len argument, because the native routine
            // writes that many doubles into the buffer.
            rc_len = 2;
            double cMin, cMax;
            Utils.CheckTruncData(out cMin, out cMax);
            bool bUncertainty = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty)) return ("Error: Uncertainty must boolean");
            }

            // Call the core function
            double[] value = new double[rc_len];
            // Passes the bounds from CheckTruncData explicitly, so the 1e+100 defaults in the
            // declaration are not used in this call.
            if (1 != LantarioNCChiSqFitP_Core(value, rc_len, dValArray, nSizeArray, new int[1] { bUncertainty ? 1 : 0 }, cMin, cMax))
                return (Utils.GetFitCoreError());

            CellValue[,] ret = new CellValue[RowCount, ColCount];
            int k = 0;
            // For a 3x1 column range: i=0 puts value[0] in ret[0,0], i=1 puts value[1] in
            // ret[1,0], k reaches 2 and the method returns, leaving ret[2,0] unset.
            for (int i = 0; i < RowCount; i++)
                for (int j = 0; j < ColCount; j++)
                {
                    ret[i, j] = value[k++];
                    if (k == rc_len)
                        return (ret);
                }
            // Reached with a 1x1 range: only value[0] is placed and the second fitted value is not
            // shown.
            return (ret); // to suppress warning
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }  // end public class LantarioNCChiSqFitP


    /// <summary>
    /// Same structure as the other fit functions here, bound to the LantarioNCFFitP_Core entry
    /// point and returning three fitted values.
    /// </summary>
    public class LantarioNCFFitP : ICustomFunction
    {
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioNCFFitP_Core")]
        public static extern byte LantarioNCFFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioNCFFitP_Core")]
        public static extern byte LantarioNCFFitP_Core(out double rc, double[] x, int x_count, double mu, double sigma, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioNCFFitP";
        /// <summary>
        /// Three fitted values come back from native code. Evaluate resets this shared static to 3
        /// before each fit.
        /// </summary>
        public static int rc_len = 3; // number of variables that the simulation can update

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public LantarioNCFFitP()
        {
            this.functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Array) // data
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) // uncertainty
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) // cMin
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) // cMax
                {
                    ConvertEmptyValueToZero = false
                }
            };
        }

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int ColCount;
            int RowCount;
            string strRef;

            Utils.GetOutputCellsCount(out strRef, out RowCount, out ColCount, ref context);

            if (RowCount != 1 && ColCount != 1)
                return ("Output CellRange must be one-dimensional");


            double[] dValArray = null;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out dValArray, out int nSizeArray))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            // Sets the result count before the buffer below is allocated, so native code receives
            // a three-element array and rc_len 3.
            rc_len = 3;
            double cMin, cMax;
            Utils.CheckTruncData(out cMin, out cMax);
            bool bUncertainty = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty)) return ("Error: Uncertainty must boolean");
            }

            // Call the core function
            double[] value = new double[rc_len];
            // Any return byte other than 1 discards the buffer contents and returns the text built
            // by Utils.GetFitCoreError.
            if (1 != LantarioNCFFitP_Core(value, rc_len, dValArray, nSizeArray, new int[1] { bUncertainty ? 1 : 0 }, cMin, cMax))
                return (Utils.GetFitCoreError());

            CellValue[,] ret = new CellValue[RowCount, ColCount];
            int k = 0;
            // For a 1x4 row range: value[0], value[1] and value[2] fill ret[0,0] to ret[0,2], k
            // reaches 3 and the method returns, leaving ret[0,3] unset.
            for (int i = 0; i < RowCount; i++)
                for (int j = 0; j < ColCount; j++)
                {
                    ret[i, j] = value[k++];
                    if (k == rc_len)
                        return (ret);
                }
            // Reached when the range holds one or two cells: only the first one or two fitted
            // values are written.
            return (ret); // to suppress warning
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }  // end public class LantarioNCFFitP

    /// <summary>
    /// Same structure as the other fit functions here, bound to LantarioNegBinFitP_Core and
    /// returning two fitted values.
    /// </summary>
    public class LantarioNegBinFitP : ICustomFunction
    {
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioNegBinFitP_Core")]
        public static extern byte LantarioNegBinFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioNegBinFitP_Core")]
        public static extern byte LantarioNegBinFitP_Core(out double rc, double[] x, int x_count, double mu, double sigma, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioNegBinFitP";
        /// <summary>
        /// Two fitted values are expected from native code. Evaluate resets this shared static to 2
        /// before each fit.
        /// </summary>
        public static int rc_len = 2; // number of variables that the simulation can update

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public LantarioNegBinFitP()
        {
            this.functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Array) // data
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) // uncertainty
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) // cMin
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) // cMax
                {
                    ConvertEmptyValueToZero = false
                }
            };
        }

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int ColCount;
            int RowCount;
            string strRef;

            Utils.GetOutputCellsCount(out strRef, out RowCount, out ColCount, ref context);

            if (RowCount != 1 && ColCount != 1)
                return ("Output CellRange must be one-dimensional");


            double[] dValArray = null;
            // nSizeArray, not the length of the spreadsheet range, is passed as data_len, so the
            // native fit sees only the elements InitSingleDimArray produced.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out dValArray, out int nSizeArray))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            rc_len = 2;
            double cMin, cMax;
            Utils.CheckTruncData(out cMin, out cMax);
            bool bUncertainty = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty)) return ("Error: Uncertainty must boolean");
            }

            // Call the core function
            double[] value = new double[rc_len];
            // The uncertainty flag goes as a fresh one-element array built on each call, holding 1
            // when bUncertainty is true and 0 otherwise.
            if (1 != LantarioNegBinFitP_Core(value, rc_len, dValArray, nSizeArray, new int[1] { bUncertainty ? 1 : 0 }, cMin, cMax))
                return (Utils.GetFitCoreError());

            CellValue[,] ret = new CellValue[RowCount, ColCount];
            int k = 0;
            // Output order follows value: in a row range, value[0] lands in the leftmost cell; in
            // a column range, it lands in the top cell.
            for (int i = 0; i < RowCount; i++)
                for (int j = 0; j < ColCount; j++)
                {
                    ret[i, j] = value[k++];
                    if (k == rc_len)
                        return (ret);
                }
            return (ret); // to suppress warning
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }  // end public class LantarioNegBinFitP

    /// <summary>
    /// Same structure as the other fit functions here, bound to LantarioNormalFitP_Core and
    /// returning two fitted values.
    /// </summary>
    public class LantarioNormalFitP : ICustomFunction
    {
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioNormalFitP_Core")]
        public static extern byte LantarioNormalFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioNormalFitP_Core")]
        public static extern byte LantarioNormalFitP_Core(out double rc, double[] x, int x_count, double mu, double sigma, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioNormalFitP";
        /// <summary>
        /// Two fitted values come back from native code. Evaluate resets this shared static to 2
        /// before each fit.
        /// </summary>
        public static int rc_len = 2; // number of variables that the simulation can update

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public LantarioNormalFitP()
        {
            this.functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Array) // data
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) // uncertainty
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) // cMin
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) // cMax
                {
                    ConvertEmptyValueToZero = false
                }
            };
        }

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int ColCount;
            int RowCount;
            string strRef;

            Utils.GetOutputCellsCount(out strRef, out RowCount, out ColCount, ref context);

            if (RowCount != 1 && ColCount != 1)
                return ("Output CellRange must be one-dimensional");


            double[] dValArray = null;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out dValArray, out int nSizeArray))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            // Reset on every call because the field is static and public, so the buffer length is
            // fixed here rather than taken from whatever value the field held before.
            rc_len = 2;
            double cMin, cMax;
            Utils.CheckTruncData(out cMin, out cMax);
            bool bUncertainty = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty)) return ("Error: Uncertainty must boolean");
            }

            // Call the core function
            double[] value = new double[rc_len];
            // On success, value holds the two fitted numbers in the order the native routine
            // writes them, and that order is the order they appear in the cells.
            if (1 != LantarioNormalFitP_Core(value, rc_len, dValArray, nSizeArray, new int[1] { bUncertainty ? 1 : 0 }, cMin, cMax))
                return (Utils.GetFitCoreError());

            CellValue[,] ret = new CellValue[RowCount, ColCount];
            int k = 0;
            // For a 1x2 range: ret[0,0] gets value[0], ret[0,1] gets value[1], k reaches 2 and the
            // method returns with every cell filled.
            for (int i = 0; i < RowCount; i++)
                for (int j = 0; j < ColCount; j++)
                {
                    ret[i, j] = value[k++];
                    if (k == rc_len)
                        return (ret);
                }
            // Reached only with a single-cell range: one fitted value is shown and the second is
            // not written.
            return (ret); // to suppress warning
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }  // end public class LantarioNormalFitP

    /// <summary>
    /// Same structure as the other fit functions here, bound to LantarioNormalMixFitP_Core and
    /// returning three fitted values.
    /// </summary>
    public class LantarioNormalMixFitP : ICustomFunction
    {
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioNormalMixFitP_Core")]
        public static extern byte LantarioNormalMixFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioNormalMixFitP_Core")]
        public static extern byte LantarioNormalMixFitP_Core(out double rc, double[] x, int x_count, double mu, double sigma, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioNormalMixFitP";
        /// <summary>
        /// Three fitted values come back from native code. Evaluate resets this shared static to 3
        /// before each fit.
        /// </summary>
        public static int rc_len = 3; // number of variables that the simulation can update

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public LantarioNormalMixFitP()
        {
            this.functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Array) // data
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) // uncertainty
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) // cMin
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) // cMax
                {
                    ConvertEmptyValueToZero = false
                }
            };
        }

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int ColCount;
            int RowCount;
            string strRef;

            Utils.GetOutputCellsCount(out strRef, out RowCount, out ColCount, ref context);

            if (RowCount != 1 && ColCount != 1)
                return ("Output CellRange must be one-dimensional");


            double[] dValArray = null;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out dValArray, out int nSizeArray))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            // Set before value is allocated so the three-element buffer and the rc_len argument
            // agree.
            rc_len = 3;
            double cMin, cMax;
            Utils.CheckTruncData(out cMin, out cMax);
            bool bUncertainty = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty)) return ("Error: Uncertainty must boolean");
            }

            // Call the core function
            double[] value = new double[rc_len];
            // Only the first overload is used here, and the bounds come from CheckTruncData, not
            // from the optional third and fourth arguments.
            if (1 != LantarioNormalMixFitP_Core(value, rc_len, dValArray, nSizeArray, new int[1] { bUncertainty ? 1 : 0 }, cMin, cMax))
                return (Utils.GetFitCoreError());

            CellValue[,] ret = new CellValue[RowCount, ColCount];
            int k = 0;
            // For a 5x1 column range: rows 0 to 2 receive value[0] to value[2], k reaches 3 and
            // the method returns, leaving rows 3 and 4 unset.
            for (int i = 0; i < RowCount; i++)
                for (int j = 0; j < ColCount; j++)
                {
                    ret[i, j] = value[k++];
                    if (k == rc_len)
                        return (ret);
                }
            // Reached when the range has fewer than three cells, in which case the trailing fitted
            // values are dropped.
            return (ret); // to suppress warning
        }

        /// <summary>
        /// Ignores culture and returns the same fixed name that Name exposes.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }  // end public class LantarioNormalMixFitP


#pragma warning restore  // re-enable warnings
}
