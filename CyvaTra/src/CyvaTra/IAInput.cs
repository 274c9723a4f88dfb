namespace CyvaTra
{
    /// <summary>
    /// Basic Input / Varying Value.
    /// </summary>
    public class IAInput
    {
        /// <summary>
        /// Referenced cell.
        /// </summary>
        public string CellRef;
        /// <summary>
        /// User defined name.
        /// </summary>
        public string Name;
        /// <summary>
        /// Vary object.
        /// </summary>
        public IAVary Vary = new IAVary();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="cellRef">Referenced cell.</param>
        /// <param name="name">User defined name.</param>
        public IAInput(string cellRef, string name)
        {
            // Vary starts as a Uniform distribution with default options, so an input is usable
            // before any options are set.
            CellRef = cellRef;
            Name = name;
        }
    }
}
