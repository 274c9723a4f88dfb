/*
 * Exposes the native routine LantarioCurrentSim_LIBCore as a spreadsheet function named
 * LantarioCurrentSim. The constructor declares one optional reference argument, and the IFunction
 * members report that signature and the name to the engine. Evaluate calls the native routine and
 * returns its integer result as the cell value.
 */
#pragma warning disable CA1416
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Charts;

namespace CyvaTra {
    public class LantarioCurrentSim  : ICustomFunction, IFunction {

        private readonly ParameterInfo[] functionParameters;



        /// <summary>
        /// Stdcall import from ModelRisk_CoreForLIB.dll. The DLL is loaded the first time the
        /// function is evaluated, and if it cannot be found that call throws.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.StdCall)]
        public static extern int LantarioCurrentSim_LIBCore ();


        private string functionName = "LantarioCurrentSim";

        public LantarioCurrentSim () {
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional)
        { ConvertEmptyValueToZero = false },
            };
        }
        public string Name { get { return functionName; } }

        #region IFunction Members

        ParameterInfo[] IFunction.Parameters {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType {
            get { return ParameterType.Reference; }
        }

        /// <summary>
        /// Returning true makes the engine re-evaluate the cell on every recalculation, whether or
        /// not any input changed.
        /// </summary>
        bool IFunction.Volatile {
            get { return true; }
        }
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {

            return LantarioCurrentSim_LIBCore();

        }

        string IFunction.GetName (CultureInfo culture) {
            return functionName;
        }
        #endregion
    }
}
