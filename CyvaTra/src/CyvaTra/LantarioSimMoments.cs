/*
 * Supplies a volatile, array-returning spreadsheet function that fills a four-cell or eight-cell
 * output area with the mean, variance, skewness and kurtosis obtained from the native
 * LantarioSimMoments_LIBCore entry. Evaluate first measures the selected area and accepts only a
 * 4-long strip that is one or two cells wide. It then reads the tracked value and the optional
 * simulation ID, and gets the calling reference. After the native call it lays out optional labels
 * and the four values, in columns or rows depending on the area's orientation. The static
 * error_buffer, shared by all instances, carries native failure text to Utils.ReturnErrorStr.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Globalization;



namespace CyvaTra
{
    public class LantarioSimMoments : ICustomFunction
    {
        /// <summary>
        /// The four moments come back through out parameters. bNoSimResult is nonzero when no
        /// simulation results exist, and the return byte signals failure when it is 0.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "LantarioSimMoments_LIBCore")]
        public static extern byte LantarioSimMoments_LIBCore(out byte bNoSimResult, out double SimMean, out double SimVariance, out double SimSkewness, out double SimKurtosis, string strFncRef, string strVarRef, int bValidData, double data, int idSimul, int AllSimuls, byte[] error_buffer = null, int error_len = 0);
               
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private readonly ParameterInfo[] functionParameters;      
        private string functionName = "LantarioSimMoments";

        public LantarioSimMoments() : base()
        {
            // The first argument is the tracked value or reference. The second is read only when
            // present and holds a simulation ID. Empty cells are not turned into 0.
            functionParameters = new ParameterInfo[] { new ParameterInfo(ParameterType.Scalar, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                                                       new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Lazy) { ConvertEmptyValueToZero = false }                                                        
                                                        };
        }
        

        public string Name
        {
            get
            {
                return functionName;
            }
        }

        
        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }
        
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Array; }
        }


        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            int rows, cols, maxSize, minSize;
            // rows and cols describe the selected output area. The larger becomes maxSize and the
            // smaller minSize, so that 4 by 2 and 2 by 4 are tested by the same condition.
            int rc = Utils.GetOutputCellsCount(out rows, out cols, ref context);
            
            if (rows > cols)
            {
                maxSize = rows;
                minSize = cols;
            }
            else
            {
                maxSize = cols;
                minSize = rows;
            }

            // Allowed shapes: 4 by 1 or 4 by 2 in either orientation; e.g. rows 4, cols 2 gives maxSize
            // 4, minSize 2 and passes, while 3 by 2 fails.
            if ((maxSize != 4 || minSize != 2) && (maxSize != 4 || minSize != 1))
                return "Output area must be 2x4(4x2) or 1x4(4x1)";

            
            string strVarRef = "";
            double data = double.NaN;
            int bValidData = 1;

            // A range contributes its A1 reference as strVarRef and its value as data. A failed
            // coercion sets bValidData to 0. If reading the range throws, strVarRef stays empty
            // and data NaN.
            if (parameters[0].IsRange)
            {
                try
                {
                    strVarRef = parameters[0].RangeValue.GetReferenceA1();
                    if (!Utils.coerce_to_double(parameters[0].RangeValue.Value, ref data))
                    {
                        bValidData = 0;
                    }
                }
                catch
                {

                }
            }
            else
            {
                if (!Utils.coerce_to_double(parameters[0], ref data))
                {
                    bValidData = 0;
                }
            }
       

            // The defaults are idSim 1 and AllSimuls 1. A second argument must coerce, be accepted
            // by round_if_its_integer_core and be at least 1. Then AllSimuls becomes 0; for
            // example, 2.0 gives idSim 2.
            int idSim = 1;
            int AllSimuls = 1;

            if (parameters.Count > 1)
            {
                try
                {
                    double tmp = -1;
                    if (!Utils.coerce_to_double(parameters[1], ref tmp))
                        return "Error: Simulation ID must be a valid integer >0";
                    if (1 != Utils.round_if_its_integer_core(ref tmp, 1e-10))
                        return "Error: Simulation ID must be a valid integer >0";
                    idSim = (int)tmp;
                    if (idSim < 1)
                        return "Error: Simulation ID must be a valid integer >0";
                    AllSimuls = 0;
                }
                catch
                {

                }
            }



            string strFncRef;
            // The calling cell's reference comes from GetCallingRef rather than the top-left
            // output cell.
            if (!Utils.GetCallingRef(out strFncRef, ref context))
                return "Error: Invalid reference";




            double SimMean, SimVariance, SimSkewness, SimKurtosis;
            // Indexed [rows, cols], so when rows > cols the first index runs over the four statistics.
            CellValue[,] rez = new CellValue[rows,cols];
            byte bNoSimResult;

            byte b = LantarioSimMoments_LIBCore(out bNoSimResult, out SimMean, out SimVariance, out SimSkewness, out SimKurtosis, strFncRef, strVarRef, bValidData, data, idSim, AllSimuls, error_buffer, 200);
            // Only 0 counts as failure here. Every other return byte goes on to the layout code.
            if (b == (byte)0)     //some error exist
                return Utils.ReturnErrorStr(ref error_buffer);

            // Zero means statistics exist. Every accepted shape is then filled completely: a 4 by
            // 2 area gets four labels and four values, and a 4 by 1 area gets four values.
            if (0 == bNoSimResult)
            {                
                // Vertical layout: the statistics run down the rows. Labels occupy column 0 only
                // when the area is two columns wide, and values go in column minSize - 1. For
                // example, 4 by 2 puts values in column 1, and 4 by 1 puts them in column 0.
                if (rows > cols)
                {
                    if (minSize == 2)
                    {
                        rez[0, 0] = "SimMean";
                        rez[1, 0] = "SimVariance";
                        rez[2, 0] = "SimSkewness";
                        rez[3, 0] = "SimKurtosis";
                    }

                    // Each statistic has three possible displays. Double.MaxValue is shown as
                    // "Infinity". Values that Utils.is_infinity flags are shown as "Undefined".
                    // Anything else is written as the number. Because MaxValue is tested first, it
                    // always reads "Infinity".
                    if (SimMean == Double.MaxValue) // +inf
                    {
                        rez[0, minSize - 1] = "Infinity";
                    }
                    else if (Utils.is_infinity(SimMean))
                    {
                        rez[0, minSize - 1] = "Undefined";
                    }
                    else
                    {
                        rez[0, minSize - 1] = SimMean;
                    }

                    if (SimVariance == Double.MaxValue)
                    {
                        rez[1, minSize - 1] = "Infinity";
                    }
                    else if (Utils.is_infinity(SimVariance))
                    {
                        rez[1, minSize - 1] = "Undefined";
                    }
                    else
                    {
                        rez[1, minSize - 1] = SimVariance;
                    }

                    if (SimSkewness == Double.MaxValue)
                    {
                        rez[2, minSize - 1] = "Infinity";
                    }
                    else if (Utils.is_infinity(SimSkewness))
                    {
                        rez[2, minSize - 1] = "Undefined";
                    }
                    else
                    {
                        rez[2, minSize - 1] = SimSkewness;
                    }

                    if (SimKurtosis == Double.MaxValue)
                    {
                        rez[3, minSize - 1] = "Infinity";
                    }
                    else if (Utils.is_infinity(SimKurtosis))
                    {
                        rez[3, minSize - 1] = "Undefined";
                    }
                    else
                    {
                        rez[3, minSize - 1] = SimKurtosis;
                    }
                }
                else
                {
                    // Horizontal layout, mirroring the vertical case: the statistics run across
                    // the columns. Labels occupy row 0 only for a two-row area, and values go in
                    // row minSize - 1. For example, 2 by 4 puts values in row 1, and 1 by 4 puts
                    // them in row 0.
                    if (minSize == 2)
                    {
                        rez[0, 0] = "SimMean";
                        rez[0, 1] = "SimVariance";
                        rez[0, 2] = "SimSkewness";
                        rez[0, 3] = "SimKurtosis";
                    }

                    if (SimMean == Double.MaxValue) // +inf
                    {
                        rez[minSize - 1, 0] = "Infinity";
                    }
                    else if (Utils.is_infinity(SimMean))
                    {
                        rez[minSize - 1, 0] = "Undefined";
                    }
                    else
                    {
                        rez[minSize - 1, 0] = SimMean;
                    }

                    if (SimVariance == Double.MaxValue)
                    {
                        rez[minSize - 1, 1] = "Infinity";
                    }
                    else if (Utils.is_infinity(SimVariance))
                    {
                        rez[minSize - 1, 1] = "Undefined";
                    }
                    else
                    {
                        rez[minSize - 1, 1] = SimVariance;
                    }

                    if (SimSkewness == Double.MaxValue)
                    {
                        rez[minSize - 1, 2] = "Infinity";
                    }
                    else if (Utils.is_infinity(SimSkewness))
                    {
                        rez[minSize - 1, 2] = "Undefined";
                    }
                    else
                    {
                        rez[minSize - 1, 2] = SimSkewness;
                    }

                    if (SimKurtosis == Double.MaxValue)
                    {
                        rez[minSize - 1, 3] = "Infinity";
                    }
                    else if (Utils.is_infinity(SimKurtosis))
                    {
                        rez[minSize - 1, 3] = "Undefined";
                    }
                    else
                    {
                        rez[minSize - 1, 3] = SimKurtosis;
                    }
                }
            }
            else
            {
                // The same labels are written when there are no simulation results. Each value
                // cell receives Utils.NO_SIMRESULTS instead of a number.
                if (rows > cols)
                {
                    if (minSize == 2)
                    {
                        rez[0, 0] = "SimMean";
                        rez[1, 0] = "SimVariance";
                        rez[2, 0] = "SimSkewness";
                        rez[3, 0] = "SimKurtosis";
                    }

                    rez[0, minSize - 1] = Utils.NO_SIMRESULTS;
                    rez[1, minSize - 1] = Utils.NO_SIMRESULTS;
                    rez[2, minSize - 1] = Utils.NO_SIMRESULTS;
                    rez[3, minSize - 1] = Utils.NO_SIMRESULTS;
                }
                else
                {
                    if (minSize == 2)
                    {
                        rez[0, 0] = "SimMean";
                        rez[0, 1] = "SimVariance";
                        rez[0, 2] = "SimSkewness";
                        rez[0, 3] = "SimKurtosis";
                    }

                    rez[minSize - 1, 0] = Utils.NO_SIMRESULTS;
                    rez[minSize - 1, 1] = Utils.NO_SIMRESULTS;
                    rez[minSize - 1, 2] = Utils.NO_SIMRESULTS;
                    rez[minSize - 1, 3] = Utils.NO_SIMRESULTS;
                }
            }
            // The array's dimensions equal the selected area, so each cell of the area maps to one
            // element.
            return rez;
        }

        


        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }



    }
}
