/*
 * Registers six spreadsheet functions, each of which fits one discrete distribution to a column or
 * row of worksheet data by calling a native fitting routine. Every class follows the same path in
 * Evaluate. It checks that the formula fills one cell, reads the data array and the optional
 * uncertainty flag, and asks the native core for rc_len fitted parameters. If uncertainty is
 * requested it calls the core a second time with the flag set. Both parameter arrays then go to
 * Utils.ReturnDistributionFitObject, which builds the cell's result. The classes differ only in
 * entry point, parameter count, distribution label and, for two of them, one extra native
 * argument.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{

        /// <summary>
        /// Spreadsheet function that fits the LantarioZIPolya distribution. It estimates three
        /// parameters, and its Evaluate result is the fit object built from them.
        /// </summary>
        public class LantarioZIPolyaFitObject : DevExpress.Spreadsheet.Functions.ICustomFunction
        {

            /// <summary>
            /// Argument descriptors reported to the spreadsheet engine through
            /// IFunction.Parameters. They are built once in the constructor and never reassigned.
            /// </summary>
            private readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;
            
            #region SafeDllHandlesAndPointerToArray
            /// <summary>
            /// Native fitting entry point. rc receives rc_len fitted values, and data supplies
            /// data_len observations. The first element of uncertainty selects a point estimate (0)
            /// or an uncertainty draw (1), and a return value of 1 means success.
            /// </summary>
            [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioZIPolyaFitP_Core")]
            public static extern byte LantarioZIPolyaFitP_Core([MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] rc, [In] Int32 rc_len,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] data, [In] Int32 data_len,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4)] int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100/*same default values as in _Core* */,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] Shift = null, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)] byte[] UseStartValues = null,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] StartVal = null,
            byte bCahingFunction = 0/*indicate if the function is called from the Caching Worker Thread!*/
            );
            #endregion

            /// <summary>
            /// Static buffer sized by Utils.ERROR_BUFFERS_SIZE. It is allocated once when the type
            /// is initialized and shared by every instance of this class.
            /// </summary>
            private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
            /// <summary>
            /// Number of fitted parameters. It sizes both output arrays and sets the minimum data
            /// length. Because it is a public static non-readonly field, changing it affects every
            /// instance and every later evaluation.
            /// </summary>
            public static int rc_len = 3;
            /// <summary>
            /// The same string is returned by Name and by GetName, so the function's registered
            /// name does not depend on culture.
            /// </summary>
            private string functionName = "LantarioZIPolyaFitObject";

        /// <summary>
        /// Declares one required array argument and three optional numeric arguments.
        /// ConvertEmptyValueToZero is false on each, so blank cells are not turned into zero before
        /// Evaluate sees them.
        /// </summary>
        public LantarioZIPolyaFitObject()
            {
                this.functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[] {
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(ParameterType.DoubleArray, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    };
                
            }

            #region IFunction Members
            /// <summary>
            /// Public name matching GetName, so callers that do not use the IFunction interface see
            /// the same identifier.
            /// </summary>
            public string Name => functionName;
            DevExpress.Spreadsheet.Functions.ParameterInfo[] DevExpress.Spreadsheet.Functions.IFunction.Parameters { get { return this.functionParameters; } }
            /// <summary>
            /// Declares Double as the return type, although the error paths in Evaluate return
            /// strings and the success path returns whatever ReturnDistributionFitObject produces.
            /// </summary>
            DevExpress.Spreadsheet.Functions.ParameterType DevExpress.Spreadsheet.Functions.IFunction.ReturnType { get { return DevExpress.Spreadsheet.Functions.ParameterType.Double; } }
            /// <summary>
            /// Volatile true makes the spreadsheet re-run Evaluate on every recalculation, so both
            /// native fits run again even when the data cells have not changed.
            /// </summary>
            bool DevExpress.Spreadsheet.Functions.IFunction.Volatile { get { return true; } }

            /// <summary>
            /// Fits the data and returns either an error string or the fit object. The steps run in
            /// order: output-size check, data read, length check, truncation limits, uncertainty
            /// flag, point fit, optional uncertainty fit, and result build. Each check returns
            /// early, so the native core is never called with input that failed an earlier step.
            /// </summary>
            ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(IList<DevExpress.Spreadsheet.Functions.ParameterValue> parameters, DevExpress.Spreadsheet.Functions.EvaluationContext context)
            {
                string strRef;
                int rows = 0;
                int cols = 0;
                // Works out how many cells the calling formula occupies and returns the reference
                // text in strRef. That reference is later passed to ReturnDistributionFitObject.
                // The rows and cols outputs are not used after this call.
                int outputCellsCount = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);
                // A fit object occupies one cell, so any other output size is rejected before any
                // data is read.
                if (outputCellsCount != 1)
                    return "Error: Please select 1 cell";
                double[] data;
                int datalen;
                // Converts the first argument into a flat double array and its length. If the
                // conversion fails, the error goes through Utils.ReturnErrorStr, unlike the other
                // early returns, which are plain strings.
                if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out datalen))
                {
                    return Utils.ReturnErrorStr("Error: data must be a valid array!");
                }
                // The data must hold at least as many points as parameters to estimate. With
                // rc_len 3, two observations are rejected and three are accepted.
                if (datalen < rc_len)
                    return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

                //check the optional inputs
                double cmin, cmax;
                // Supplies the lower and upper truncation limits that both native calls receive as
                // cMin and cMax. Evaluate takes no user argument for them.
                Utils.CheckTruncData(out cmin, out cmax);
                

                // Uncertainty defaults to false, so a formula with only the data argument gets a
                // single point fit.
                bool uncertainty = false;
                if (parameters.Count > 1)
                {//' check if parameter is valid boolean
                    // Reads the second argument into uncertainty through GetDefaultArgBool. A
                    // false return means the value could not be read as a boolean, and the
                    // function stops with an error string.
                    if (!Utils.GetDefaultArgBool(parameters[1], ref uncertainty))
                        return "Error: Uncertainty must boolean";
                }

                // Output buffer for the point fit. The native routine writes the fitted parameters
                // into it in place; double arrays marshal as a pointer to their first element.
                double[] rc = new double[rc_len];
                
                // new int[1] holds a single 0, which requests the point estimate. Shift,
                // UseStartValues and StartVal are left null, and bCahingFunction is 0. Any return
                // value other than 1 counts as failure and is reported through
                // Utils.GetFitCoreError.
                if (LantarioZIPolyaFitP_Core(rc, rc_len, data, datalen, new int[1], cmin, cmax, bCahingFunction: 0) != 1)
                {
                    return Utils.GetFitCoreError();
                }

                // Stays null when uncertainty is false, and it is passed to
                // ReturnDistributionFitObject as null in that case.
                double[] rp_uncert = null;
                if (uncertainty)//we want to create an array for the parameter uncertainty function
                {
                    rp_uncert = new double[rc_len];
                    // Second native call. It differs from the first only in its output array and
                    // in the uncertainty flag, which is 1 here. A failure here discards the point
                    // fit that has already succeeded.
                    if (LantarioZIPolyaFitP_Core(rp_uncert, rc_len, data, datalen, new int[] {1}, cmin, cmax, bCahingFunction: 0) != 1)
                    {
                        return Utils.GetFitCoreError();
                    }
                }

                // Builds the cell result from the caller's reference, the distribution label, the
                // point parameters, the optional uncertainty parameters and the original data.
                return Utils.ReturnDistributionFitObject(strRef, "LantarioZIPolya", rc, rp_uncert, rc_len, data, datalen);
            }

            /// <summary>
            /// The culture argument is ignored, so the same name is returned for every locale.
            /// </summary>
            string DevExpress.Spreadsheet.Functions.IFunction.GetName(CultureInfo culture)
            {
                return functionName; 
            }
            #endregion
        }

        /// <summary>
        /// Spreadsheet function for the LantarioZISkellam fit. Its flow matches the LantarioZIPolya
        /// class step for step, apart from the native entry point and the label passed to the
        /// result builder.
        /// </summary>
        public class LantarioZISkellamFitObject : DevExpress.Spreadsheet.Functions.ICustomFunction
        {
            private readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;
            
            #region SafeDllHandlesAndPointerToArray
            /// <summary>
            /// Native entry point with the same argument layout as LantarioZIPolyaFitP_Core. The rc
            /// buffer it fills must hold rc_len, that is 3, values.
            /// </summary>
            [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioZISkellamFitP_Core")]
            public static extern byte LantarioZISkellamFitP_Core([MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] rc, [In] Int32 rc_len,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] data, [In] Int32 data_len,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4)] int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100/*same default values as in _Core* */,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] Shift = null, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)] byte[] UseStartValues = null,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] StartVal = null,
            byte bCahingFunction = 0/*indicate if the function is called from the Caching Worker Thread!*/
            );
            #endregion

            private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
            /// <summary>
            /// Three parameters are estimated, so data arrays shorter than three points are
            /// rejected in Evaluate.
            /// </summary>
            public static int rc_len = 3;
            private string functionName = "LantarioZISkellamFitObject";

          public LantarioZISkellamFitObject()
            {
                this.functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[] {
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(ParameterType.DoubleArray, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    };
                
            }

            #region IFunction Members
            public string Name => functionName;
            DevExpress.Spreadsheet.Functions.ParameterInfo[] DevExpress.Spreadsheet.Functions.IFunction.Parameters { get { return this.functionParameters; } }
            DevExpress.Spreadsheet.Functions.ParameterType DevExpress.Spreadsheet.Functions.IFunction.ReturnType { get { return DevExpress.Spreadsheet.Functions.ParameterType.Double; } }
            bool DevExpress.Spreadsheet.Functions.IFunction.Volatile { get { return true; } }

            /// <summary>
            /// Validates the input, runs the point fit, optionally runs the uncertainty fit, and
            /// wraps both results. An error string can come from the output size check, the data
            /// conversion, the length check, the boolean check or either native call.
            /// </summary>
            ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(IList<DevExpress.Spreadsheet.Functions.ParameterValue> parameters, DevExpress.Spreadsheet.Functions.EvaluationContext context)
            {
                string strRef;
                int rows = 0;
                int cols = 0;
                int outputCellsCount = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);
                if (outputCellsCount != 1)
                    return "Error: Please select 1 cell";
                double[] data;
                int datalen;
                // A failed conversion of the first argument stops evaluation before any length or
                // flag checks run.
                if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out datalen))
                {
                    return Utils.ReturnErrorStr("Error: data must be a valid array!");
                }
                if (datalen < rc_len)
                    return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

                //check the optional inputs
                double cmin, cmax;
                // The truncation limits are fetched once and reused unchanged by both native
                // calls, so the point fit and the uncertainty fit use the same bounds.
                Utils.CheckTruncData(out cmin, out cmax);
                

                bool uncertainty = false;
                if (parameters.Count > 1)
                {//' check if parameter is valid boolean
                    if (!Utils.GetDefaultArgBool(parameters[1], ref uncertainty))
                        return "Error: Uncertainty must boolean";
                }

                double[] rc = new double[rc_len];
                
                // Point fit. The single-element flag array is zero-initialized by new int[1],
                // which selects the estimate rather than an uncertainty draw.
                if (LantarioZISkellamFitP_Core(rc, rc_len, data, datalen, new int[1], cmin, cmax, bCahingFunction: 0) != 1)
                {
                    return Utils.GetFitCoreError();
                }

                double[] rp_uncert = null;
                if (uncertainty)//we want to create an array for the parameter uncertainty function
                {
                    rp_uncert = new double[rc_len];
                    // Uncertainty fit into its own array, so the point values already held in rc
                    // are left untouched.
                    if (LantarioZISkellamFitP_Core(rp_uncert, rc_len, data, datalen, new int[] {1}, cmin, cmax, bCahingFunction: 0) != 1)
                    {
                        return Utils.GetFitCoreError();
                    }
                }

                // The label "LantarioZISkellam" identifies the distribution in the fit object. It
                // differs from functionName, which carries the FitObject suffix.
                return Utils.ReturnDistributionFitObject(strRef, "LantarioZISkellam", rc, rp_uncert, rc_len, data, datalen);
            }

            string DevExpress.Spreadsheet.Functions.IFunction.GetName(CultureInfo culture)
            {
                return functionName; 
            }

            #endregion
        }

        /// <summary>
        /// Spreadsheet function for the LantarioZTBetaBinomial fit with three estimated parameters.
        /// It is the only class in this group whose native call takes an extra n argument.
        /// </summary>
        public class LantarioZTBetaBinomialFitObject : DevExpress.Spreadsheet.Functions.ICustomFunction
        {
            private readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;
            
            #region SafeDllHandlesAndPointerToArray
            /// <summary>
            /// Unlike the zero-inflated entry points, this signature has an n argument between
            /// Shift and UseStartValues. It defaults to 1e+100, the same default used for cMin and
            /// cMax.
            /// </summary>
            [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioZTBetaBinomialFitP_Core")]
            public static extern byte LantarioZTBetaBinomialFitP_Core([MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] rc, [In] Int32 rc_len,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] data, [In] Int32 data_len,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4)] int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100/*same default values as in _Core* */,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] Shift = null, double n = 1e+100, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)] byte[] UseStartValues = null,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] StartVal = null,
            byte bCahingFunction = 0/*indicate if the function is called from the Caching Worker Thread!*/
            );
            #endregion
            private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
            /// <summary>
            /// Three fitted values are expected from the native routine, and the data must contain
            /// at least three observations.
            /// </summary>
            public static int rc_len = 3;
            private string functionName = "LantarioZTBetaBinomialFitObject";

           public LantarioZTBetaBinomialFitObject()
            {
                this.functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[] {
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(ParameterType.DoubleArray, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    };
                
            }

            #region IFunction Members
            public string Name => functionName;
            DevExpress.Spreadsheet.Functions.ParameterInfo[] DevExpress.Spreadsheet.Functions.IFunction.Parameters { get { return this.functionParameters; } }
            DevExpress.Spreadsheet.Functions.ParameterType DevExpress.Spreadsheet.Functions.IFunction.ReturnType { get { return DevExpress.Spreadsheet.Functions.ParameterType.Double; } }
            bool DevExpress.Spreadsheet.Functions.IFunction.Volatile { get { return true; } }

            /// <summary>
            /// Follows the shared validation-then-fit sequence. Both native calls also pass n
            /// explicitly as 1e+100.
            /// </summary>
            ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(IList<DevExpress.Spreadsheet.Functions.ParameterValue> parameters, DevExpress.Spreadsheet.Functions.EvaluationContext context)
            {
                string strRef;
                int rows = 0;
                int cols = 0;
                int outputCellsCount = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);
                if (outputCellsCount != 1)
                    return "Error: Please select 1 cell";
                double[] data;
                int datalen;
                if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out datalen))
                {
                    return Utils.ReturnErrorStr("Error: data must be a valid array!");
                }
                // Length guard worked through: rc_len is 3, so datalen 2 returns the size error
                // and datalen 3 continues to the truncation limits.
                if (datalen < rc_len)
                    return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

                //check the optional inputs
                double cmin, cmax;
                Utils.CheckTruncData(out cmin, out cmax);
                

                bool uncertainty = false;
                if (parameters.Count > 1)
                {//' check if parameter is valid boolean
                    // Any argument that GetDefaultArgBool cannot read as a boolean ends evaluation
                    // here, before any native work is done.
                    if (!Utils.GetDefaultArgBool(parameters[1], ref uncertainty))
                        return "Error: Uncertainty must boolean";
                }

                double[] rc = new double[rc_len];
                
                // The explicit n: 1e+100 equals the declared default, so the native routine
                // receives the same value it would get if n were omitted.
                if (LantarioZTBetaBinomialFitP_Core(rc, rc_len, data, datalen, new int[1], cmin, cmax, n: 1e+100, bCahingFunction: 0) != 1)
                {
                    return Utils.GetFitCoreError();
                }

                double[] rp_uncert = null;
                if (uncertainty)//we want to create an array for the parameter uncertainty function
                {
                    rp_uncert = new double[rc_len];
                    // The uncertainty draw repeats the point-fit arguments, including n, and
                    // changes only the flag to 1 and the output array.
                    if (LantarioZTBetaBinomialFitP_Core(rp_uncert, rc_len, data, datalen, new int[] {1}, cmin, cmax, n: 1e+100, bCahingFunction: 0) != 1)
                    {
                        return Utils.GetFitCoreError();
                    }
                }

                // Wraps the results under the label "LantarioZTBetaBinomial". When uncertainty was
                // not requested, rp_uncert is null.
                return Utils.ReturnDistributionFitObject(strRef, "LantarioZTBetaBinomial", rc, rp_uncert, rc_len, data, datalen);
            }

            string DevExpress.Spreadsheet.Functions.IFunction.GetName(CultureInfo culture)
            {
                return functionName; 
            }

            #endregion
        }

        /// <summary>
        /// Spreadsheet function for the LantarioZTBetaGeometric fit. It estimates only two
        /// parameters, so it accepts shorter data than the three-parameter classes.
        /// </summary>
        public class LantarioZTBetaGeometricFitObject : DevExpress.Spreadsheet.Functions.ICustomFunction
        {
            private readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;
            
            #region SafeDllHandlesAndPointerToArray
            /// <summary>
            /// Native entry point with the same argument list as the zero-inflated fits and no
            /// extra distribution argument.
            /// </summary>
            [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioZTBetaGeometricFitP_Core")]
            public static extern byte LantarioZTBetaGeometricFitP_Core([MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] rc, [In] Int32 rc_len,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] data, [In] Int32 data_len,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4)] int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100/*same default values as in _Core* */,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] Shift = null, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)] byte[] UseStartValues = null,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] StartVal = null,
            byte bCahingFunction = 0/*indicate if the function is called from the Caching Worker Thread!*/
            );
            #endregion

            private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
            /// <summary>
            /// Two parameters. A single observation is rejected, and two observations are enough to
            /// reach the native call.
            /// </summary>
            public static int rc_len = 2;
            private string functionName = "LantarioZTBetaGeometricFitObject";

          public LantarioZTBetaGeometricFitObject()
            {
                this.functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[] {
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(ParameterType.DoubleArray, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    };
                
           }

            #region IFunction Members
            public string Name => functionName;
            DevExpress.Spreadsheet.Functions.ParameterInfo[] DevExpress.Spreadsheet.Functions.IFunction.Parameters { get { return this.functionParameters; } }
            DevExpress.Spreadsheet.Functions.ParameterType DevExpress.Spreadsheet.Functions.IFunction.ReturnType { get { return DevExpress.Spreadsheet.Functions.ParameterType.Double; } }
            bool DevExpress.Spreadsheet.Functions.IFunction.Volatile { get { return true; } }

            /// <summary>
            /// Same sequence as the other fit functions, but every array and length check uses
            /// rc_len 2.
            /// </summary>
            ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(IList<DevExpress.Spreadsheet.Functions.ParameterValue> parameters, DevExpress.Spreadsheet.Functions.EvaluationContext context)
            {
                string strRef;
                int rows = 0;
                int cols = 0;
                int outputCellsCount = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);
                if (outputCellsCount != 1)
                    return "Error: Please select 1 cell";
                double[] data;
                int datalen;
                if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out datalen))
                {
                    return Utils.ReturnErrorStr("Error: data must be a valid array!");
                }
                // With rc_len 2, datalen 1 returns the size error and datalen 2 passes.
                if (datalen < rc_len)
                    return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

                //check the optional inputs
                double cmin, cmax;
                Utils.CheckTruncData(out cmin, out cmax);
                

                bool uncertainty = false;
                // The flag is read only when a second argument is present, so a one-argument
                // formula skips the check and keeps uncertainty false.
                if (parameters.Count > 1)
                {//' check if parameter is valid boolean
                    if (!Utils.GetDefaultArgBool(parameters[1], ref uncertainty))
                        return "Error: Uncertainty must boolean";
                }

                // Sized to two entries to match what the native routine writes for this
                // distribution.
                double[] rc = new double[rc_len];
                
                // Any byte other than 1 from the native routine, including 0, is treated as
                // failure.
                if (LantarioZTBetaGeometricFitP_Core(rc, rc_len, data, datalen, new int[1], cmin, cmax, bCahingFunction: 0) != 1)
                {
                    return Utils.GetFitCoreError();
                }

                double[] rp_uncert = null;
                if (uncertainty)//we want to create an array for the parameter uncertainty function
                {
                    rp_uncert = new double[rc_len];
                    // Produces the two-element uncertainty sample only when the flag was set,
                    // using the same data and truncation limits as the point fit.
                    if (LantarioZTBetaGeometricFitP_Core(rp_uncert, rc_len, data, datalen, new int[] {1}, cmin, cmax, bCahingFunction: 0) != 1)
                    {
                        return Utils.GetFitCoreError();
                    }
                }

                // The fit object is labelled "LantarioZTBetaGeometric" and receives two-element
                // parameter arrays.
                return Utils.ReturnDistributionFitObject(strRef, "LantarioZTBetaGeometric", rc, rp_uncert, rc_len, data, datalen);
            }

            string DevExpress.Spreadsheet.Functions.IFunction.GetName(CultureInfo culture)
            {
                return functionName; 
            }

            #endregion
        }

        /// <summary>
        /// Spreadsheet function for the LantarioZTBetaNegBin fit with three estimated parameters.
        /// Its native routine takes an extra s argument.
        /// </summary>
        public class LantarioZTBetaNegBinFitObject : DevExpress.Spreadsheet.Functions.ICustomFunction
        {
            private readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;
            
            #region SafeDllHandlesAndPointerToArray
            /// <summary>
            /// Adds an s argument between Shift and UseStartValues that defaults to 1e+100.
            /// Otherwise it matches the other entry points.
            /// </summary>
            [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioZTBetaNegBinFitP_Core")]
            public static extern byte LantarioZTBetaNegBinFitP_Core([MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] rc, [In] Int32 rc_len,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] data, [In] Int32 data_len,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4)] int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100/*same default values as in _Core* */,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] Shift = null, double s = 1e+100, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)] byte[] UseStartValues = null,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] StartVal = null,
            byte bCahingFunction = 0/*indicate if the function is called from the Caching Worker Thread!*/
            );
            #endregion

            private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
            /// <summary>
            /// Three fitted parameters, which also sets the minimum data length to three.
            /// </summary>
            public static int rc_len = 3;
            private string functionName = "LantarioZTBetaNegBinFitObject";

          public LantarioZTBetaNegBinFitObject()
            {
                this.functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[] {
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(ParameterType.DoubleArray, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    };
                
           }

            #region IFunction Members
            public string Name => functionName;
            DevExpress.Spreadsheet.Functions.ParameterInfo[] DevExpress.Spreadsheet.Functions.IFunction.Parameters { get { return this.functionParameters; } }
            DevExpress.Spreadsheet.Functions.ParameterType DevExpress.Spreadsheet.Functions.IFunction.ReturnType { get { return DevExpress.Spreadsheet.Functions.ParameterType.Double; } }
            bool DevExpress.Spreadsheet.Functions.IFunction.Volatile { get { return true; } }

            /// <summary>
            /// Shared validation and fitting flow. Both native calls pass s explicitly as 1e+100.
            /// </summary>
            ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(IList<DevExpress.Spreadsheet.Functions.ParameterValue> parameters, DevExpress.Spreadsheet.Functions.EvaluationContext context)
            {
                string strRef;
                int rows = 0;
                int cols = 0;
                int outputCellsCount = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);
                if (outputCellsCount != 1)
                    return "Error: Please select 1 cell";
                double[] data;
                int datalen;
                if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out datalen))
                {
                    return Utils.ReturnErrorStr("Error: data must be a valid array!");
                }
                if (datalen < rc_len)
                    return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

                //check the optional inputs
                double cmin, cmax;
                // cmin and cmax come from Utils rather than from the optional arguments this class
                // declares.
                Utils.CheckTruncData(out cmin, out cmax);
                

                bool uncertainty = false;
                if (parameters.Count > 1)
                {//' check if parameter is valid boolean
                    // The second argument decides whether a second, uncertainty-mode native call
                    // is made.
                    if (!Utils.GetDefaultArgBool(parameters[1], ref uncertainty))
                        return "Error: Uncertainty must boolean";
                }

                double[] rc = new double[rc_len];
                
                // Point fit with s set to its declared default of 1e+100. A non-1 return ends
                // evaluation with the core's error.
                if (LantarioZTBetaNegBinFitP_Core(rc, rc_len, data, datalen, new int[1], cmin, cmax, s: 1e+100, bCahingFunction: 0) != 1)
                {
                    return Utils.GetFitCoreError();
                }

                double[] rp_uncert = null;
                if (uncertainty)//we want to create an array for the parameter uncertainty function
                {
                    rp_uncert = new double[rc_len];
                    // The uncertainty call keeps s, cmin and cmax identical to the point call, so
                    // both results describe the same fit setup.
                    if (LantarioZTBetaNegBinFitP_Core(rp_uncert, rc_len, data, datalen, new int[] {1}, cmin, cmax, s: 1e+100, bCahingFunction: 0) != 1)
                    {
                        return Utils.GetFitCoreError();
                    }
                }

                // Label passed to the result builder is "LantarioZTBetaNegBin".
                return Utils.ReturnDistributionFitObject(strRef, "LantarioZTBetaNegBin", rc, rp_uncert, rc_len, data, datalen);
            }

            string DevExpress.Spreadsheet.Functions.IFunction.GetName(CultureInfo culture)
            {
                return functionName; 
            }

            #endregion
        }

        /// <summary>
        /// Spreadsheet function for the LantarioZTBinomial fit. It has two estimated parameters and
        /// no extra native argument.
        /// </summary>
        public class LantarioZTBinomialFitObject : DevExpress.Spreadsheet.Functions.ICustomFunction
        {
            private readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;
            
            #region SafeDllHandlesAndPointerToArray
            /// <summary>
            /// Entry point for the two-parameter fit. rc must have room for two doubles, which the
            /// rc_len field guarantees here.
            /// </summary>
            [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioZTBinomialFitP_Core")]
            public static extern byte LantarioZTBinomialFitP_Core([MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] rc, [In] Int32 rc_len,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] data, [In] Int32 data_len,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4)] int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100/*same default values as in _Core* */,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] Shift = null, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)] byte[] UseStartValues = null,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] StartVal = null,
            byte bCahingFunction = 0/*indicate if the function is called from the Caching Worker Thread!*/
            );
            #endregion

            private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
            /// <summary>
            /// Two parameters, so two or more data points are required.
            /// </summary>
            public static int rc_len = 2;
            private string functionName = "LantarioZTBinomialFitObject";

           public LantarioZTBinomialFitObject()
            {
                this.functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[] {
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(ParameterType.DoubleArray, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    };
                
            }

            #region IFunction Members
            public string Name => functionName;
            DevExpress.Spreadsheet.Functions.ParameterInfo[] DevExpress.Spreadsheet.Functions.IFunction.Parameters { get { return this.functionParameters; } }
            DevExpress.Spreadsheet.Functions.ParameterType DevExpress.Spreadsheet.Functions.IFunction.ReturnType { get { return DevExpress.Spreadsheet.Functions.ParameterType.Double; } }
            bool DevExpress.Spreadsheet.Functions.IFunction.Volatile { get { return true; } }

            /// <summary>
            /// Same sequence as the other five classes, using rc_len 2 for the buffers and the
            /// length guard.
            /// </summary>
            ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(IList<DevExpress.Spreadsheet.Functions.ParameterValue> parameters, DevExpress.Spreadsheet.Functions.EvaluationContext context)
            {
                string strRef;
                int rows = 0;
                int cols = 0;
                int outputCellsCount = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);
                if (outputCellsCount != 1)
                    return "Error: Please select 1 cell";
                double[] data;
                int datalen;
                if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out datalen))
                {
                    return Utils.ReturnErrorStr("Error: data must be a valid array!");
                }
                // Example: a three-point array passes this guard, and a one-point array is
                // rejected.
                if (datalen < rc_len)
                    return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

                //check the optional inputs
                double cmin, cmax;
                Utils.CheckTruncData(out cmin, out cmax);
                

                bool uncertainty = false;
                if (parameters.Count > 1)
                {//' check if parameter is valid boolean
                    if (!Utils.GetDefaultArgBool(parameters[1], ref uncertainty))
                        return "Error: Uncertainty must boolean";
                }

                double[] rc = new double[rc_len];
                
                // Point estimate request, with the flag array holding 0 and the optional native
                // inputs left at their defaults.
                if (LantarioZTBinomialFitP_Core(rc, rc_len, data, datalen, new int[1], cmin, cmax, bCahingFunction: 0) != 1)
                {
                    return Utils.GetFitCoreError();
                }

                double[] rp_uncert = null;
                if (uncertainty)//we want to create an array for the parameter uncertainty function
                {
                    rp_uncert = new double[rc_len];
                    // Uncertainty request with the flag set to 1. It runs only after the point fit
                    // succeeded.
                    if (LantarioZTBinomialFitP_Core(rp_uncert, rc_len, data, datalen, new int[] {1}, cmin, cmax, bCahingFunction: 0) != 1)
                    {
                        return Utils.GetFitCoreError();
                    }
                }

                // Result labelled "LantarioZTBinomial". It carries the caller's reference so the
                // result builder knows which cell the fit belongs to.
                return Utils.ReturnDistributionFitObject(strRef, "LantarioZTBinomial", rc, rp_uncert, rc_len, data, datalen);
            }

            /// <summary>
            /// Returns the fixed function name, whatever culture is passed in.
            /// </summary>
            string DevExpress.Spreadsheet.Functions.IFunction.GetName(CultureInfo culture)
            {
                return functionName;
            }
            #endregion
        }
}
