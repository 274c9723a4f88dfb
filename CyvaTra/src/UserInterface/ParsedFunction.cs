/*
 * Represents one library function call found in a formula string: its name, argument texts, type
 * code and character span, plus a link back to the ParsedFormula that produced it.
 * ParsedFormula.Parse creates each instance, sets m_Index to its position in the formula's list
 * and records the span. Edits go back through the owning formula: ParsedFormula.UpdateFunction
 * rebuilds the call text, splices it over the span at m_Index and reparses the whole string, which
 * replaces the formula's list of ParsedFunction objects.
 */
using System;
using CyvaTra;

namespace UserInterface
{
    /// <summary>
    /// Parsed function keeps structured data for handling it. It may be part of the list in the
    /// ParsedFormula or not depends on programming aspects.
    /// </summary>
    public class ParsedFunction
    {
        /// <summary>
        /// Both offsets are inclusive. Parse takes m_end minus m_start plus one characters as the
        /// expression, and UpdateFunction resumes copying at m_end plus one, so a call spanning
        /// offsets 4 to 12 is nine characters.
        /// </summary>
        public struct Location
        {
            // Begin position of the function's key
            public int m_start;
            // The end of function - bracket ')'
            public int m_end;
        };

        // Make it read only ...
        private ParsedFormula m_formula;


        // Function name
        public int      m_Index; // ~!~ коррелирует с Func[] и формулой
        /// <summary>
        /// Distribution.GetDistribution drops the first four characters of this name to get the
        /// distribution name it looks up.
        /// </summary>
        public string   m_strName;
        public string   m_strExpression;
        /// <summary>
        /// Holds one raw text per argument, copied from the parse. For distributions, entries
        /// beyond the distribution's own parameter count are read as extended parameters such as
        /// shift or bounds.
        /// </summary>
        public string[] m_Parameters;
        public int      m_Type;

        public Location m_location;

        /// <summary>
        /// pane becomes the formula that UpdateParentFormula edits; Parse passes itself here.
        /// </summary>
        public ParsedFunction(ParsedFormula pane)
        {
            m_formula       = pane;
        }

        public bool Evaluate(int indParam, out string val, out Utils.TParamType valType)
        {
            return (Utils.EvaluateValue(this.m_Parameters[indParam], out val, out valType));
        }

        /// <summary>
        /// Returns function type
        /// </summary>
        /// <returns></returns>
        public FunctionType GetFunctionType()
        {
            // The cast does not check the value. A code such as 16, which has no member, comes
            // back as an unnamed value and falls to the default branch of the switch in
            // Distribution.GetDistribution.
            return (FunctionType)m_Type;
        }

        /// <summary>
        /// Just be sure that function handler works one-to-one
        /// </summary>
        /// <param name="func"></param>
        public void CopyParameters(ref ParsedFunction func)
        {
            m_strName = func.m_strName;
            m_strExpression = func.m_strExpression;
            // Copies the array reference, so both objects then share one parameter array. m_Index,
            // m_location and m_formula keep their old values.
            m_Parameters = func.m_Parameters;
            m_Type = func.m_Type;
        }

        // ----------------------------------------------------------------------------
        // This function updates this function into the expression ...
        // ----------------------------------------------------------------------------
        public bool UpdateParentFormula()
        {
            return m_formula.UpdateFunction(m_Index, m_strName, m_Parameters);
        }

        // ----------------------------------------------------------------------------
        // This function updates this expression with func expression
        // ----------------------------------------------------------------------------
        public bool UpdateParentFormula(ref ParsedFunction func)
        {
            // Uses func's name and parameters but this object's m_Index, so func's call text
            // replaces this function's slot. Distribution.UpdateParentFormula passes the first
            // function of a formula it generated.
            return m_formula.UpdateFunction(m_Index, func.m_strName, func.m_Parameters);
        }

        // ----------------------------------------------------------------------------
        // Types are corresponded to LantarioLib ids.
        // ----------------------------------------------------------------------------
        public enum FunctionType
        {
            /// <summary>
            /// No member is defined for 16. Distribution.GetDistribution accepts only 1 and 23.
            /// </summary>
            LANTARIO_TYPE_UNDEFINED = 0,
            LANTARIO_TYPE_DISTRIBUTION = 1,
            LANTARIO_TYPE_DISTRPROB = 2,
            LANTARIO_TYPE_MULTIVARIATE = 3,
            LANTARIO_TYPE_SPLICE = 4,
            LANTARIO_TYPE_TIMESERIES = 5,
            LANTARIO_TYPE_PORTFOLIO = 6,
            LANTARIO_TYPE_DISTRIBUTION_U = 7,
            LANTARIO_TYPE_DOMINANCE = 8,
            LANTARIO_TYPE_RISK_EVENT = 9,
            LANTARIO_TYPE_AGGREGATE = 10,
            LANTARIO_TYPE_FFT = 11,
            LANTARIO_TYPE_MULTIFFT = 12,
            LANTARIO_TYPE_WILKIE_MODEL = 13,
            LANTARIO_TYPE_MULTIVARIATE_FIT = 14,
            LANTARIO_TYPE_BIVARIATE_FIT = 15,
            LANTARIO_TYPE_RUIN = 17,
            LANTARIO_TYPE_DEPLETION = 18,
            LANTARIO_TYPE_AGGREGATE_MC = 19,
            LANTARIO_TYPE_AGGREGATE_MULTIMC = 20,
            LANTARIO_TYPE_COPULA_DATA = 21,
            LANTARIO_TYPE_BIVARIATE = 22,
            LANTARIO_TYPE_DISTRIBUTION_OBJ = 23,
            LANTARIO_TYPE_DEPRIL = 24,
            LANTARIO_TYPE_TIMESERIES_FIT = 25,
            LANTARIO_TYPE_COMBINED = 26,
            LANTARIO_TYPE_SUMPRODUCT = 27,
            LANTARIO_TYPE_STOPSUM = 28,
            LANTARIO_TYPE_INTEGRATE = 29,
            LANTARIO_TYPE_CORRMAT = 30,
            LANTARIO_TYPE_INTERPOLATE = 31,
            LANTARIO_TYPE_EXTREMEVALS = 32,
            LANTARIO_TYPE_DEDUCT = 33,
            LANTARIO_TYPE_DISTR_FIT = 34,
            LANTARIO_TYPE_DISTR_FITP = 35,
            LANTARIO_TYPE_DISTR_FIT_OBJECT = 36,
            LANTARIO_TYPE_DISTR_STATS = 37,
            LANTARIO_TYPE_DISTR_MOMENTS = 38,
            LANTARIO_TYPE_DISTRPROB_VP = 39,
            LANTARIO_TYPE_DISTR_SIMUL = 40,
            LANTARIO_TYPE_DISTR_SIMUL_U = 41,
            LANTARIO_TYPE_OGIVE = 42,
            LANTARIO_TYPE_MULTI_TIMESERIES = 43,
            LANTARIO_TYPE_MULTI_TIMESERIES_FIT = 44,
            LANTARIO_TYPE_DATA_OBJECT = 45,
            LANTARIO_TYPE_NOT_CLASSIFIED = 46,
            LANTARIO_TYPE_TIMESME = 47,
            LANTARIO_TYPE_SIMUL_OUTPUT = 48,
            LANTARIO_TYPE_LIBRARY = 49,
            LANTARIO_TYPE_ODE = 50,
            LANTARIO_TYPE_PKPD_DIALOG = 51,
            LANTARIO_TYPE_AGGREGATE_DISCRETE = 52,
            LANTARIO_TYPE_WEB_INPUT = 53
        };
    }
}
