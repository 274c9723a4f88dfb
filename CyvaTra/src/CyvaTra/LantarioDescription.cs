/*
 * Exposes a non-volatile spreadsheet function that takes one cell reference, reads that cell's
 * formula text, and passes it to a native parser that extracts the distribution and its
 * parameters. The native call returns a pointer to a string, which CMRString.IntPtrToString
 * converts into the cell result. Any argument that cannot be turned into a reference or read as a
 * range yields the same invalid-reference message.
 */
namespace CyvaTra
{
    using System;
    using System.Runtime.InteropServices;
    using System.Collections.Generic;
    using DevExpress.Spreadsheet.Functions;
    using DevExpress.Spreadsheet;

    public class LantarioDescription : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        const string functionName = "LantarioDescription";

        #region  #LantarioDescription
        /* 
		 =====================================================================================================
		 '   #LantarioDescription
		 '   DESCRIPTION   : Extracts the distribution and parameters within a text string.
		 =====================================================================================================
		*/
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioDescription_LIBCore", CharSet = CharSet.Unicode)]
        public static extern IntPtr LantarioDescription_LIBCore( string Expression);
        #endregion
        #region error buffer
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		#endregion

        public LantarioDescription()
        {
            // The argument is declared as a Reference, so Evaluate receives the range itself
            // rather than its computed value. That is what makes RangeValue.Formula available.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Reference) {ConvertEmptyValueToZero = false }
            };
        }

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Number; } }

        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string ref_out;
            // Arguments that cannot be made into a reference string are rejected before any
            // attempt to read the formula.
            if (!Utils.makeStringReference(out ref_out, parameters[0]))
            {
                return "Error: Reference must be a valid Excel CellRange";
            }

            // get reference
            string str;
            try
            {
                // get value without address of sheet
                str = parameters[0].RangeValue.Formula;
            }
            catch
            {
                return "Error: Reference must be a valid Excel CellRange";
            }

            IntPtr res;
            // The text passed on is the cell's formula, not its displayed value.
            res = LantarioDescription_LIBCore(str);
            return CMRString.IntPtrToString(res);
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            // return a name of our custom function
            return functionName;
        }
    }
}
