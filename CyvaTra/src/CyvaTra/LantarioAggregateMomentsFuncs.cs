/*
 * Declares the parameter list, a static counter and the native core binding for the partial
 * LantarioAggregateMoments spreadsheet function. The native routine takes frequency and severity
 * values with their distribution arrays and an aggregate string, writes its numeric result through
 * rc, and returns a byte.
 */
using System;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public partial class LantarioAggregateMoments : ICustomFunction
    {
        #region Fields

        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Starts at -1.
        /// </summary>
        private static long iter_id_if_running = -1;
        #endregion Fields
        #region External methods
        /// <summary>
        /// Every argument after Aggregate_len has a default, so a caller can pass only the
        /// frequency, severity and aggregate inputs and leave the optional output arrays null.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioAggregateMoments_LIBCore
         (out double rc,
         double[] Freq, int Freq_count, string[] lpstrFrequencyDistribArray,
         double[] Sev, int Sev_count, string[] lpstrSeverityDistribArray,
	     string Aggregate, int Aggregate_len,
         double[] vAggregate = null,
         double[] vFrequency = null,
	     double[] vSeverity = null,
         int[] method = null, int[] used_method = null,
         double[] vuFreq = null,
         double[] vuSev = null,
         double[] vuAggreg = null,
         double[] ps = null,
         int ps_count = 0,
         int[] ai = null,
         double aggregate_mean = -1,
	     double aggregate_SD = -1,
         double aggregate_skew = -777777777,
	     double aggregate_Kurt = -777777777,
         double[] pdfXvalues = null, double[] pdfPdf = null,
	     double[] CDF_x_values = null, double[] CDF_y_values = null,
	     int CDF_Array_len = 0,
         double eval_aggregate = -777777777777,
	     int fill_pdf = 0, int fill_cdf = 0,
         int method_pdf = 0,
         int bins = 150,
         int xvalues = 1,
         double[] pXValues = null,
         int id_twister = -1, Byte[] error_bufer = null);
        #endregion External methods
    }

}
