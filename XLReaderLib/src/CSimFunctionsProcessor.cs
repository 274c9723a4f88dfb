/*
 * Rewrites spreadsheet formulas that call Lantario simulation and statistics functions into short
 * internal function names, with one or more numbered slot arguments placed ahead of the user's own
 * arguments. InitFormulalHandlers fills g_FormulaProcessors once, mapping each unprefixed function
 * name to a handler of the TFormulaProcessor shape. A handler searches the formula
 * case-insensitively for its own prefixed name. On a match it writes the rewritten text to
 * newFormula, reports the function kind through TypeOfProcessedFunction and returns true;
 * otherwise it returns false. Slot numbers come from static counters that persist across calls,
 * and several handlers share one counter, so the numbers a formula receives depend on every
 * formula rewritten before it. strRef is read only by the correlation-matrix handler, which takes
 * its row and column counts.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace XLReaderLib
{
    /// <summary>
    /// Apart from ResetAllCounters, every member is static, so the handler table and all slot
    /// counters are held once for the whole program rather than per instance.
    /// </summary>
    class CSimFunctionsProcessor
    {
        /// <summary>
        /// Base prefix for names that do not carry "Sim" directly after it, such as the copula,
        /// precision and six-sigma functions. For example, PREFIX_VISIBLE + "CopulaMultiT(" gives
        /// "LantarioCopulaMultiT(".
        /// </summary>
        public const string PREFIX_VISIBLE = "Lantario";
        /// <summary>
        /// SimPrefix already ends in "Sim", so Sim-statistic constants append only the statistic
        /// name. For example, SimPrefix + "Mean(" matches "LantarioSimMean(".
        /// </summary>
        public const string SimPrefix= "LantarioSim";
        /// <summary>
        /// Every search constant ends in "(". This keeps names that start the same from matching
        /// each other. "LantarioSimPercentile(" cannot match inside "LantarioSimPercentileD(", and
        /// "LantarioSimMean(" cannot match inside "LantarioSimMeanDeviation(". Keep the trailing
        /// parenthesis on any new constant.
        /// </summary>
        public const string sLantarioSimPercentile=SimPrefix+"Percentile(";
        public const string sLantarioSimProbability=SimPrefix+"Probability(";
        public const string sLantarioSimCorrelation=SimPrefix+"Correlation(";
        public const string sLantarioSimCorrelationMatrix=SimPrefix+"CorrelationMatrix(";
        public const string sLantarioSimCofV = SimPrefix + "CofV(";
        public const string sLantarioSimCVARp = SimPrefix+ "CVARp(";
        public const string sLantarioSimCVARx = SimPrefix + "CVARx(";
        public const string sLantarioSimKurtosis = SimPrefix + "Kurtosis(";
        public const string sLantarioSimMin = SimPrefix + "Min(";
        public const string sLantarioSimMax = SimPrefix + "Max(";
        public const string sLantarioSimMSE = SimPrefix + "MSE(";
        public const string sLantarioSimMean = SimPrefix + "Mean(";
        public const string sLantarioSimMeanDeviation = SimPrefix + "MeanDeviation(";
        public const string sLantarioSimStdev = SimPrefix + "Stdev(";
        public const string sLantarioSimSkewness = SimPrefix + "Skewness(";
        public const string sLantarioSimSemiVariance = SimPrefix + "SemiVariance(";
        public const string sLantarioSimSemiStdev = SimPrefix + "SemiStdev(";
        public const string sLantarioSimTable = SimPrefix + "Table(";
        public const string sLantarioSimVariance = SimPrefix + "Variance(";
        public const string sLantarioSimValue = SimPrefix + "Value(";
        /// <summary>
        /// From here on some constants are built on PREFIX_VISIBLE. Where the function name itself
        /// starts with "Sim", it is spelled out in the suffix, so "Lantario" +
        /// "SimSensitivityMean(" has the same form as the SimPrefix constants.
        /// </summary>
        public const string sLantarioCopulaMultiNormal = PREFIX_VISIBLE + "CopulaMultiNormal(";
        public const string sLantarioCopulaMultiT = PREFIX_VISIBLE + "CopulaMultiT(";
        public const string sLantarioSimMoments = SimPrefix + "Moments(";
        public const string sLantarioPrecisionProbability = PREFIX_VISIBLE+"PrecisionProbability(";
        public const string sLantarioPrecisionPercentile = PREFIX_VISIBLE+"PrecisionPercentile(";
        public const string sLantarioSimSensitivityMean = PREFIX_VISIBLE + "SimSensitivityMean(";
        public const string sLantarioSimSensitivityPercentile = PREFIX_VISIBLE + "SimSensitivityPercentile(";
        public const string sLantarioSixSigmaDefectPPM = PREFIX_VISIBLE + "SixSigmaDefectPPM(";
        public const string sLantarioSixSigmaProbDefectShift = PREFIX_VISIBLE + "SixSigmaProbDefectShift(";
        public const string sLantarioSixSigmaProbDefectShiftLower = PREFIX_VISIBLE + "SixSigmaProbDefectShiftLower(";
        public const string sLantarioSixSigmaProbDefectShiftUpper = PREFIX_VISIBLE + "SixSigmaProbDefectShiftUpper(";
        public const string sLantarioSixSigmaDefectShiftPPMLower = PREFIX_VISIBLE + "SixSigmaDefectShiftPPMLower(";
        public const string sLantarioSixSigmaDefectShiftPPMUpper = PREFIX_VISIBLE + "SixSigmaDefectShiftPPMUpper(";
        public const string sLantarioSixSigmaSigmaLevel = PREFIX_VISIBLE + "SixSigmaSigmaLevel(";
        public const string sLantarioSixSigmaYield = PREFIX_VISIBLE + "SixSigmaYield(";
        public const string sLantarioSixSigmaDefectShiftPPM = PREFIX_VISIBLE + "SixSigmaDefectShiftPPM(";
        /// <summary>
        /// The "D" variants differ from the plain percentile and probability names only by the
        /// letter before "(", which is what keeps the two searches apart.
        /// </summary>
        public const string sLantarioSimPercentileD = SimPrefix + "PercentileD(";
        public const string sLantarioSimProbabilityD = SimPrefix + "ProbabilityD(";
        public const string sLantarioSimTVARp = SimPrefix + "TVARp(";
        public const string sLantarioSimTVARx = SimPrefix + "TVARx(";
        /// <summary>
        /// Handler contract shared by every Process_ method. On a true return, newFormula holds the
        /// rewritten formula and TypeOfProcessedFunction holds the function kind cast to int. On
        /// most false returns neither is assigned, so the caller's values are left unchanged.
        /// strFormula is only read, even though it is passed by ref.
        /// </summary>
        public delegate bool TFormulaProcessor(ref string strRef, ref string strFormula, ref string newFormula, ref int TypeOfProcessedFunction);
        /// <summary>
        /// Keys are the function names without the Lantario prefix. Each handler does its own
        /// prefixed search on the formula, so the key and the handler's constant must name the same
        /// function. Adding a key twice throws, which is why filling is guarded by m_IsInit.
        /// </summary>
        public static Dictionary<string, TFormulaProcessor> g_FormulaProcessors = new Dictionary<string, TFormulaProcessor>();
        /// <summary>
        /// Set only at the end of InitFormulalHandlers, after all handlers have been added, and
        /// never cleared in this class.
        /// </summary>
        private static bool m_IsInit = false;
        static string KEY_IF = "if(";
        static int LEN_KEY_IF = KEY_IF.Length;
        /// <summary>
        /// Shared slot counter. It is advanced by the percentile, probability, CVAR, TVAR,
        /// mean-deviation, precision, sensitivity, six-sigma and "D" handlers, by 2 per correlation
        /// call, and by the matrix width per correlation-matrix call. The numbers handed out
        /// therefore interleave across all of these functions.
        /// </summary>
        static int g_SimPercentile_cnt_funcs = 0;
        /// <summary>
        /// Second index for correlation calls, advanced by one per match, separate from the
        /// percentile slots the same call reserves.
        /// </summary>
        static int g_CoreCacheSimCorrelation_cnt_fnc = 0;
        /// <summary>
        /// Second index for correlation-matrix calls, advanced by one per square match.
        /// </summary>
        static int g_CoreCacheSimCorrelationMatrix_cnt_fnc = 0;
        /// <summary>
        /// Per-statistic counters. Each is advanced by its own handler, and four of them (mean,
        /// variance, skewness, kurtosis) are also advanced by the moments handler. The
        /// semi-variance counter serves both semi-variance and semi-stdev.
        /// </summary>
        public static int g_SimCofVec_Refs_map_cnt_funcs = 0;
        public static int g_SimKurtosisVec_Refs_map_cnt_funcs = 0;
        public static int g_SimMinVec_Refs_map_cnt_funcs = 0;
        public static int g_SimMaxVec_Refs_map_cnt_funcs = 0;
        public static int g_SimMSEVec_Refs_map_cnt_funcs = 0;
        public static int g_SimMeanVec_Refs_map_cnt_funcs = 0;
        public static int g_SimStdevVec_Refs_map_cnt_funcs = 0;
        public static int g_SimSkewnessVec_Refs_map_cnt_funcs = 0;
        public static int g_SimSemiVarianceVec_Refs_map_cnt_funcs = 0;
        public static int g_SimTableVec_Refs_map_cnt_funcs = 0;
        public static int g_SimVarianceVec_Refs_map_cnt_funcs = 0;
        public static int g_SimValueVec_Refs_map_cnt_funcs = 0;
        /// <summary>
        /// Copula counters, one per copula kind. Each is advanced only when its handler finds a
        /// closing bracket and rewrites the formula.
        /// </summary>
        public static int g_CopulaMultiNormal_Refs_map_cnt_funcs = 0;
        public static int g_CopulaMultiT_Refs_map_cnt_funcs = 0;



        /// <summary>
        /// Lets callers check whether the handler table has been filled before looking handlers up
        /// in it.
        /// </summary>
        public static bool IsInit()
        {
            return m_IsInit;
        }


        /// <summary>
        /// Fills the handler table with 40 entries. Each key is the constant of its handler minus
        /// the "Lantario" prefix, for example "SimMean(" for sLantarioSimMean.
        /// </summary>
        public static void InitFormulalHandlers()
        {
            // A second call returns here instead of re-adding keys, which would throw on the first
            // duplicate.
            if (IsInit())
            {
                return;
            }

            g_FormulaProcessors.Add("SimPercentile(", Process_SimPercentile);
            g_FormulaProcessors.Add("SimProbability(", Process_SimProbability);
            g_FormulaProcessors.Add("SimCorrelation(", Process_SimCorrelation);
            g_FormulaProcessors.Add("SimCorrelationMatrix(", Process_SimCorrelationMatrix);
            g_FormulaProcessors.Add("SimCofV(", Process_SimCofV);
            g_FormulaProcessors.Add("SimCVARp(", Process_SimCVARp);
            g_FormulaProcessors.Add("SimCVARx(", Process_SimCVARx);
            g_FormulaProcessors.Add("SimKurtosis(", Process_SimKurtosis);
            g_FormulaProcessors.Add("SimMin(", Process_SimMin);
            g_FormulaProcessors.Add("SimMax(", Process_SimMax);
            g_FormulaProcessors.Add("SimMSE(", Process_SimMSE);
            g_FormulaProcessors.Add("SimMean(", Process_SimMean);
            g_FormulaProcessors.Add("SimMeanDeviation(", Process_SimMeanDeviation);
            g_FormulaProcessors.Add("SimStdev(", Process_SimStdev);
            g_FormulaProcessors.Add("SimSkewness(", Process_SimSkewness);
            g_FormulaProcessors.Add("SimSemiVariance(", Process_SimSemiVariance);
            g_FormulaProcessors.Add("SimSemiStdev(", Process_SimSemiStdev);
            g_FormulaProcessors.Add("SimTable(", Process_SimTable);
            g_FormulaProcessors.Add("SimVariance(", Process_SimVariance);
            g_FormulaProcessors.Add("SimValue(", Process_SimValue);
            g_FormulaProcessors.Add("CopulaMultiNormal(", Process_CopulaMultiNormal);
            g_FormulaProcessors.Add("CopulaMultiT(", Process_CopulaMultiT);
            g_FormulaProcessors.Add("SimMoments(", Process_SimMoments);
            g_FormulaProcessors.Add("PrecisionProbability(", Process_PrecisionProbability);
            g_FormulaProcessors.Add("PrecisionPercentile(", Process_PrecisionPercentile);
            g_FormulaProcessors.Add("SimSensitivityMean(", Process_SimSensitivityMean);
            g_FormulaProcessors.Add("SimSensitivityPercentile(", Process_SimSensitivityPercentile);
            g_FormulaProcessors.Add("SixSigmaDefectPPM(", Process_SixSigmaDefectPPM);
            g_FormulaProcessors.Add("SixSigmaProbDefectShift(", Process_SixSigmaProbDefectShift);
            g_FormulaProcessors.Add("SixSigmaProbDefectShiftLower(", Process_SixSigmaProbDefectShiftLower);
            g_FormulaProcessors.Add("SixSigmaProbDefectShiftUpper(", Process_SixSigmaProbDefectShiftUpper);
            g_FormulaProcessors.Add("SixSigmaDefectShiftPPMLower(", Process_SixSigmaDefectShiftPPMLower);
            g_FormulaProcessors.Add("SixSigmaDefectShiftPPMUpper(", Process_SixSigmaDefectShiftPPMUpper);
            g_FormulaProcessors.Add("SixSigmaSigmaLevel(", Process_SixSigmaSigmaLevel);
            g_FormulaProcessors.Add("SixSigmaYield(", Process_SixSigmaYield);
            g_FormulaProcessors.Add("SixSigmaDefectShiftPPM(", Process_SixSigmaDefectShiftPPM);
            g_FormulaProcessors.Add("SimPercentileD(", Process_SimPercentileD);
            g_FormulaProcessors.Add("SimProbabilityD(", Process_SimProbabilityD);
            g_FormulaProcessors.Add("SimTVARp(", Process_SimTVARp);
            g_FormulaProcessors.Add("SimTVARx(", Process_SimTVARx);
            m_IsInit = true;
        }
        
        /// <summary>
        /// Only the shared percentile counter is set back to zero here; the correlation,
        /// per-statistic and copula counters keep their current values.
        /// </summary>
        private void ResetAllCounters()
        {
            g_SimPercentile_cnt_funcs = 0;
        }

        /// <summary>
        /// Replaces every case-insensitive occurrence of oldValue in text, not just the first.
        /// </summary>
        private static string ReplaceIgnoreCase(string text, string oldValue, string newValue)
        {
            // Regex.Escape makes the "(" in the search constant literal rather than a group
            // opener. The lambda evaluator inserts newValue verbatim, so no "$" substitution
            // syntax is ever interpreted in it. Because newValue is built once before the call,
            // every occurrence gets the same slot number: with the mean counter at 3,
            // "LantarioSimMean(A1)+LantarioSimMean(B1)" becomes "MRSmMn(3,A1)+MRSmMn(3,B1)", and
            // the counter becomes 4.
            return Regex.Replace(text, Regex.Escape(oldValue), m => newValue, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        }

        /// <summary>
        /// Formats all 17 counters into one line of label=value pairs, for example "Pct=7 Corr=1
        /// ... CpMT=0", so the current slot state can be inspected.
        /// </summary>
        public static string GetCountersSnapshot()
        {
            return $"Pct={g_SimPercentile_cnt_funcs} Corr={g_CoreCacheSimCorrelation_cnt_fnc} CorrM={g_CoreCacheSimCorrelationMatrix_cnt_fnc} Mean={g_SimMeanVec_Refs_map_cnt_funcs} Var={g_SimVarianceVec_Refs_map_cnt_funcs} Stdev={g_SimStdevVec_Refs_map_cnt_funcs} Skew={g_SimSkewnessVec_Refs_map_cnt_funcs} Kurt={g_SimKurtosisVec_Refs_map_cnt_funcs} CofV={g_SimCofVec_Refs_map_cnt_funcs} Min={g_SimMinVec_Refs_map_cnt_funcs} Max={g_SimMaxVec_Refs_map_cnt_funcs} MSE={g_SimMSEVec_Refs_map_cnt_funcs} SemiVar={g_SimSemiVarianceVec_Refs_map_cnt_funcs} Table={g_SimTableVec_Refs_map_cnt_funcs} Value={g_SimValueVec_Refs_map_cnt_funcs} CpMN={g_CopulaMultiNormal_Refs_map_cnt_funcs} CpMT={g_CopulaMultiT_Refs_map_cnt_funcs}";
        }

        public static bool Process_SimPercentile(ref string strRef, ref string strFormula, ref string newFormula, ref int TypeOfProcessedFunction)
        {
            // OrdinalIgnoreCase means "lantariosimpercentile(" also matches. The replacement below
            // uses a case-insensitive regex, so it rewrites the same spelling that was found.
            if (strFormula.IndexOf(sLantarioSimPercentile, StringComparison.OrdinalIgnoreCase) > -1)
            {
                TypeOfProcessedFunction = (int)XLSheetMathExpr.TypeOfFunction.ft_SimPercentile;
                // Post-increment: the call receives the current value and the counter moves on by
                // one. For example, with the counter at 4, "LantarioSimPercentile(A1,0.9)" becomes
                // "MRSmP(4,A1,0.9)" and the counter becomes 5.
                newFormula = ReplaceIgnoreCase(strFormula, sLantarioSimPercentile, "MRSmP(" + g_SimPercentile_cnt_funcs++ + ",");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Takes its slot from the percentile counter, not from a counter of its own. A percentile
        /// call at slot 4 followed by this call gives "MRSmPr(5," and leaves the counter at 6.
        /// </summary>
        public static bool Process_SimProbability(ref string strRef, ref string strFormula, ref string newFormula, ref int TypeOfProcessedFunction)
        {
            if (strFormula.IndexOf(sLantarioSimProbability, StringComparison.OrdinalIgnoreCase) > -1)
            {
                TypeOfProcessedFunction = (int)XLSheetMathExpr.TypeOfFunction.ft_SimProbability;
                newFormula = ReplaceIgnoreCase(strFormula, sLantarioSimProbability, "MRSmPr(" + g_SimPercentile_cnt_funcs++ + ",");
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Reserves two consecutive percentile slots plus one correlation index. With the
        /// percentile counter at 5 and the correlation counter at 1, "LantarioSimCorrelation("
        /// becomes "MRSmCr(5,1,", and the counters end at 7 and 2.
        /// </summary>
        public static bool Process_SimCorrelation(ref string strRef, ref string strFormula, ref string newFormula, ref int TypeOfProcessedFunction)
        {
            if (strFormula.IndexOf(sLantarioSimCorrelation, StringComparison.OrdinalIgnoreCase) > -1)
            {
                TypeOfProcessedFunction = (int)XLSheetMathExpr.TypeOfFunction.ft_SimCorrelation;
                // Both counter values are read here, before either is advanced, so the inserted
                // numbers are the first reserved slot and the current correlation index.
                newFormula = ReplaceIgnoreCase(strFormula, sLantarioSimCorrelation, "MRSmCr(" + g_SimPercentile_cnt_funcs + "," + g_CoreCacheSimCorrelation_cnt_fnc + ",");
                // Advancing by 2 keeps the second reserved slot from being handed to the next
                // percentile-counter function.
                g_SimPercentile_cnt_funcs = g_SimPercentile_cnt_funcs + 2; 
                g_CoreCacheSimCorrelation_cnt_fnc++;
                return true;
            }
            return false;
        }

        /// <summary>
        /// "LantarioSimCorrelation(" cannot match here, because the shorter name's "(" does not
        /// occur right after "Correlation" in "LantarioSimCorrelationMatrix(".
        /// </summary>
        public static bool Process_SimCorrelationMatrix(ref string strRef, ref string strFormula, ref string newFormula, ref int TypeOfProcessedFunction)
        {
            if (strFormula.IndexOf(sLantarioSimCorrelationMatrix, StringComparison.OrdinalIgnoreCase) > -1)
            {
                // SimCorrelationMatrix(Range(N_Range x N_Range), ResultIdx)
                // output must be 'square'
                int iRows, iCols;
                // Takes the row and column counts of strRef, the only use of strRef by any handler
                // in this class.
                Utils.calc_ref_size(strRef, out iRows, out iCols);
                // A non-square size skips the rewrite entirely: false is returned, no counter
                // moves, and newFormula and TypeOfProcessedFunction stay untouched.
                if (iRows == iCols)
                {
                    TypeOfProcessedFunction = (int)XLSheetMathExpr.TypeOfFunction.ft_SSimCorrelationMatrix;
                    // For a 3 x 3 reference with the percentile counter at 10 and the matrix
                    // counter at 0, the call becomes "MRSmCrM(10,3,0," followed by the user's
                    // arguments.
                    newFormula = ReplaceIgnoreCase(strFormula, sLantarioSimCorrelationMatrix, "MRSmCrM(" + g_SimPercentile_cnt_funcs + "," + iCols + "," + g_CoreCacheSimCorrelationMatrix_cnt_fnc + ",");
                    // Reserves one percentile slot per column, so the example above moves the
                    // counter from 10 to 13 and the next percentile-counter function gets slot 13.
                    g_SimPercentile_cnt_funcs += iCols;
                    g_CoreCacheSimCorrelationMatrix_cnt_fnc++;
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Uses its own CofV counter, so CofV slots number independently of percentile slots, for
        /// example "MRSmCfv(0," for the first CofV call.
        /// </summary>
        public static bool Process_SimCofV(ref string strRef, ref string strFormula, ref string newFormula, ref int TypeOfProcessedFunction)
        {
            if (strFormula.IndexOf(sLantarioSimCofV, StringComparison.OrdinalIgnoreCase) > -1)
            {
                TypeOfProcessedFunction = (int)XLSheetMathExpr.TypeOfFunction.ft_SimCofV;
                newFormula = ReplaceIgnoreCase(strFormula, sLantarioSimCofV, "MRSmCfv(" + g_SimCofVec_Refs_map_cnt_funcs++ + ",");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shares the percentile counter; "LantarioSimCVARp(" and "LantarioSimCVARx(" differ only
        /// in the letter before "(", so neither matches the other.
        /// </summary>
        public static bool Process_SimCVARp(ref string strRef, ref string strFormula, ref string newFormula, ref int TypeOfProcessedFunction)
        {
            if (strFormula.IndexOf(sLantarioSimCVARp, StringComparison.OrdinalIgnoreCase) > -1)
            {
                TypeOfProcessedFunction = (int)XLSheetMathExpr.TypeOfFunction.ft_SimCVARp;
                newFormula = ReplaceIgnoreCase(strFormula, sLantarioSimCVARp, "MRSmCVp(" + g_SimPercentile_cnt_funcs++ + ",");
                return true;
            }
            return false;
        }

        public static bool Process_SimCVARx(ref string strRef, ref string strFormula, ref string newFormula, ref int TypeOfProcessedFunction)
        {
            if (strFormula.IndexOf(sLantarioSimCVARx, StringComparison.OrdinalIgnoreCase) > -1)
            {
                TypeOfProcessedFunction = (int)XLSheetMathExpr.TypeOfFunction.ft_SimCVARx;
                newFormula = ReplaceIgnoreCase(strFormula, sLantarioSimCVARx, "MRSmCVx(" + g_SimPercentile_cnt_funcs++ + ",");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same pattern as the CVAR handlers, on the shared percentile counter, with internal name
        /// MRSmTVp.
        /// </summary>
        public static bool Process_SimTVARp(ref string strRef, ref string strFormula, ref string newFormula, ref int TypeOfProcessedFunction)
        {
            if (strFormula.IndexOf(sLantarioSimTVARp, StringComparison.OrdinalIgnoreCase) > -1)
            {
                TypeOfProcessedFunction = (int)XLSheetMathExpr.TypeOfFunction.ft_SimTVARp;
                newFormula = ReplaceIgnoreCase(strFormula, sLantarioSimTVARp, "MRSmTVp(" + g_SimPercentile_cnt_funcs++ + ",");
                return true;
            }
            return false;
        }

        public static bool Process_SimTVARx(ref string strRef, ref string strFormula, ref string newFormula, ref int TypeOfProcessedFunction)
        {
            if (strFormula.IndexOf(sLantarioSimTVARx, StringComparison.OrdinalIgnoreCase) > -1)
            {
                TypeOfProcessedFunction = (int)XLSheetMathExpr.TypeOfFunction.ft_SimTVARx;
                newFormula = ReplaceIgnoreCase(strFormula, sLantarioSimTVARx, "MRSmTVx(" + g_SimPercentile_cnt_funcs++ + ",");
                return true;
            }
            return false;	
        }

        /// <summary>
        /// The kurtosis counter is also advanced by the moments handler, so a moments call between
        /// two kurtosis calls makes the second one skip a number.
        /// </summary>
        public static bool Process_SimKurtosis(ref string strRef, ref string strFormula, ref string newFormula, ref int TypeOfProcessedFunction)
        {
            if (strFormula.IndexOf(sLantarioSimKurtosis, StringComparison.OrdinalIgnoreCase) > -1)
            {
                TypeOfProcessedFunction = (int)XLSheetMathExpr.TypeOfFunction.ft_SimKurtosis;
                newFormula = ReplaceIgnoreCase(strFormula, sLantarioSimKurtosis, "MRSmKr(" + g_SimKurtosisVec_Refs_map_cnt_funcs++ + ",");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Own counter for minimum calls; each match inserts the current value and then adds one.
        /// </summary>
        public static bool Process_SimMin(ref string strRef, ref string strFormula, ref string newFormula, ref int TypeOfProcessedFunction)
        {
            if (strFormula.IndexOf(sLantarioSimMin, StringComparison.OrdinalIgnoreCase) > -1)
            {
                TypeOfProcessedFunction = (int)XLSheetMathExpr.TypeOfFunction.ft_SimMin;
                newFormula = ReplaceIgnoreCase(strFormula, sLantarioSimMin, "MRSmMi(" + g_SimMinVec_Refs_map_cnt_funcs++ + ",");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Own counter for maximum calls, following the same pattern as the minimum handler.
        /// </summary>
        public static bool Process_SimMax(ref string strRef, ref string strFormula, ref string newFormula, ref int TypeOfProcessedFunction)
        {
            if (strFormula.IndexOf(sLantarioSimMax, StringComparison.OrdinalIgnoreCase) > -1)
            {
                TypeOfProcessedFunction = (int)XLSheetMathExpr.TypeOfFunction.ft_SimMax;
                newFormula = ReplaceIgnoreCase(strFormula, sLantarioSimMax, "MRSmMa(" + g_SimMaxVec_Refs_map_cnt_funcs++ + ",");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Own counter for MSE calls, following the same pattern as the minimum handler.
        /// </summary>
        public static bool Process_SimMSE(ref string strRef, ref string strFormula, ref string newFormula, ref int TypeOfProcessedFunction)
        {
            if (strFormula.IndexOf(sLantarioSimMSE, StringComparison.OrdinalIgnoreCase) > -1)
            {
                TypeOfProcessedFunction = (int)XLSheetMathExpr.TypeOfFunction.ft_SimMSE;
                newFormula = ReplaceIgnoreCase(strFormula, sLantarioSimMSE, "MRSmMs(" + g_SimMSEVec_Refs_map_cnt_funcs++ + ",");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shares the mean counter with the moments handler. "LantarioSimMean(" does not match
        /// "LantarioSimMeanDeviation(" because of the trailing "(".
        /// </summary>
        public static bool Process_SimMean(ref string strRef, ref string strFormula, ref string newFormula, ref int TypeOfProcessedFunction)
        {
            if (strFormula.IndexOf(sLantarioSimMean, StringComparison.OrdinalIgnoreCase) > -1)
            {
                TypeOfProcessedFunction = (int)XLSheetMathExpr.TypeOfFunction.ft_SimMean;
                newFormula = ReplaceIgnoreCase(strFormula, sLantarioSimMean, "MRSmMn(" + g_SimMeanVec_Refs_map_cnt_funcs++ + ",");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unlike the plain mean handler, this one takes its slot from the shared percentile
        /// counter, not from the mean counter.
        /// </summary>
        public static bool Process_SimMeanDeviation(ref string strRef, ref string strFormula, ref string newFormula, ref int TypeOfProcessedFunction)
        {
            if (strFormula.IndexOf(sLantarioSimMeanDeviation, StringComparison.OrdinalIgnoreCase) > -1)
            {
                TypeOfProcessedFunction = (int)XLSheetMathExpr.TypeOfFunction.ft_SimMeanDeviation;
                newFormula = ReplaceIgnoreCase(strFormula, sLantarioSimMeanDeviation, "MRSmMD(" + g_SimPercentile_cnt_funcs++ + ",");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Own stdev counter. "LantarioSimStdev(" does not occur inside "LantarioSimSemiStdev(", so
        /// semi-stdev calls are not caught here.
        /// </summary>
        public static bool Process_SimStdev(ref string strRef, ref string strFormula, ref string newFormula, ref int TypeOfProcessedFunction)
        {
            if (strFormula.IndexOf(sLantarioSimStdev, StringComparison.OrdinalIgnoreCase) > -1)
            {
                TypeOfProcessedFunction = (int)XLSheetMathExpr.TypeOfFunction.ft_SimStdev;
                newFormula = ReplaceIgnoreCase(strFormula, sLantarioSimStdev, "MRSmStd(" + g_SimStdevVec_Refs_map_cnt_funcs++ + ",");
                return true;
            }
            return false;
        }

        /// <summary>
        /// The skewness counter is shared with the moments handler.
        /// </summary>
        public static bool Process_SimSkewness(ref string strRef, ref string strFormula, ref string newFormula, ref int TypeOfProcessedFunction)
        {
            if (strFormula.IndexOf(sLantarioSimSkewness, StringComparison.OrdinalIgnoreCase) > -1)
            {
                TypeOfProcessedFunction = (int)XLSheetMathExpr.TypeOfFunction.ft_SimSkewness;
                newFormula = ReplaceIgnoreCase(strFormula, sLantarioSimSkewness, "MRSmSk(" + g_SimSkewnessVec_Refs_map_cnt_funcs++ + ",");
                return true;
            }
            return false;
        }

        /// <summary>
        /// The semi-variance counter is shared with the semi-stdev handler. A semi-variance call at
        /// slot 2 followed by a semi-stdev call gives "MRSmSeSt(3,".
        /// </summary>
        public static bool Process_SimSemiVariance(ref string strRef, ref string strFormula, ref string newFormula, ref int TypeOfProcessedFunction)
        {
            if (strFormula.IndexOf(sLantarioSimSemiVariance, StringComparison.OrdinalIgnoreCase) > -1)
            {
                TypeOfProcessedFunction = (int)XLSheetMathExpr.TypeOfFunction.ft_SimSemiVariance;
                newFormula = ReplaceIgnoreCase(strFormula, sLantarioSimSemiVariance, "MRSmSeVr(" + g_SimSemiVarianceVec_Refs_map_cnt_funcs++ + ",");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Draws from the semi-variance counter rather than a counter of its own, so semi-stdev and
        /// semi-variance slots never repeat a number.
        /// </summary>
        public static bool Process_SimSemiStdev(ref string strRef, ref string strFormula, ref string newFormula, ref int TypeOfProcessedFunction)
        {
            if (strFormula.IndexOf(sLantarioSimSemiStdev, StringComparison.OrdinalIgnoreCase) > -1)
            {
                TypeOfProcessedFunction = (int)XLSheetMathExpr.TypeOfFunction.ft_SimSemiStdev;
                newFormula = ReplaceIgnoreCase(strFormula, sLantarioSimSemiStdev, "MRSmSeSt(" + g_SimSemiVarianceVec_Refs_map_cnt_funcs++ + ",");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Own table counter, advanced by one per match.
        /// </summary>
        public static bool Process_SimTable(ref string strRef, ref string strFormula, ref string newFormula, ref int TypeOfProcessedFunction)
        {
            if (strFormula.IndexOf(sLantarioSimTable, StringComparison.OrdinalIgnoreCase) > -1)
            {
                TypeOfProcessedFunction = (int)XLSheetMathExpr.TypeOfFunction.ft_SimTable;
                newFormula = ReplaceIgnoreCase(strFormula, sLantarioSimTable, "MRSmTb(" + g_SimTableVec_Refs_map_cnt_funcs++ + ",");
                return true;
            }
            return false;
        }

        /// <summary>
        /// The variance counter is shared with the moments handler.
        /// </summary>
        public static bool Process_SimVariance(ref string strRef, ref string strFormula, ref string newFormula, ref int TypeOfProcessedFunction)
        {
            if (strFormula.IndexOf(sLantarioSimVariance, StringComparison.OrdinalIgnoreCase) > -1)
            {
                TypeOfProcessedFunction = (int)XLSheetMathExpr.TypeOfFunction.ft_SimVariance;
                newFormula = ReplaceIgnoreCase(strFormula, sLantarioSimVariance, "MRSmVr(" + g_SimVarianceVec_Refs_map_cnt_funcs++ + ",");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Own value counter, advanced by one per match.
        /// </summary>
        public static bool Process_SimValue(ref string strRef, ref string strFormula, ref string newFormula, ref int TypeOfProcessedFunction)
        {
            if (strFormula.IndexOf(sLantarioSimValue, StringComparison.OrdinalIgnoreCase) > -1)
            {
                TypeOfProcessedFunction = (int)XLSheetMathExpr.TypeOfFunction.ft_SimValue;
                newFormula = ReplaceIgnoreCase(strFormula, sLantarioSimValue, "MRSmVl(" + g_SimValueVec_Refs_map_cnt_funcs++ + ",");
                return true;
            }
            return false;
        }



        /// <summary>
        /// Reserves one slot in each of the mean, variance, skewness and kurtosis counters at once,
        /// so later calls to those four statistics continue after the numbers used here.
        /// </summary>
        public static bool Process_SimMoments(ref string strRef, ref string strFormula, ref string newFormula, ref int TypeOfProcessedFunction)
        {
            if (strFormula.IndexOf(sLantarioSimMoments, StringComparison.OrdinalIgnoreCase) > -1)
            {
                TypeOfProcessedFunction = (int)XLSheetMathExpr.TypeOfFunction.ft_SimMoments;
                // C# evaluates the operands left to right, so the four numbers appear in the order
                // mean, variance, skewness, kurtosis. With counters at 2, 0, 1 and 1 the call
                // becomes "MRSmMoments(2,0,1,1,", and each counter then goes up by one.
                newFormula = ReplaceIgnoreCase(strFormula, sLantarioSimMoments, "MRSmMoments(" + g_SimMeanVec_Refs_map_cnt_funcs++ + "," + g_SimVarianceVec_Refs_map_cnt_funcs++ + "," + g_SimSkewnessVec_Refs_map_cnt_funcs++ + "," + g_SimKurtosisVec_Refs_map_cnt_funcs++ + ",");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Copula calls are rewritten differently from the statistic handlers. The whole argument
        /// list up to the first ")" after the name is dropped and replaced by the slot number
        /// alone. For example, "LantarioCopulaMultiNormal(A1:C3)*2" with the counter at 0 becomes
        /// "MRCpMN(0)*2". Only the first occurrence is rewritten.
        /// </summary>
        public static bool Process_CopulaMultiNormal(ref string strRef, ref string strFormula, ref string newFormula, ref int TypeOfProcessedFunction)
        { 
            // The match position is kept because, unlike the other handlers, this one cuts the
            // formula at that position instead of using ReplaceIgnoreCase.
            int iPos = strFormula.IndexOf(sLantarioCopulaMultiNormal, StringComparison.OrdinalIgnoreCase);
            if (iPos > -1)
            {
                TypeOfProcessedFunction = (int)XLSheetMathExpr.TypeOfFunction.ft_CopulaMultiNormal;
                // Length - 1 points at the name's own "(", so the search below finds the first ")"
                // after it. For "LantarioCopulaMultiNormal(A1:C3)" at position 0, iPos1 is 25 and
                // the bracket is found at 31.
                int iPos1 = iPos + sLantarioCopulaMultiNormal.Length - 1;
                int iBracketPos2 = strFormula.IndexOf(")", iPos1);
                // With no closing bracket, the method returns false before any text is built, and
                // the counter is not advanced.
                if (iBracketPos2 == -1)
                {
                    return false;
                }
                string str1 = strFormula.Substring(0, iPos);
                // str2 starts at the ")" itself, so the closing bracket and everything after it
                // carry over into the new formula.
                string str2 = strFormula.Substring(iBracketPos2);
                // The parentheses around the post-increment make ToString apply to the value
                // before the increment.
                newFormula = str1 + "MRCpMN("+(g_CopulaMultiNormal_Refs_map_cnt_funcs++).ToString()+ str2;
                return true;
            }
            return false;
        }

        public static bool Process_CopulaMultiT(ref string strRef, ref string strFormula, ref string newFormula, ref int TypeOfProcessedFunction)
        {
            int iPos = strFormula.IndexOf(sLantarioCopulaMultiT, StringComparison.OrdinalIgnoreCase);
            if (iPos > -1)
            {
                TypeOfProcessedFunction = (int)XLSheetMathExpr.TypeOfFunction.ft_CopulaMultiT;
                // Same cut-and-replace as CopulaMultiNormal, with its own counter. For example,
                // "LantarioCopulaMultiT(A1:C3)" with the counter at 2 becomes "MRCpMT(2)".
                int iPos1 = iPos + sLantarioCopulaMultiT.Length - 1;
                // The search starts at this copula name's own "(", so a ")" that appears earlier
                // in the formula is never taken as its end.
                int iBracketPos2 = strFormula.IndexOf(")", iPos1);
                if (iBracketPos2 == -1)
                {
                    return false;
                }
                string str1 = strFormula.Substring(0, iPos);
                string str2 = strFormula.Substring(iBracketPos2);
                newFormula = str1 + "MRCpMT(" +(g_CopulaMultiT_Refs_map_cnt_funcs++).ToString()+ str2;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Precision probability and precision percentile both take slots from the shared
        /// percentile counter.
        /// </summary>
        public static bool Process_PrecisionProbability(ref string strRef, ref string strFormula, ref string newFormula, ref int TypeOfProcessedFunction)
        {
            if (strFormula.IndexOf(sLantarioPrecisionProbability, StringComparison.OrdinalIgnoreCase) > -1)
            {
                TypeOfProcessedFunction = (int)XLSheetMathExpr.TypeOfFunction.ft_PrecisionProbability;
                newFormula = ReplaceIgnoreCase(strFormula, sLantarioPrecisionProbability, "MRSmPrecPr(" + g_SimPercentile_cnt_funcs++ + ",");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same pattern as the precision probability handler, rewritten to MRSmPrecP with the next
        /// shared percentile slot.
        /// </summary>
        public static bool Process_PrecisionPercentile(ref string strRef, ref string strFormula, ref string newFormula, ref int TypeOfProcessedFunction)
        {
            if (strFormula.IndexOf(sLantarioPrecisionPercentile, StringComparison.OrdinalIgnoreCase) > -1)
            {
                TypeOfProcessedFunction = (int)XLSheetMathExpr.TypeOfFunction.ft_PrecisionPercentile;
                newFormula = ReplaceIgnoreCase(strFormula, sLantarioPrecisionPercentile, "MRSmPrecP(" + g_SimPercentile_cnt_funcs++ + ",");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sensitivity functions are built from PREFIX_VISIBLE but still match the "LantarioSim..."
        /// spelling, and they take shared percentile slots.
        /// </summary>
        public static bool Process_SimSensitivityMean(ref string strRef, ref string strFormula, ref string newFormula, ref int TypeOfProcessedFunction)
        {
            if (strFormula.IndexOf(sLantarioSimSensitivityMean, StringComparison.OrdinalIgnoreCase) > -1)
            {
                TypeOfProcessedFunction = (int)XLSheetMathExpr.TypeOfFunction.ft_SimSensitivityMean;
                newFormula = ReplaceIgnoreCase(strFormula, sLantarioSimSensitivityMean, "MRSmSnsMn(" + g_SimPercentile_cnt_funcs++ + ",");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same pattern as the sensitivity mean handler, rewritten to MRSmSnsP with the next shared
        /// percentile slot.
        /// </summary>
        public static bool Process_SimSensitivityPercentile(ref string strRef, ref string strFormula, ref string newFormula, ref int TypeOfProcessedFunction)
        {
            if (strFormula.IndexOf(sLantarioSimSensitivityPercentile, StringComparison.OrdinalIgnoreCase) > -1)
            {
                TypeOfProcessedFunction = (int)XLSheetMathExpr.TypeOfFunction.ft_SimSensitivityPercentile;
                newFormula = ReplaceIgnoreCase(strFormula, sLantarioSimSensitivityPercentile, "MRSmSnsP(" + g_SimPercentile_cnt_funcs++ + ",");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each of the eight six-sigma handlers inserts the next shared percentile slot, so they
        /// interleave with the percentile and probability functions.
        /// </summary>
        public static bool Process_SixSigmaDefectPPM(ref string strRef, ref string strFormula, ref string newFormula, ref int TypeOfProcessedFunction)
        {
            if (strFormula.IndexOf(sLantarioSixSigmaDefectPPM, StringComparison.OrdinalIgnoreCase) > -1)
            {
                TypeOfProcessedFunction = (int)XLSheetMathExpr.TypeOfFunction.ft_SixSigmaDefectPPM;
                newFormula = ReplaceIgnoreCase(strFormula, sLantarioSixSigmaDefectPPM, "MRSxSgDPPM(" + g_SimPercentile_cnt_funcs++ + ",");
                return true;
            }
            return false;
        }

        /// <summary>
        /// The trailing "(" keeps this name from matching "LantarioSixSigmaProbDefectShiftLower("
        /// and "LantarioSixSigmaProbDefectShiftUpper(", which have their own handlers.
        /// </summary>
        public static bool Process_SixSigmaProbDefectShift(ref string strRef, ref string strFormula, ref string newFormula, ref int TypeOfProcessedFunction)
        {
            if (strFormula.IndexOf(sLantarioSixSigmaProbDefectShift, StringComparison.OrdinalIgnoreCase) > -1)
            {
                TypeOfProcessedFunction = (int)XLSheetMathExpr.TypeOfFunction.ft_SixSigmaProbDefectShift;
                newFormula = ReplaceIgnoreCase(strFormula, sLantarioSixSigmaProbDefectShift, "MRSxSgPrDSh(" + g_SimPercentile_cnt_funcs++ + ",");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Lower-shift variant, rewritten to MRSxSgPrDShL with the next shared percentile slot.
        /// </summary>
        public static bool Process_SixSigmaProbDefectShiftLower(ref string strRef, ref string strFormula, ref string newFormula, ref int TypeOfProcessedFunction)
        {
            if (strFormula.IndexOf(sLantarioSixSigmaProbDefectShiftLower, StringComparison.OrdinalIgnoreCase) > -1)
            {
                TypeOfProcessedFunction = (int)XLSheetMathExpr.TypeOfFunction.ft_SixSigmaProbDefectShiftLower;
                newFormula = ReplaceIgnoreCase(strFormula, sLantarioSixSigmaProbDefectShiftLower, "MRSxSgPrDShL(" + g_SimPercentile_cnt_funcs++ + ",");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Upper-shift variant, rewritten to MRSxSgPrDShU with the next shared percentile slot.
        /// </summary>
        public static bool Process_SixSigmaProbDefectShiftUpper(ref string strRef, ref string strFormula, ref string newFormula, ref int TypeOfProcessedFunction)
        {
            if (strFormula.IndexOf(sLantarioSixSigmaProbDefectShiftUpper, StringComparison.OrdinalIgnoreCase) > -1)
            {
                TypeOfProcessedFunction = (int)XLSheetMathExpr.TypeOfFunction.ft_SixSigmaProbDefectShiftUpper;
                newFormula = ReplaceIgnoreCase(strFormula, sLantarioSixSigmaProbDefectShiftUpper, "MRSxSgPrDShU(" + g_SimPercentile_cnt_funcs++ + ",");
                return true;
            }
            return false;
        }

        /// <summary>
        /// The PPM lower variant; its name differs from the plain shift-PPM name only by "Lower"
        /// before "(".
        /// </summary>
        public static bool Process_SixSigmaDefectShiftPPMLower(ref string strRef, ref string strFormula, ref string newFormula, ref int TypeOfProcessedFunction)
        {
            if (strFormula.IndexOf(sLantarioSixSigmaDefectShiftPPMLower, StringComparison.OrdinalIgnoreCase) > -1)
            {
                TypeOfProcessedFunction = (int)XLSheetMathExpr.TypeOfFunction.ft_SixSigmaDefectShiftPPMLower;
                newFormula = ReplaceIgnoreCase(strFormula, sLantarioSixSigmaDefectShiftPPMLower, "MRSxSgDShPPML(" + g_SimPercentile_cnt_funcs++ + ",");
                return true;
            }
            return false;
        }

        /// <summary>
        /// The PPM upper variant, rewritten to MRSxSgDShPPMU with the next shared percentile slot.
        /// </summary>
        public static bool Process_SixSigmaDefectShiftPPMUpper(ref string strRef, ref string strFormula, ref string newFormula, ref int TypeOfProcessedFunction)
        {
            if (strFormula.IndexOf(sLantarioSixSigmaDefectShiftPPMUpper, StringComparison.OrdinalIgnoreCase) > -1)
            {
                TypeOfProcessedFunction = (int)XLSheetMathExpr.TypeOfFunction.ft_SixSigmaDefectShiftPPMUpper;
                newFormula = ReplaceIgnoreCase(strFormula, sLantarioSixSigmaDefectShiftPPMUpper, "MRSxSgDShPPMU(" + g_SimPercentile_cnt_funcs++ + ",");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sigma-level function, rewritten to MRSxSgLv with the next shared percentile slot.
        /// </summary>
        public static bool Process_SixSigmaSigmaLevel(ref string strRef, ref string strFormula, ref string newFormula, ref int TypeOfProcessedFunction)
        {
            if (strFormula.IndexOf(sLantarioSixSigmaSigmaLevel, StringComparison.OrdinalIgnoreCase) > -1)
            {
                TypeOfProcessedFunction = (int)XLSheetMathExpr.TypeOfFunction.ft_SixSigmaSigmaLevel;
                newFormula = ReplaceIgnoreCase(strFormula, sLantarioSixSigmaSigmaLevel, "MRSxSgLv(" + g_SimPercentile_cnt_funcs++ + ",");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Yield function, rewritten to MRSxSgY with the next shared percentile slot.
        /// </summary>
        public static bool Process_SixSigmaYield(ref string strRef, ref string strFormula, ref string newFormula, ref int TypeOfProcessedFunction)
        {
            if (strFormula.IndexOf(sLantarioSixSigmaYield, StringComparison.OrdinalIgnoreCase) > -1)
            {
                TypeOfProcessedFunction = (int)XLSheetMathExpr.TypeOfFunction.ft_SixSigmaYield;
                newFormula = ReplaceIgnoreCase(strFormula, sLantarioSixSigmaYield, "MRSxSgY(" + g_SimPercentile_cnt_funcs++ + ",");
                return true;
            }
            return false;
        }

        public static bool Process_SixSigmaDefectShiftPPM(ref string strRef, ref string strFormula, ref string newFormula, ref int TypeOfProcessedFunction)
        {
            if (strFormula.IndexOf(sLantarioSixSigmaDefectShiftPPM, StringComparison.OrdinalIgnoreCase) > -1)
            {
                TypeOfProcessedFunction = (int)XLSheetMathExpr.TypeOfFunction.ft_SixSigmaDefectShiftPPM;
                // "LantarioSixSigmaDefectShiftPPM(" ends at "(". It therefore does not match the
                // ...PPMLower( or ...PPMUpper( names, which are handled by their own entries.
                newFormula = ReplaceIgnoreCase(strFormula, sLantarioSixSigmaDefectShiftPPM, "MRSxSgDShPPM(" + g_SimPercentile_cnt_funcs++ + ",");
                return true;
            }
            return false;
        }

        public static bool Process_SimPercentileD(ref string strRef, ref string strFormula, ref string newFormula, ref int TypeOfProcessedFunction)
        {
            if (strFormula.IndexOf(sLantarioSimPercentileD, StringComparison.OrdinalIgnoreCase) > -1)
            {
                TypeOfProcessedFunction = (int)XLSheetMathExpr.TypeOfFunction.ft_SimPercentileD;
                // Has its own type and internal name but shares the percentile counter.
                // "LantarioSimPercentileD(" is not matched by the plain percentile handler,
                // because of the "D(" suffix.
                newFormula = ReplaceIgnoreCase(strFormula, sLantarioSimPercentileD, "MRSmPD(" + g_SimPercentile_cnt_funcs++ + ",");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Counterpart of the percentile "D" handler for probability. It shares the percentile
        /// counter and is kept apart from the plain probability name by the "D(" ending.
        /// </summary>
        public static bool Process_SimProbabilityD(ref string strRef, ref string strFormula, ref string newFormula, ref int TypeOfProcessedFunction)
        {
            if (strFormula.IndexOf(sLantarioSimProbabilityD, StringComparison.OrdinalIgnoreCase) > -1)
            {
                TypeOfProcessedFunction = (int)XLSheetMathExpr.TypeOfFunction.ft_SimProbabilityD;
                newFormula = ReplaceIgnoreCase(strFormula, sLantarioSimProbabilityD, "MRSmPrD(" + g_SimPercentile_cnt_funcs++ + ",");
                return true;
            }
            return false;
        }

    }//class
}
