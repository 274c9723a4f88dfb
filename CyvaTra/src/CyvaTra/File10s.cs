/*
 * Exposes five worksheet functions, each a thin wrapper that turns cell arguments into plain
 * numbers and arrays and hands them to a matching entry point in a native core library. Every
 * Evaluate follows the same path. It reads the x argument into a flat double array, coerces each
 * required distribution argument in order, optionally reads a Cumulative flag and the bounds/shift
 * arguments, and then calls the native function once. A byte result of 0 means failure, and the
 * message the core wrote into that class's static error buffer becomes the cell's error text. Each
 * class owns one such buffer, shared by all its instances and all its evaluations.
 */
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System;

using DevExpress.Utils;
using DevExpress.Data.Utils;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    #region LantarioZIPoissonProb10
    /// <summary>
    /// Registers as LantarioZIPoissonProb10. It takes x, lambda and pi, then an optional Cumulative
    /// flag and optional bounds arguments, and LantarioZIPoissonProb10_Core computes the result.
    /// </summary>
    public class LantarioZIPoissonProb10 : ICustomFunction
    {
        /// <summary>
        /// Native entry point. Evaluate treats a 0 result as failure and reads the message from
        /// error_bufer; any other value means rc holds the answer. x_count tells the core how many
        /// entries of x to read, and the four bound/shift arrays are null when no extended
        /// arguments were given.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIPoissonProb10_Core(out double rc, double[] x, int x_count,
                                                            double lambda,
                                                            double pi,
                                                            int[] pCumulative = null,
                                                            int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        private string functionName = "LantarioZIPoissonProb10";
        /// <summary>
        /// Created once per class and reused by every instance and every Evaluate call of this
        /// class. Its size comes from Utils.ERROR_BUFFERS_SIZE, and the core writes its error text
        /// into it.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Argument descriptors handed to the spreadsheet. ConvertEmptyValueToZero = false means an
        /// empty cell arrives as empty instead of as 0, so the coercion helpers decide whether that
        /// is acceptable.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;
        public LantarioZIPoissonProb10()
        {
            // This order fixes the indexes Evaluate reads. Index 0 is x, declared as
            // ParameterType.Array so a multi-cell reference arrives whole; 1 is lambda, 2 is pi, 3
            // is Cumulative, and the remaining optional slots are read by CDistrExtendedParams.
            this.functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required){ ConvertEmptyValueToZero = false},//x as array
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false}, //lambda
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false}, //pi
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false}, //Cumulative
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false}, //bounds_mode
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false}  //max
            };
        }

        /// <summary>
        /// Number of leading arguments, x included, which is also the index of Cumulative. With 3,
        /// a call with 4 arguments reads Cumulative from parameters[3], and a call with 5 or more
        /// also builds the bounds parameters from that same index. The field is public and
        /// writable, so changing it shifts every optional index for this class.
        /// </summary>
        public static int BaseParametersCount = 3;


        #region IFunction implementation
        /// <summary>
        /// Registration name; GetName returns the same string.
        /// </summary>
        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }

        /// <summary>
        /// Not volatile, so the spreadsheet recomputes the cell only when one of its inputs
        /// changes.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }

        /// <summary>
        /// Checks arguments strictly in position order and returns at the first failure, so a bad x
        /// hides any later bad argument. Errors come back as string cell values rather than as
        /// exceptions.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extemded_params = null;

            // InitSingleDimArray flattens the x argument into x with x_count entries. A false
            // result stops evaluation before any scalar is read.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x, out int x_count))
            {
                return "Error: x is not valid";
            }

            double Lambda = 0;
            // Lambda starts at 0, but a failed coercion returns at once, so that default never
            // reaches the core.
            if (!Utils.coerce_to_double(parameters[1], ref Lambda)) return "Error: lambda is not valid";


            double pi = 0;
            if (!Utils.coerce_to_double(parameters[2], ref pi)) return "Error: pi is not valid";

            bool Cumulative = false;
            // The optional tail is examined only when the caller passed more than the three
            // leading arguments.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative)) return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount+1)
                {
                    // The helper is given the Cumulative index and reads the arguments that follow
                    // it. ReflectDistribBounds must succeed before its arrays are used; when it
                    // fails, its own Error text becomes the cell value.
                    extemded_params = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!extemded_params.ReflectDistribBounds()) return extemded_params.Error;
                }
            }

            // The core takes the flag as a one-element int array, 1 for cumulative and 0
            // otherwise. When the argument is absent, the flag stays 0.
            int[] pCumulative = new int[] { Cumulative ? 1 : 0 };


            byte res = 0;
            double rc = 0;

            // With no extended arguments, every bound and shift array is passed as null, so the
            // core receives no bounds and no shift.
            if (extemded_params == null)
            {
                res = LantarioZIPoissonProb10_Core(out rc, x, x_count, Lambda, pi, pCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                // The shift array is passed only when UseShiftValue is set; otherwise null goes in
                // its place even though pShift exists.
                res = LantarioZIPoissonProb10_Core(out rc, x, x_count, Lambda, pi, pCumulative, extemded_params.pBoundsMode, extemded_params.pMin, extemded_params.pMax, extemded_params.UseShiftValue ? extemded_params.pShift : null, error_buffer);
                extemded_params = null;
            }

            if (res == 0)
            {
                // ReturnErrorStr converts the bytes the core wrote into error_buffer into the
                // returned error text. It takes the buffer by ref because the buffer is the
                // class-wide static one.
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // When the core returns the EVALUATE_RET_ZERO_PROB sentinel, Utils.szero is returned
            // instead, so the sentinel itself never appears as a number in the cell.
            if (rc == Utils.EVALUATE_RET_ZERO_PROB) return Utils.szero;

            // Any other rc is returned as the numeric cell value.
            return rc;
        }


        /// <summary>
        /// Ignores culture, so every locale sees the same function name.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }


        #endregion
    }
    #endregion

    #region LantarioZIPolyaProb10
    /// <summary>
    /// Registers as LantarioZIPolyaProb10. It takes x, alpha, beta and pi, followed by the same
    /// optional Cumulative and bounds arguments as the other wrappers.
    /// </summary>
    public class LantarioZIPolyaProb10 : ICustomFunction
    {
        /// <summary>
        /// Same contract as the other cores: a 0 byte is failure, with text in error_bufer. The
        /// three doubles after x_count are passed in the order alpha, beta, pi, matching Evaluate.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIPolyaProb10_Core(out double rc, double[] x, int x_count,
                                                            double alpha,
                                                            double beta,
                                                            double pi,
                                                            int[] pCumulative = null,
                                                            int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        private string functionName = "LantarioZIPolyaProb10";
        /// <summary>
        /// Separate from the other classes' buffers, but shared by all LantarioZIPolyaProb10
        /// evaluations.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private readonly ParameterInfo[] functionParameters;
        public LantarioZIPolyaProb10()
        {
            // Indexes: 0 is x, 1 alpha, 2 beta, 3 pi, 4 Cumulative, then the bounds slots.
            this.functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required){ ConvertEmptyValueToZero = false},//x as array
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false}, //alpha
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false}, //beta
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false}, //pi
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false}, //Cumulative
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false}, //bounds_mode
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false}  //max
            };
        }

        /// <summary>
        /// Four leading arguments, so Cumulative is parameters[4]. Extended bounds are read only
        /// from calls with six or more arguments.
        /// </summary>
        public static int BaseParametersCount = 4;


        #region IFunction implementation
        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }

        bool IFunction.Volatile { get { return false; } }

        /// <summary>
        /// Same flow as the other wrappers, with one more required scalar before the optional tail.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extemded_params = null;

            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x, out int x_count))
            {
                return "Error: x is not valid";
            }

            double alpha = 0;
            if (!Utils.coerce_to_double(parameters[1], ref alpha)) return "Error: alpha is not valid";


            double beta = 0;
            if (!Utils.coerce_to_double(parameters[2], ref beta)) return "Error: beta is not valid";

            double pi = 0;
            // pi is the last required argument. With exactly four arguments, the optional block is
            // skipped and Cumulative stays false.
            if (!Utils.coerce_to_double(parameters[3], ref pi)) return "Error: pi is not valid";

            bool Cumulative = false;
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative)) return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount+1)
                {
                    extemded_params = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // On failure, the message comes from the helper rather than from the core's
                    // error buffer.
                    if (!extemded_params.ReflectDistribBounds()) return extemded_params.Error;
                }
            }

            int[] pCumulative = new int[] { Cumulative ? 1 : 0 };

            byte res = 0;
            double rc = 0;

            if (extemded_params == null)
            {
                // Plain call: no bounds, no shift, only the cumulative flag.
                res = LantarioZIPolyaProb10_Core(out rc, x, x_count, alpha, beta, pi, pCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                res = LantarioZIPolyaProb10_Core(out rc, x, x_count, alpha, beta, pi, pCumulative, extemded_params.pBoundsMode, extemded_params.pMin, extemded_params.pMax, extemded_params.UseShiftValue ? extemded_params.pShift : null, error_buffer);
                extemded_params = null;
            }

            if (res == 0)
            {
                // Reached only when the core returned 0.
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // The sentinel check runs only after a successful call, so error text always takes
            // precedence over the zero-probability result.
            if (rc == Utils.EVALUATE_RET_ZERO_PROB) return Utils.szero;

            return rc;
        }


        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }


        #endregion
    }
    #endregion

    #region LantarioZISkellamProb10
    /// <summary>
    /// Registers as LantarioZISkellamProb10. It takes x, Lambda1, Lambda2 and P and passes them in
    /// that order to LantarioZISkellamProb10_Core.
    /// </summary>
    public class LantarioZISkellamProb10 : ICustomFunction
    {
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZISkellamProb10_Core(out double rc, double[] x, int x_count,
                                                            double Lambda1,
                                                            double Lambda2,
                                                            double P,
                                                            int[] pCumulative = null,
                                                            int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        private string functionName = "LantarioZISkellamProb10";
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private readonly ParameterInfo[] functionParameters;
        public LantarioZISkellamProb10()
        {
            // Indexes: 0 is x, 1 Lambda1, 2 Lambda2, 3 P, 4 Cumulative, then the bounds slots.
            this.functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required){ ConvertEmptyValueToZero = false},//x as array
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false}, //Lambda1
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false}, //Lambda2
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false}, //P
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false}, //Cumulative
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false}, //bounds_mode
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false}  //max
            };
        }

        /// <summary>
        /// Four leading arguments, so a five-argument call reads only Cumulative from
        /// parameters[4], and a sixth argument triggers the bounds helper.
        /// </summary>
        public static int BaseParametersCount = 4;


        #region IFunction implementation
        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }

        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extemded_params = null;


            // Only the x argument is flattened into an array; Lambda1, Lambda2 and P must each
            // coerce to a single double.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x, out int x_count))
            {
                return "Error: x is not valid";
            }

            double Lambda1 = 0;
            if (!Utils.coerce_to_double(parameters[1], ref Lambda1)) return "Error: Lambda1 is not valid";

            double Lambda2 = 0;
            if (!Utils.coerce_to_double(parameters[2], ref Lambda2)) return "Error:  Lambda2 is not valid";

            double P = 0;
            if (!Utils.coerce_to_double(parameters[3], ref P)) return "Error:  P is not valid";

            bool Cumulative = false;
            // Cumulative and the bounds are read only past the four leading arguments.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative)) return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount+1)
                {
                    extemded_params = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // Returns the helper's error before any native call is made.
                    if (!extemded_params.ReflectDistribBounds()) return extemded_params.Error;
                }
            }

            int[] pCumulative = new int[] { Cumulative ? 1 : 0 };

            byte res = 0;
            double rc = 0;

            if (extemded_params == null)
            {
                // P goes to the core after both lambdas, matching the extern's parameter order.
                res = LantarioZISkellamProb10_Core(out rc, x, x_count, Lambda1, Lambda2, P, pCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                // The argument list is the same as in the plain call, with the bounds arrays added
                // and the shift array included only when UseShiftValue is set.
                res = LantarioZISkellamProb10_Core(out rc, x, x_count, Lambda1, Lambda2, P, pCumulative, extemded_params.pBoundsMode, extemded_params.pMin, extemded_params.pMax,
                                                            extemded_params.UseShiftValue ? extemded_params.pShift : null, error_buffer);
                extemded_params = null;
            }

            if (res == 0)
            {
                // The core reported failure, so rc is not used.
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // Same sentinel mapping as the sibling wrappers.
            if (rc == Utils.EVALUATE_RET_ZERO_PROB) return Utils.szero;

            return rc;
        }


        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }


        #endregion
    }
    #endregion

    #region LantarioZTBetaBinomialProb10
    /// <summary>
    /// Registers as LantarioZTBetaBinomialProb10. It takes x, n, alpha and beta and sends them to
    /// LantarioZTBetaBinomialProb10_Core.
    /// </summary>
    public class LantarioZTBetaBinomialProb10 : ICustomFunction
    {
        /// <summary>
        /// n is declared as a double here, not an int, so the value reaches the core exactly as
        /// coerced from the cell.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZTBetaBinomialProb10_Core(out double rc, double[] x, int x_count,
                                                            double n,
                                                            double alpha,
                                                            double beta,
                                                            int[] pCumulative = null,
                                                            int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        private string functionName = "LantarioZTBetaBinomialProb10";
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private readonly ParameterInfo[] functionParameters;
        public LantarioZTBetaBinomialProb10()
        {
            // Indexes: 0 is x, 1 n, 2 alpha, 3 beta, 4 Cumulative, then the bounds slots.
            this.functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required){ ConvertEmptyValueToZero = false},//x as array
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false}, //n
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false}, //alpha
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false}, //beta
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false}, //Cumulative
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false}, //bounds_mode
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false}  //max
            };
        }

        /// <summary>
        /// Four leading arguments: x, n, alpha, beta. Cumulative is therefore parameters[4].
        /// </summary>
        public static int BaseParametersCount = 4;


        #region IFunction implementation
        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }

        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extemded_params = null;


            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x, out int x_count))
            {
                return "Error: x is not valid";
            }

            double n = 0;
            // No rounding or integer check is done on n in this method; any fractional value is
            // passed through as is.
            if (!Utils.coerce_to_double(parameters[1], ref n)) return "Error: n is not valid";


            double alpha = 0;
            if (!Utils.coerce_to_double(parameters[2], ref alpha)) return "Error: alpha is not valid";

            double beta = 0;
            if (!Utils.coerce_to_double(parameters[3], ref beta)) return "Error: beta is not valid";

            bool Cumulative = false;
            if (parameters.Count > BaseParametersCount)
            {
                // A Cumulative value that GetDefaultArgBool cannot read stops evaluation with its
                // own message.
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative)) return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount+1)
                {
                    extemded_params = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!extemded_params.ReflectDistribBounds()) return extemded_params.Error;
                }
            }

            int[] pCumulative = new int[] { Cumulative ? 1 : 0 };

            byte res = 0;
            double rc = 0;

            if (extemded_params == null)
            {
                // Plain call with only the cumulative flag set.
                res = LantarioZTBetaBinomialProb10_Core(out rc, x, x_count, n, alpha, beta, pCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                // Bounds-aware call; the shift array is sent only when UseShiftValue is set.
                res = LantarioZTBetaBinomialProb10_Core(out rc, x, x_count, n, alpha, beta, pCumulative, extemded_params.pBoundsMode, extemded_params.pMin, extemded_params.pMax, extemded_params.UseShiftValue ? extemded_params.pShift : null, error_buffer);
                extemded_params = null;
            }

            if (res == 0)
            {
                // Error text written by the core on failure.
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // Sentinel replaced by Utils.szero, as in the other wrappers.
            if (rc == Utils.EVALUATE_RET_ZERO_PROB) return Utils.szero;

            return rc;
        }


        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }


        #endregion
    }
    #endregion

    #region LantarioZTBetaGeometricProb10
    /// <summary>
    /// Registers as LantarioZTBetaGeometricProb10. It takes x, alpha and beta, the shortest
    /// argument list in this group, and calls LantarioZTBetaGeometricProb10_Core.
    /// </summary>
    public class LantarioZTBetaGeometricProb10 : ICustomFunction
    {
        /// <summary>
        /// Only two distribution doubles follow x_count, so the arguments after them shift one
        /// position earlier than in the four-argument cores.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZTBetaGeometricProb10_Core(out double rc, double[] x, int x_count,
                                                            double alpha,
                                                            double beta,
                                                            int[] pCumulative = null,
                                                            int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        private string functionName = "LantarioZTBetaGeometricProb10";
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private readonly ParameterInfo[] functionParameters;
        public LantarioZTBetaGeometricProb10()
        {
            // Indexes: 0 is x, 1 alpha, 2 beta, 3 Cumulative, then the bounds slots.
            this.functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required){ ConvertEmptyValueToZero = false},//x as array
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false}, //alpha
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false}, //beta
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false}, //Cumulative
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false}, //bounds_mode
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false}  //max
            };
        }

        /// <summary>
        /// Three leading arguments, like LantarioZIPoissonProb10, so Cumulative is parameters[3]
        /// and a fifth argument starts the bounds.
        /// </summary>
        public static int BaseParametersCount = 3;


        #region IFunction implementation
        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }

        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extemded_params = null;


            // A failed conversion of the x argument returns before alpha or beta are examined.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x, out int x_count))
            {
                return "Error: x is not valid";
            }

            double alpha = 0;
            if (!Utils.coerce_to_double(parameters[1], ref alpha)) return "Error: alpha is not valid";


            double beta = 0;
            if (!Utils.coerce_to_double(parameters[2], ref beta)) return "Error: beta is not valid";

            bool Cumulative = false;
            // The optional block starts after beta at index 3.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative)) return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount+1)
                {
                    extemded_params = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // Stops at the first bounds error reported by the helper.
                    if (!extemded_params.ReflectDistribBounds()) return extemded_params.Error;
                }
            }

            int[] pCumulative = new int[] { Cumulative ? 1 : 0 };

            byte res = 0;
            double rc = 0;

            if (extemded_params == null)
            {
                // Plain call; no bounds and no shift.
                res = LantarioZTBetaGeometricProb10_Core(out rc, x, x_count, alpha, beta, pCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                // Bounds-aware call with the optional shift.
                res = LantarioZTBetaGeometricProb10_Core(out rc, x, x_count, alpha, beta, pCumulative, extemded_params.pBoundsMode, extemded_params.pMin, extemded_params.pMax, extemded_params.UseShiftValue ? extemded_params.pShift : null, error_buffer);
                extemded_params = null;
            }

            if (res == 0)
            {
                // Core failure turned into the cell's error text.
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // Sentinel mapped to Utils.szero; every other rc is returned as a number.
            if (rc == Utils.EVALUATE_RET_ZERO_PROB) return Utils.szero;

            return rc;
        }


        /// <summary>
        /// Culture-independent name, identical to Name.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }


        #endregion
    }
    #endregion


}
