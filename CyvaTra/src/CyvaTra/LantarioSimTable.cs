/*
 * Spreadsheet function that hands an array of values and an optional fallback value to the native
 * table core and returns its single result. Evaluate converts the first argument into a native
 * values array and takes the fallback from the second argument or, when that one is missing, from
 * the third. It then finds the calling cell and makes one native call. Both native objects are
 * destroyed right after the call, and the result comes back as a boolean when the core flags it as
 * one.
 */
using System;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using static CyvaTra.Utils;
using System.Globalization;

namespace CyvaTra
{
    public class LantarioSimTable : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioSimTable";

       /// <summary>
       /// Returns 1 on success, with rc holding the value and IsBool set to 1 when that value is to
       /// be read as a boolean; otherwise error text goes into error_buffer. The two pointers refer
       /// to native objects that the caller creates and destroys.
       /// </summary>
       [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "LantarioSimTable_LIBCore")]
        static extern public byte LantarioSimTable_LIBCore(out double rc, 
            out byte IsBool, 
            string strFncRef,
                IntPtr values_array,
                IntPtr ValueWhenNotSimulating,
                [MarshalAs(UnmanagedType.LPArray), Out] byte[]? error_buffer = null, int error_len = 0);

        public LantarioSimTable()
        {
            // The first argument is an array. The two optional numbers are both candidates for the
            // fallback value, and the second takes precedence.
            this.functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array,  DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false}, //Values array
                new ParameterInfo(ParameterType.Number, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false}
            };
        }
        public string Name { get { return functionName; } }

        #region IFunction Members
        ParameterInfo[] IFunction.Parameters
        {
            get { return this.functionParameters; }
        }
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Number; }
        }
        bool IFunction.Volatile
        {
            get { return true; }
        }
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters,
            EvaluationContext context)
        {
            // Both handles start as zero; the fallback handle remains zero when neither optional
            // argument supplies a value.
            IntPtr pLantarioValueArray = System.IntPtr.Zero;
            IntPtr pLantarioValueWhenNotFitted = System.IntPtr.Zero;

            // If the conversion fails, the function returns before anything is handed to the core.
            if (!parameter_to_LantarioValuesArray(out pLantarioValueArray, parameters[0]))
            {
                return "Error: values array is not valid";
            }

            // The third argument is consulted only when the second is missing; if the second is
            // present, the third is ignored.
            if (parameters.Count > 1)
            {
                if (!param_is_missing(parameters[1]))
                {
                    pLantarioValueWhenNotFitted = parameter_to_LantarioValue(parameters[1]);
                }
                else
                {
                    if (parameters.Count > 2)
                    {
                        if (!param_is_missing(parameters[2]))
                        {
                            pLantarioValueWhenNotFitted = parameter_to_LantarioValue(parameters[2]);
                        }
                    }
                }
            }

            string strFncRef;
            if (!GetCallingRef(out strFncRef, ref context)) return "Error: invalid reference";

            double rc;
            byte IsBool = 0;
            byte returnValue = LantarioSimTable_LIBCore(out rc, out IsBool, strFncRef, pLantarioValueArray, pLantarioValueWhenNotFitted, error_buffer, 200);
            
            // Destroyed right after the call and before the return code is checked, so both the
            // success and error paths release them. The handles must not be used after this point.
            LantarioValuesArray_Destroy(pLantarioValueArray);
            LantarioValue_Destroy(pLantarioValueWhenNotFitted);

            if (returnValue == 1)
            {
                // For a boolean result, only an rc of exactly 1 counts as true; any other value,
                // such as 0 or 2, gives false.
                if (IsBool == 1) return (rc == 1);
                return rc;
            }
            else
            {
                return ReturnErrorStr(ref error_buffer);
            }
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion
    }
}
