using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using DevExpress.XtraSpreadsheet;
using BraveRo;

namespace CyvaTra
{
    /// <summary>
    /// Registers a managed Excel-object lookup with the native engine when an instance is
    /// constructed.
    /// </summary>
    public class ExpressionEvaluator_API_helpers
    {

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode)]
        public static extern void LantarioSetDelegate_GetExcelObject(Callback_GetExcelObject fncPtr);

        // Excel object lookup requested by the engine. No object is handed back:
        // the result is always IntPtr.Zero, which disables the in-cell Excel object path.
        public static IntPtr Evaluate_GetExcelObject(int ObjectType, string StringParam1)
        {
            try
            {
                // Every recognised object type falls through to the same zero result. RANGE and
                // unknown values also reach the same return.
                switch ((TObjectType)ObjectType)
                {
                    case TObjectType.APP:
                    case TObjectType.SHEET:
                    case TObjectType.BOOK:
                    case TObjectType.BOOKS:
                    case TObjectType.SHEETS:
                        break;
                }
            }
            catch
            {
            }
            return IntPtr.Zero;
        }

        // The engine invokes this callback with the stdcall convention and wide-char strings.
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate IntPtr Callback_GetExcelObject(int ObjectType, string StringParam1);
        /// <summary>
        /// Held in an instance field so the delegate outlives the native registration. If it were
        /// collected while the engine still held the pointer, the next callback would jump into
        /// freed memory.
        /// </summary>
        public Callback_GetExcelObject m_InstanceCallback_GetExcelObject = new Callback_GetExcelObject(Evaluate_GetExcelObject); //create instance of callback

        public ExpressionEvaluator_API_helpers()
        {
            // Each construction registers again, replacing whatever callback the engine held
            // before.
            LantarioSetDelegate_GetExcelObject(m_InstanceCallback_GetExcelObject); //push the MRV callback to the dll
        }

        /// <summary>
        /// The numeric values are the wire contract with the engine. Reordering or renumbering them
        /// changes which case a given int selects.
        /// </summary>
        private enum TObjectType : int  // must match enum TVDObjectType in ModelRisk_Lib
        {
            APP = 0,
            BOOKS = 1,
            BOOK = 2,
            SHEETS = 3,
            SHEET = 4,
            RANGE = 5
        }
    }
}
