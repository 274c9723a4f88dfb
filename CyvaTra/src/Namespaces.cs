// Namespaces that the code names only in `using` lines and that nothing defines, and namespaces
// net48 and the served packages lack (System.Runtime.Intrinsics, ...JavaScript.JSType): declared
// empty here so those `using` lines compile.
namespace CyvaTra.MyForms { }
namespace CyvaTra.mrlDiagnostics { }
namespace CyvaTra.Properties { }
namespace MRLic { }
namespace HelpMarkup { }
namespace Basic { }
namespace ModelRisk.Common.Functions { }
namespace SpreadsheetClr { }
namespace System.Runtime.Intrinsics { }
namespace System.Runtime.InteropServices.JavaScript
{
    static class JSType { }
}
