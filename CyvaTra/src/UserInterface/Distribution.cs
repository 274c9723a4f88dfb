using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using CyvaTra;

namespace UserInterface
{
    // ============================================================
    // This class encapsulates the distribution initialization API functions
    //      CYVATRA_GetDistributionInfo
    //      CYVATRA_MakeDistributionFormula
    //      CYVATRA_DistributionCalculateX
    //      CYVATRA_DistributionCalculateP
    //      CYVATRA_DistributionPoints
    //      CYVATRA_DistributionStatistics
    //      CYVATRA_ExpandDistributionArrayUnits
    //      CYVATRA_SplitExponentialDistributionRateToDistribution
    // ============================================================
    public class Distribution
    {
        public DistributionInfo m_info;
        public string[]         m_parameters;

        // Extended parameters
        public string           m_Shift         = "";
        public string           m_boundMin      = "";
        public string           m_boundMax      = "";
        public string           m_StaticValue   = "";
        public bool             m_BoundModeIsP  = true;


        /// <summary>
        /// Default number of percentile points requested from the statistics call.
        /// </summary>
        private const int NUM_PERCENTILES_STANDARD = 7;

        // ----------------------------------------------------------------------------
        // DistributionIndex is always from DistributionInfo_Array
        // 
        // These functions create only m_info not m_parameters -
        // they get index and deal with distribution properly
        // ----------------------------------------------------------------------------
        public static bool GetDistribution(int DistributionIndex, out Distribution? distr)
        {
            distr = new Distribution();

            // On failure distr is still a new, non-null object with unset m_info and m_parameters,
            // so callers must check the return value, not null.
            if(false == DistributionInfo.GetDistributionInfo(DistributionIndex, out distr.m_info))
            {
                return false;
            }
            // The parameters start as the library's default value strings, one per
            // DistributionParameterInfo entry.
            distr.m_info.PopulateInitialValues(out distr.m_parameters);
            return true;
        }


        // ----------------------------------------------------------------------------
        // DistributionName is distribution's Code name from MATRIX
        // ----------------------------------------------------------------------------
        public static bool GetDistribution(string Name, out Distribution? distr)
        {
            distr = new Distribution();

            if(false == DistributionInfo.GetDistributionInfo(Name, out distr.m_info))
            {
                return false;
            }
            distr.m_info.PopulateInitialValues(out distr.m_parameters);
            return true;
        }


        // ----------------------------------------------------------------------------
        // This function is just encapsulate an external event parameter into
        // the Distribution class.
        //
        // DistributionIndex is always from DistributionInfo_Array
        // ----------------------------------------------------------------------------
        public static bool GetDistribution(ref DistributionInfo info, out Distribution? distr) 
        {
            // This overload ignores everything in info except m_ID and builds fresh info and
            // default parameters from it.
            return info.GetDistribution(out distr);
        }


        // ----------------------------------------------------------------------------
        // Name  is distribution's Code -- like
        //          HypGeoObj ( [1] , [2] , [3] , [4] , [5] )
        // Func  is parsed Code
        //
        // This function create this class's data using no INFO-class. Returns true if
        // all as usual and false upon errors
        //
        // This function is used in parsing Code in matrix's formulas. This is a part
        // of DoubleClickOnMatrixProduct sequence
        //
        // Initial values do not used. But all content from Code is copied to this class
        // and extended parameters also separated into class members
        // ----------------------------------------------------------------------------
        //
        //Matrix double left click then edit formula:
        //  GetDistribution() by LantarioDistr(x, x, ...) -> IsObject = false
        //  OR
        //  GetDistribution() by VfHypGeoObj(x, x, ...) -> IsObject = true
        public static bool GetDistribution(ref ParsedFunction Func, out Distribution? distr, out bool IsObject)
        {
            distr = null;
            IsObject = false;
            // Only plain and object distribution functions are accepted; every other FunctionType
            // returns false with distr left null.
            switch(Func.GetFunctionType())
            {
                case ParsedFunction.FunctionType.LANTARIO_TYPE_DISTRIBUTION_OBJ: { IsObject = true;  break; }
                case ParsedFunction.FunctionType.LANTARIO_TYPE_DISTRIBUTION:     { IsObject = false; break; }
                default: return false;
            }

            // The first four characters of the parsed name are dropped before lookup, so the name
            // must be at least four characters long or Substring throws.
            string strDistrName = Func.m_strName.Substring(4, Func.m_strName.Length - 4);
            if(false == GetDistribution(strDistrName, out distr)) return false;

            // How many parameters should be?
            int MaxParams = distr.m_parameters.Count();
            int NumParams = Func.m_Parameters.Count();
            // Fewer arguments than the distribution defines is a failure, but extra arguments are
            // allowed and are read as extended parameters.
            if(NumParams < MaxParams) return false;

            // Copy all parameters
            for(int i = 0 ; i < MaxParams ; i++)
            {
                distr.m_parameters[i] = Func.m_Parameters[i];
            }

            // Extended parameters defined after all. In most distributions
            // it starts from [4]: shift and then boundTo. In others also
            // [5]: boundTo. for Pert's static value is at [5]
            for(int i = MaxParams ; i < NumParams ; i++)
            {
                distr.GetExtendedParameter(Func.m_Parameters[i]);
            }
            return true;
        }

        // ----------------------------------------------------------------------------
        // Parse and get these extended parameters:
        //
        //      LantarioShift(expr)
        //      LantarioXBounds(min)
        //      LantarioXBounds(min, max)
        //      LantarioPBounds(min)
        //      LantarioPBounds(min, max)
        //      LantarioStatic(static value)
        //
        // ----------------------------------------------------------------------------
        private bool GetExtendedParameter(string strParam)
        {
            // Call with no _LIBCore suffix becuase all called function inside this
            // one are managed also
            ParsedFormula fpane = new ParsedFormula();
            if(fpane.Parse(strParam))
            {
                if(1 == fpane.GetFunctionsCount())
                {
                    if(fpane.GetFunction(0, out ParsedFunction func))
                    {
                        if("LantarioShift" ==  func.m_strName)
                        {
                            // Any argument count other than one fails without changing m_Shift.
                            if(1 != func.m_Parameters.Count()) return false;

                            m_Shift = func.m_Parameters[0];
                            return true;
                        }

                        if("LantarioXBounds" ==  func.m_strName)
                        {
                            int nPar = func.m_Parameters.Count();
                            switch(nPar)
                            {
                                // An X-bound with one argument sets only the minimum; m_boundMax
                                // keeps whatever value it already had.
                                case 1: { m_boundMin = func.m_Parameters[0]; m_BoundModeIsP = false; return true; }
                                case 2: { m_boundMin = func.m_Parameters[0]; m_boundMax = func.m_Parameters[1]; m_BoundModeIsP = false; return true; }
                                default: return false;
                            }
                        }

                        if("LantarioPBounds" ==  func.m_strName)
                        {
                            int nPar = func.m_Parameters.Count();
                            switch(nPar)
                            {
                                // The P-bound forms share m_boundMin and m_boundMax with the
                                // X-bound forms, and only m_BoundModeIsP tells them apart; the
                                // bound parsed last wins.
                                case 1: { m_boundMin = func.m_Parameters[0]; m_BoundModeIsP = true; return true; }
                                case 2: { m_boundMin = func.m_Parameters[0]; m_boundMax = func.m_Parameters[1]; m_BoundModeIsP = true; return true; }
                                default: return false;
                            }
                        }

                        if("LantarioStatic" ==  func.m_strName)
                        {
                            if(1 != func.m_Parameters.Count()) return false;

                            m_StaticValue = func.m_Parameters[0];
                            return true;
                        }
                    }
                }
            }

            // Unparsable text, a parse with more than one function, or an unknown function name
            // all still report success and leave the members unchanged.
            return true; // ignore errors
        }

        // ----------------------------------------------------------------------------
        // This function updates function func with encapsulated distribution parameters
        // taken from class m_info and m_parameters. If this class is VfDistr inside VfHyperObj
        // (bCalledFromHyperGeoObj == true) then function is root VfHypergeoObj and
        // all extended parameters are applied too.
        // ----------------------------------------------------------------------------
        public bool UpdateParentFormula(ref ParsedFunction Func, bool IsObject, bool bVerify = false)
        {
            // Collect parameters from this~ and encapsulate
            if(GetFormulaEx(out string strFormula, IsObject, bVerify))
            {
                // Update this function ...
                ParsedFormula fpane = new ParsedFormula();

                // Prepare data
                if(fpane.Parse(strFormula))
                {
                    // Place it in func
                    if(fpane.GetFunction(0, out ParsedFunction func))
                    {
                        // Update data
                        return Func.UpdateParentFormula(ref func);
                    }
                }
            }
            return false;
        }

        // ----------------------------------------------------------------------------
        // Check if boundaries are used in this distribution
        // ("just" check if data is inited)
        // ----------------------------------------------------------------------------
        public bool IsBounded()
        {
            return 0 < m_boundMin.Length  || 0 < m_boundMax.Length;
        }

        // ----------------------------------------------------------------------------
        // Check if shift is used distribution ("just" get from extended parameters).
        // ----------------------------------------------------------------------------
        public bool IsShifted()
        {
            return 0 < m_Shift.Length;
        }

        // ----------------------------------------------------------------------------
        // ChartPoints is reference to class that stores diagram's data.
        // This class encapsulate data taken from LantaRio Library
        // ----------------------------------------------------------------------------
        public bool CalculatePoints(int PointsCount, out double[]? x, out double[]? y, bool Cumulative = false)
        {
            x = null;
            y = null;
            // A count of zero or less returns true with x and y both null, so callers must
            // null-check even on success.
            if(0 >= PointsCount) return true;

            // Both arrays are allocated here and filled in place by the native call, so their
            // length must equal PointsCount.
            x = new double[PointsCount];
            y = new double[PointsCount];

            if(0 ==Utils.CYVATRA_DistributionPoints(
                x, 
                y, 
                PointsCount,
                m_info.m_ID, 
                m_parameters,
                m_parameters.Count(),
                m_Shift,
                m_BoundModeIsP ? 1 : 0,
                m_boundMin,
                m_boundMax,
                Cumulative ? 1 : 0)) 
            { 
                return false; 
            }

            return true;
        }

        // ----------------------------------------------------------------------------
        // Calc value for prob = p using LantaRio Statistical Library
        // ----------------------------------------------------------------------------
        public bool CalculateX(out double x, string p)
        {
            x = double.NaN;
            // A non-numeric string returns false with x left NaN and the native library is never
            // called.
            if (1 != Utils.str_is_number_LIBCore(p, out double pd)) return false;
            return this.CalculateX(out x, pd);
        }

        // ----------------------------------------------------------------------------
        // Calc value for prob = p using LantaRio Statistical Library
        // ----------------------------------------------------------------------------
        public bool CalculateX(out double x, double p)
        {
            x = double.NaN;
            // On failure x is whatever the native call left there, not necessarily NaN.
            if(0 == Utils.CYVATRA_DistributionCalculateX(
                                            ref x, 
                                            p,
                                            m_info.m_ID, 
                                            m_parameters,
                                            m_parameters.Count(),
                                            m_Shift,
                                            m_BoundModeIsP ? 1 : 0,
                                            m_boundMin,
                                            m_boundMax)) 
            { 
                return false; 
            }

            return true;
        }

        // ----------------------------------------------------------------------------
        // Calc prob for value = x using LantaRio Statistical Library
        // ----------------------------------------------------------------------------
        public bool CalculateP(out double p, string x, bool Cumulative = true)
        {
            p = double.NaN;
            if (1 != Utils.str_is_number_LIBCore(x, out double xd)) return false;
            return this.CalculateP(out p, xd, Cumulative);
        }

        // ----------------------------------------------------------------------------
        // Calc prob for value = x using LantaRio Statistical Library
        // ----------------------------------------------------------------------------
        public bool CalculateP(out double p, double x, bool Cumulative = true)
        {
            p = double.NaN;

            // The single value is wrapped in a one-element array because the native call takes an
            // array and a count.
            double[] dx = { x };

            if(0 == Utils.CYVATRA_DistributionCalculateP(
                                            ref p,
                                            dx,
                                            1,
                                            m_info.m_ID, 
                                            m_parameters,
                                            m_parameters.Count(),
                                            m_Shift,
                                            m_BoundModeIsP ? 1 : 0,
                                            m_boundMin,
                                            m_boundMax,
                                            Cumulative ? 1 : 0)) 
            { 
                return false; 
            }

            return true;
        }


        // ----------------------------------------------------------------------------
        // Calc probs for values from x using LantaRio Statistical Library
        // ----------------------------------------------------------------------------
        public bool CalculateP(out double p, double[] x, bool Cumulative = true)
        {
            p = double.NaN;
            // The native call writes only one result into p, whatever the length of x.
            if (0 == Utils.CYVATRA_DistributionCalculateP(
                                            ref p,
                                            x,
                                            x.Count(),
                                            m_info.m_ID, 
                                            m_parameters,
                                            m_parameters.Count(),
                                            m_Shift,
                                            m_BoundModeIsP ? 1 : 0,
                                            m_boundMin,
                                            m_boundMax,
                                            Cumulative ? 1 : 0))
            {
                return false;
            }

            return true;
        }


        // ----------------------------------------------------------------------------
        // This function returns program code that defines distribution.
        // This is code parsing API section results in.
        // 
        // For example this source code defines Exponential distribution with 
        // these parameters:
        //
        //      LantarioExpon(3.65,LantarioShift(444),LantarioBounds(-6,8))
        //
        // ----------------------------------------------------------------------------
        public bool GetFormulaEx(out string strFormula, bool IsObject, bool Verify = true)
        {
            // IsObject picks between the object-formula and the plain-formula builder; both take
            // the same members.
            if (IsObject)
            {
                return this.GetObjectFormula(out strFormula, Verify);
            }
            else
            {
                return this.GetFormula(out strFormula, Verify);
            }
        }



        // ----------------------------------------------------------------------------
        // This function returns program code that defines distribution.
        // This is code parsing API section results in.
        // 
        // For example this source code defines Exponential distribution with 
        // these parameters:
        //
        //      LantarioExpon(3.65,LantarioShift(444),LantarioBounds(-6,8))
        //
        // ----------------------------------------------------------------------------
        public bool GetFormula(out string strFormula, bool Verify = true)
        {
            strFormula = "";
            IntPtr pstrOut = Utils.CYVATRA_MakeDistributionFormula(
                m_info.m_ID,
                m_parameters,
                m_parameters.Count(),
                m_Shift,
                m_BoundModeIsP ? 1 : 0,
                m_boundMin,
                m_boundMax,
                m_StaticValue, 
                null,
                Verify ? 1 : 0);

            if(IntPtr.Zero == pstrOut)
            {
                return false;
            }

            // The returned pointer is read as a UTF-16 string and copied; it is never freed here.
            strFormula = Marshal.PtrToStringUni(pstrOut)!;
            return true;
        }

        // ----------------------------------------------------------------------------
        // This function returns program code that defines distribution.
        // This is code parsing API section results in.
        // 
        // For example this source code defines Exponential distribution with 
        // these parameters:
        //
        //      VfExponObj(3.65,LantarioShift(444),LantarioBounds(-6,8))
        //
        // ----------------------------------------------------------------------------
        public bool GetObjectFormula(out string strObjectFormula, bool Verify = true)
        {
            strObjectFormula = "";
            IntPtr pstrOut = Utils.CYVATRA_MakeDistributionObjectFormula(
                m_info.m_ID,
                m_parameters,
                m_parameters.Count(),
                m_Shift,
                m_BoundModeIsP ? 1 : 0,
                m_boundMin,
                m_boundMax,
                m_StaticValue, 
                Verify ? 1 : 0);

            if(IntPtr.Zero == pstrOut)
            {
                return false;
            }

            strObjectFormula = Marshal.PtrToStringUni(pstrOut)!;
            return true;
        }

        // ----------------------------------------------------------------------------
        // All errors are accumulated and can be received as list.
        // ----------------------------------------------------------------------------
        public string GetLastError()
        {
            // Errors come from library-wide state, not from this instance, so any Distribution
            // object returns the same text.
            IntPtr pstrErrors = Utils.CYVATRA_GetDistributionError();
            return Marshal.PtrToStringUni(pstrErrors)!;
        }

        // ----------------------------------------------------------------------------
        // This function can used for diagnostics only
        // ----------------------------------------------------------------------------
        static public void PrintPointsToConsole(int PointsCount, double[] x, double[] y)
        {
            Console.Write($"Chart points ({PointsCount}):\nx: ");

            // Reads x[0] to x[PointsCount-1], so both arrays must hold at least PointsCount
            // elements.
            for(int i = 0 ; i < PointsCount ; i++) Console.Write("{0,8} ", Utils.DblToString(x[i], 4));

            Console.Write("\ny: ");
            for(int i = 0 ; i < PointsCount ; i++) Console.Write("{0,8} ", Utils.DblToString(y[i], 4));

            Console.WriteLine("");
        }

        // ----------------------------------------------------------------------------
        // This function calculates statistics. Note that input PercentilesCount has
        // to be equal. Means to 7, then outputs arrays X,P must be all double.
        // ----------------------------------------------------------------------------
        public bool CalculateStatistics(out DistributionStatistics statistics, int PercentilesCount = NUM_PERCENTILES_STANDARD)
        {
            statistics = new DistributionStatistics();

            // n = PercentilesCount
            double[]? outPercentilesP = null;
            double[]? outPercentilesX = null;

            // With a count of zero or less the arrays stay null, and the method returns false even
            // if the native call succeeded.
            if(0 < PercentilesCount)
            {
                outPercentilesP = new double[PercentilesCount];
                outPercentilesX = new double[PercentilesCount];
            }

            // The native call fills every statistic field through out arguments and writes
            // PercentilesCount pairs into the two arrays.
            if(0 == Utils.CYVATRA_DistributionStatistics(
                m_info.m_ID, 
                m_parameters,
                m_parameters.Count(),
                m_Shift,
                m_BoundModeIsP ? 1 : 0,
                m_boundMin,
                m_boundMax,
                out statistics.m_Mean,
                out statistics.m_Median,
                out statistics.m_Mode,
                out statistics.m_Min,
                out statistics.m_Max,
                out statistics.m_StDev,
                out statistics.m_Variance,
                out statistics.m_CofV,
                out statistics.m_Skewness,
                out statistics.m_Kurtosis,
                PercentilesCount,
                outPercentilesP,
                outPercentilesX))
            {
                return false;
            }

            if(outPercentilesP == null) return false;
            if(outPercentilesX == null) return false;

            // m_percentiles is created on first use; if it already exists, new points are appended
            // after the old ones rather than replacing them.
            if(statistics.m_percentiles == null)
            {
                statistics.m_percentiles = new List<DistributionStatistics.PercentilePoint>();
            }

            for(int i = 0 ; i < PercentilesCount ; i++)
            {
                // Each point pairs a probability with its value, e.g. index 3 of the default 7
                // gives (outPercentilesP[3], outPercentilesX[3]).
                statistics.m_percentiles.Add(new DistributionStatistics.PercentilePoint(outPercentilesP[i], outPercentilesX[i]));
            }

            return true;
        }
    }
}
