using DevExpress.Spreadsheet;
using CyvaTra;

namespace BraveRo.Lantario_Functions.Simulation.Statistics_functions
{
    /// <summary>
    /// Empty placeholder class with no state or behaviour; nothing in the project creates it.
    /// </summary>
    internal class CStopEntities
    {
        public CStopEntities() { }
    }
}
