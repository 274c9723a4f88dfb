/*
 * Exposes LantarioTest, a spreadsheet function that takes a required range or array and an
 * optional single value. It checks that the first argument can be read as a numeric array, then
 * returns whatever Utils.Twister(-1) produces. Neither the parsed data nor the second argument
 * feeds into that result. The only effect of the first argument is that a failed read turns the
 * result into an error string.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra {
public class LantarioTest : ICustomFunction {
    private readonly ParameterInfo[] functionParameters;
    private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

    private string functionName = "LantarioTest";

    public LantarioTest() {
        // The first argument accepts either a cell reference or an array, and the second is an
        // optional single value.
        this.functionParameters = new ParameterInfo[] { new ParameterInfo(ParameterType.Reference | ParameterType.Array, ParameterAttributes.Required) {
            ConvertEmptyValueToZero = false
        }, new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {
            ConvertEmptyValueToZero = false
        } };
    }

    public string Name {
        get {
            return this.functionName;
        }
    }

    ParameterInfo[] IFunction.Parameters {
        get {
            return this.functionParameters;
        }
    }

    ParameterType IFunction.ReturnType {
        get {
            return ParameterType.Value;
        }
    }

    /// <summary>
    /// Not volatile, so the engine recomputes it only when its arguments change, even though the
    /// returned value is not computed from them.
    /// </summary>
    bool IFunction.Volatile {
        get {
            return false;
        }
    }

    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {
        int iNumOut_rows = 0, iNumOut_cols = 0, iNumOut;
        iNumOut = Utils.GetOutputCellsCount(out iNumOut_rows, out iNumOut_cols, ref context);
        System.Double[] data;
        int data_rows, data_cols, data_num;
        // Unlike the other functions here, this failure message is routed through
        // Utils.ReturnErrorStr instead of being returned directly.
        if (!CDigitsArray.InitArray(parameters[0], out data, out data_num, out data_rows, out data_cols, false))
            return Utils.ReturnErrorStr("Error: data must be a valid array!");

        // Same -1 argument that LantarioSpearmanU passes to its native core as idTwister.
        return Utils.Twister(-1);
    }

    string IFunction.GetName(CultureInfo culture) {
        return this.functionName;
    }
}
}
