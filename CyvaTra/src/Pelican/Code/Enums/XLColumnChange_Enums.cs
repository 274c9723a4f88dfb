/*
 * Two enums; SettingsType starts at 1, leaving 0 unnamed.
 */
namespace Pelican.Code.Enums
{
    public enum ColumnChangingOperation
    {
        Undefined,
        Insert,
        Remove
    };
    public enum SettingsType
    {
        Query = 1,
        CalculatedField = 2
    }
}
