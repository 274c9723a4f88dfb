using System.Collections.Generic;

namespace CyvaTra
{
    /// <summary>
    /// Table list of values.
    /// </summary>
    public class IAVaryTable : IAVaryDistr
    {
        /// <summary>
        /// User defined baseline value.
        /// </summary>
        public double BaseValue;

        /// <summary>
        /// User defined values collection (expected to be sorted).
        /// </summary>
        public List<double> Values = new List<double>();

        /// <summary>
        /// Constructor.
        /// </summary>
        public IAVaryTable()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="baseValue">Baseline value.</param>
        /// <param name="values">Values collection.</param>
        public IAVaryTable(double baseValue, IEnumerable<double> values)
        {
            BaseValue = baseValue;
            Values = new List<double>(values);
            // Values are sorted here, so they need not arrive in order; duplicate values are kept
            // and each becomes its own step.
            Values.Sort();
        }

        /// <summary>
        /// Steps count.
        /// </summary>
        public override int GetSteps()
        {
            return Values.Count;
        }

        /// <summary>
        /// Calculates X on steps.
        /// </summary>
        /// <param name="x">Output X value.</param>
        /// <param name="step">Step index from 0.</param>
        /// <returns>True for success.</returns>
        public override bool CalculateStepX(out double x, int step)
        {
            // Any step outside the list yields NaN and false instead of throwing.
            if (step >= 0 && step < Values.Count)
            {
                x = Values[step];
                return true;
            }

            x = double.NaN;
            return false;
        }
    }
}
