using System;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    /// <summary>
    /// Model risk function LantarioCombinedProb
    /// </summary>
    public partial class LantarioCombinedProb : ICustomFunction
    {
        #region Fields

        /// <summary>
        /// Never assigned in this part, so it stays null unless a constructor elsewhere in the
        /// partial class sets it.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        #endregion Fields
        #region External methods
        /// <summary>
        /// Same native entry point that LantarioCombinedProb10 declares; UseLog10 defaults to 0
        /// here.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioCombinedProb_LIBCore(out double rc,
        double[] x, int x_count,
        string[] lpstrDistributionArray,
        double[] Weights,
        int DistributionsCount,
        int[] pCumulative = null,
        Byte[] error_bufer = null,
        int UseLog10 = 0);
        #endregion External methods
    }
}
