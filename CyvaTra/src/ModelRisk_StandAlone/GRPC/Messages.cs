/*
 * Status values numbered 0 to 4 in declaration order, so reordering changes their numbers.
 */
using System.Windows.Forms;

namespace ModelRisk_StandAlone.GRPC
{
    public enum Messages
    {
        Ok,
        Done,
        Error,
        Opening_spreadsheet,
        Closing_spreadsheet
    }
}
