using System.Collections.Generic;
using System.Linq;
using CyvaTra;

namespace UserInterface
{
    /// <summary>
    /// Class of parsed formula code that stores the list of parsed functions.
    /// The list is parsed from the string of parameter values entered in the dialog for each
    /// distribution.
    /// Everything keeps synchronized: the inner code in this class gets the filled structure of keys
    /// ( list of ParsedFunction ) which are synchronized to the formula.
    /// </summary>
    public class ParsedFormula
    {
        // This is the workness list - it is managed continuously
        public List<ParsedFunction>? m_lantario_functions = null;

        // ----------------------------------------------------------------------------
        // This is the formula
        // ----------------------------------------------------------------------------
        string m_strFormula = "";

        /// <summary>
        /// Create even no data
        /// </summary>
        public ParsedFormula()
        {
        }

        /// <summary>
        /// Get formula ...
        /// </summary>
        /// <returns>Returns the string of code</returns>
        public string GetFormula()
        {
            return m_strFormula;
        }

        // ----------------------------------------------------------------------------
        // Parse and set sync to the formula!!!
        // ----------------------------------------------------------------------------
        public bool Parse(string strFormula)
        {
            // The text is stored before the key search, so GetFormula returns the new text even
            // when parsing fails.
            m_strFormula = strFormula; // code of other stuff

            // find distribution's keys
            if(false == Utils.FindLantarioKeys_In_Expression(m_strFormula, out Utils.LantarioKeyInfo[]? AllKeys)) { return false; } // FALSE == all bad, fatal error
            if(null == AllKeys) return false;

            // The old list is dropped only after the key search succeeds; a later failure in the
            // loop leaves a list with only some of the functions.
            m_lantario_functions = null;
            m_lantario_functions = new List<ParsedFunction>();

            // By pos. parse used string
            for(int i = 0 ; i < AllKeys.Count() ; i++)
            {
                if(Utils.GetFuncParams(m_strFormula, AllKeys[i].m_PosInExpression, out string? FunctName /* see notes in the function */,
                                                            out string[] Params /* = string.empty; some param[i].count(): default */,
                                                            out int posEnd /* == keyPos: error or no params */)== false)
                {
                    return false;
                }

                // Unknown
                if(Params == null)
                {
                    return false;
                }

                ParsedFunction pf = new ParsedFunction(this);
                // m_Index is the position among the keys found, and UpdateFunction uses it to find
                // this function again.
                pf.m_Index      = i;
                pf.m_Type       = AllKeys[i].m_FunctionType;
                pf.m_strName    = FunctName;
                // The stored expression runs from the key's start through posEnd, with both ends
                // included.
                pf.m_strExpression = m_strFormula.Substring(AllKeys[i].m_PosInExpression, posEnd-AllKeys[i].m_PosInExpression + 1);

                // Parameter's index is a key that stays for a function
                int nPar = Params.Count();
                pf.m_Parameters = new string[nPar];

                for(int j = 0 ; j < nPar ; j++) pf.m_Parameters[j] = Params[j];

                // Positions in the expression

                pf.m_location.m_start = AllKeys[i].m_PosInExpression;
                // m_end is the index of the closing character itself, not one past it.
                pf.m_location.m_end = posEnd;

                // Store new data
                m_lantario_functions.Add(pf);
            }

            return true;
        }

        // ----------------------------------------------------------------------------
        // Get number of parsed functions
        // ----------------------------------------------------------------------------
        public int GetFunctionsCount()
        {
            if(m_lantario_functions == null) return 0;
            return m_lantario_functions.Count();
        }

        // ----------------------------------------------------------------------------
        // This function gets function from list
        // ----------------------------------------------------------------------------
        public bool GetFunction(int FuncIndex, out ParsedFunction func)
        {
            // func is null on every failed path, so only the return value is reliable.
            func = null!;

            if(m_lantario_functions == null) return false;
            if(FuncIndex < 0) return false;
            if(FuncIndex >= GetFunctionsCount()) return false;

            func = m_lantario_functions[FuncIndex];
            return true;
        }

        // ----------------------------------------------------------------------------
        // This function updates the list, m_strFormula, and consistency.
        // This is one of the only one update function we supports. Other functions
        // use this one
        // ----------------------------------------------------------------------------
        public bool UpdateFunction(int FuncIndex, string FunctionExpression)
        {
            if(m_lantario_functions == null) return false;
            if(FuncIndex < 0) return false;
            if(FuncIndex >= GetFunctionsCount()) return false;

            // Text before the function is kept and the new expression replaces the range from
            // m_start to m_end, both ends included.
            string newFormula = m_strFormula.Substring(0, m_lantario_functions[FuncIndex].m_location.m_start) + FunctionExpression;

            // Add code between functions - if have
            int p   = m_lantario_functions[FuncIndex].m_location.m_end + 1;
            // l is the length of the text after the closing character, e.g. a formula 20 long with
            // m_end 14 gives p 15 and l 5.
            int l   = m_strFormula.Length - p;

            if(l > 0) 
            {
                newFormula += m_strFormula.Substring(p, l);
            }

            // The whole formula is parsed again, so every function index and location is rebuilt
            // after one edit.
            return Parse(newFormula);
        }

        // ----------------------------------------------------------------------------
        // This function updates function by data. Uses root function
        // ----------------------------------------------------------------------------
        public bool UpdateFunction(int FuncIndex, string FunctionName, string[] parameters)
        {
            if(FuncIndex < 0) return false;
            if(FuncIndex >= GetFunctionsCount()) return false;

            // The function text is rebuilt from its name and parameters, so any formatting of the
            // old expression is lost.
            string strFunction = Utils.MakeFormula(FunctionName, parameters);
            return UpdateFunction(FuncIndex, strFunction);
        }

        // ----------------------------------------------------------------------------
        // This function updates the parsed function. func content
        // must be consistent
        // ----------------------------------------------------------------------------
        public bool UpdateFunction(ref ParsedFunction func)
        {
            // func.m_Index must refer to this formula's list, or a different function is replaced.
            return this.UpdateFunction(func.m_Index, func.m_strName, func.m_Parameters);
        }
    }
}
