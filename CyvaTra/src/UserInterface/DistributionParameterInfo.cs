/*
 * Holds two kinds of data read from the statistical library: the name and default text of one
 * distribution parameter, and the computed statistics of a distribution.
 * DistributionInfo.GetDistributionInfo builds one DistributionParameterInfo for each index from
 * zero to m_ParamsCount minus one. PopulateInitialValues then copies their m_DefaultValue strings
 * into a Distribution's parameters. Distribution.CalculateStatistics fills a
 * DistributionStatistics through its out fields and then appends one PercentilePoint per requested
 * percentile.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using CyvaTra;

namespace UserInterface
{
    // ------------------------------------------------------------
    // This class encapsulates one distribution parameter info
    // ------------------------------------------------------------
    public class DistributionParameterInfo
    {
        public string   m_Name;
        public string   m_DefaultValue;

        public DistributionParameterInfo(int ParamIndex)
        {
            IntPtr pstrName = IntPtr.Zero;
            IntPtr pstrDefaultValue = IntPtr.Zero;
            // Only the two pointers are used from this call. A pointer left at IntPtr.Zero makes
            // Marshal.PtrToStringUni return null, which the next two lines turn into an empty
            // string.
            Utils.CYVATRA_GetDistributionParameterInfo(ParamIndex, ref pstrName, ref pstrDefaultValue);

            m_Name = Marshal.PtrToStringUni(pstrName) ?? "";
            m_DefaultValue = Marshal.PtrToStringUni(pstrDefaultValue) ?? "";
        }
    };


    // ------------------------------------------------------------
    // This class encapsulates distribution's statistics got from LantaRio library.
    // ------------------------------------------------------------
    public class DistributionStatistics
    {
        public double           m_Mean;
        public double           m_Median;
        public double           m_Mode;
        public double           m_Min;
        public double           m_Max;
        public double           m_StDev;
        public double           m_Variance;
        public double           m_CofV;
        public double           m_Skewness;
        public double           m_Kurtosis;
        /// <summary>
        /// Stays null until Distribution.CalculateStatistics creates it. It then holds
        /// PercentilesCount entries, seven by default, in the order the library returned them.
        /// </summary>
        public List<PercentilePoint> ?m_percentiles;

        public class PercentilePoint
        {
            public double           m_p; // percentile
            public double           m_x; // value at percentile p

            public PercentilePoint(double p, double x)
            {
                m_p = p;
                m_x = x;
            }
        };

        // ----------------------------------------------------------------------------
        // Just print to console for debug
        // ----------------------------------------------------------------------------
        public void PrintToConsole()
        {
            Console.WriteLine("\nDistribution statistics:");
            Console.WriteLine("Mean     = " + Utils.DblToString(m_Mean,     6));
            Console.WriteLine("Median   = " + Utils.DblToString(m_Median,   6));
            Console.WriteLine("Mode     = " + Utils.DblToString(m_Mode,     6));
            Console.WriteLine("Min      = " + Utils.DblToString(m_Min,      6));
            Console.WriteLine("Max      = " + Utils.DblToString(m_Max,      6));
            Console.WriteLine("StDev    = " + Utils.DblToString(m_StDev,    6));
            Console.WriteLine("Variance = " + Utils.DblToString(m_Variance, 6));
            Console.WriteLine("CofV     = " + Utils.DblToString(m_CofV,     6));
            Console.WriteLine("Skewness = " + Utils.DblToString(m_Skewness, 6));
            Console.WriteLine("Kurtosis = " + Utils.DblToString(m_Kurtosis, 6));

            {
                Console.WriteLine("\nPercentiles:");
                // Needs m_percentiles to be set, as it is after a successful CalculateStatistics.
                // m_p is printed times 100, so a stored 0.95 prints as 95 followed by a percent
                // sign.
                for(int i = 0 ; i < m_percentiles!.Count ; i++)
                {
                    Console.WriteLine("{0,2}% = {1}",
                        Utils.DblToString(m_percentiles[i].m_p*100.0,6), Utils.DblToString(m_percentiles[i].m_x,6));
                }
            }
        }
    };
}
