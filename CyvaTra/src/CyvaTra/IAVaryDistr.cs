using System;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Vary distribution.
    /// </summary>
    public abstract class IAVaryDistr
    {
        /// <summary>
        /// Apply Vary options.
        /// </summary>
        /// <param name="baseVal">Baseline value.</param>
        /// <param name="left">Left limit.</param>
        /// <param name="right">Right limit.</param>
        /// <param name="limitType">Limit type.</param>
        /// <param name="steps">Steps count.</param>
        /// <returns>True for success, false for fail.</returns>
        public virtual bool ApplyOptions(double baseVal, double left, double right, IAVaryLimitsType limitType, int steps)
        {
            // NaN limits, zero steps and empty or reversed ranges are rejected before any field is
            // written, so a failed call leaves the previous state in place.
            if (double.IsNaN(baseVal) || double.IsNaN(left) || double.IsNaN(right) || steps <= 0)
                return false;
            if (left >= right)
                return false;

            Base = baseVal;
            Steps = steps;

            // Example with baseVal 200: PDelta with limits -10 and 10 gives 180 to 220; XDelta
            // with -10 and 10 gives 190 to 210; Abs gives -10 to 10.
            switch (limitType)
            {
                case IAVaryLimitsType.PDelta:
                    // With a negative base, PDelta gives LeftX greater than RightX, because the
                    // percentage scales a negative number.
                    LeftX = baseVal * (1.0 + left / 100.0);
                    RightX = baseVal * (1.0 + right / 100.0);
                    break;
                case IAVaryLimitsType.XDelta:
                    LeftX = baseVal + left;
                    RightX = baseVal + right;
                    break;
                case IAVaryLimitsType.Abs:
                    LeftX = left;
                    RightX = right;
                    break;
            }

            return true;
        }

        /// <summary>
        /// Calculates X.
        /// 3-point is for all except Table distribution.
        /// 2-point is for flat distributions: Uniform, Triangle and Table.
        /// Override it!
        /// </summary>
        /// <param name="x">X output.</param>
        /// <param name="step">Step index (from 0).</param>
        /// <returns>True for success.</returns>
        public abstract bool CalculateStepX(out double x, int step);

        /// <summary>
        /// Steps count.
        /// </summary>
        /// <returns>Steps count.</returns>
        public virtual int GetSteps()
        {
            return Steps;
        }

        /// <summary>
        /// If Steps = 1, -> X = LeftX;
        /// if (step == 0) -> X = LeftX;
        /// if (step == Steps-1) -> X = RightX;
        /// if (Steps is odd) -> if (step == Steps/2) -> X = Base.
        /// </summary>
        /// <param name="x">X output.</param>
        /// <param name="step">Step index (from 0).</param>
        /// <returns>True if standard set was applied, false if not - indicating that further calculation is needed.</returns>
        protected bool ShortcutCalcX(out double x, int step)
        {
            x = double.NaN;
            // With one step, the only point is LeftX, not Base.
            if (Steps <= 1) { x = LeftX; return true; }
            if (step == 0) { x = LeftX; return true; }
            if (step == Steps - 1) { x = RightX; return true; }
            // Example with Steps 5: step 2 returns Base exactly, even when Base is not centred
            // between LeftX and RightX.
            if (Steps % 2 == 1) { int mid = Steps / 2; if (step == mid) { x = Base; return true; } }
            return false;
        }

        /// <summary>
        /// Baseline value.
        /// </summary>
        public double Base;

        /// <summary>
        /// Left X.
        /// </summary>
        public double LeftX;

        /// <summary>
        /// Right X.
        /// </summary>
        public double RightX;

        /// <summary>
        /// Steps count.
        /// </summary>
        public int Steps;

        /// <summary>
        /// Code for vBounds.
        /// SHifted triangle distribution: the minimum, maximum and mode parameters
        /// can be adjusted to change the distribution's range, without affecting its shape.
        /// </summary>
        /// <param name="rc">Result.</param>
        /// <param name="min">Minimum.</param>
        /// <param name="mode">Most likelly value.</param>
        /// <param name="max">Maximum.</param>
        /// <param name="pU">Probability, use only if TWISTER_SAMPLING or TWISTER_DERIVEDSEEDS is undefined. Value in range [0,1], if negative or zero - ignored. Set it to -1.</param>
        /// <param name="pBoundsMode">Pointer to the BoundsMode 2 bit's field (0-None, 1-TruncateLeft, 2-TruncateRight, 3-Truncate-Both). Set it to NULL.</param>
        /// <param name="pMin">Pointer to the Truncate or Censor minimum probability field, if both are defined then Censor overrides Truncation. Set it to NULL.</param>
        /// <param name="pMax">Pointer to the Truncate or Censor maximum probability field, if both are defined then Censor overrides Truncation. Set it to NULL.</param>
        /// <param name="pShiftValue">Secondary parameter x0 with range [0,1], defining any "x-shift" in the distribution, e.g. truncation or censor is applied before x-shift. If NULL then x0=0. Set it to NULL.</param>
        /// <param name="idTwister">Twister id:  -1: default,  0-default standard mersenne twister,  1->(number of different twisters) you pass a pointer to the twister factor array, and extra twisters are created if necessary. Set it to -1.</param>
        /// <param name="error_buffer">Error buffer as char pointer of an array of length at least 256 initialised with ('\0',...,'\0') which is populated with the NULL terminated error on return if touched. Set it to null.</param>
        /// <returns>True for success</returns>
        [DllImport("ModelRisk_CoreForLIB.dll",
            EntryPoint = "LantarioTriangle_Core",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.StdCall)]

        protected static extern byte LantarioTriangle_Core(
            out double rc,
            double min,
            double mode,
            double max,
            ref double pU,
            IntPtr pBoundsMode,
            IntPtr pMin,
            IntPtr pMax,
            IntPtr pShiftValue,
            int idTwister,
            byte[] error_buffer
        );

        /// <summary>
        /// Code for vBounds.
        /// </summary>
        /// <param name="rc">Result.</param>
        /// <param name="alpha1">First shape parameter as double.</param>
        /// <param name="alpha2">Second shape parameter as double.</param>
        /// <param name="minimum">Minimum.</param>
        /// <param name="maximum">Maximum.</param>
        /// <param name="pU">Probability, use only if TWISTER_SAMPLING or TWISTER_DERIVEDSEEDS is undefined. Value in range [0,1], if negative or zero - ignored. Set it to -1.</param>
        /// <param name="pBoundsMode">Pointer to the BoundsMode 2 bit's field (0-None, 1-TruncateLeft, 2-TruncateRight, 3-Truncate-Both). Set it to NULL.</param>
        /// <param name="pMin">Pointer to the Truncate or Censor minimum probability field, if both are defined then Censor overrides Truncation. Set it to NULL.</param>
        /// <param name="pMax">Pointer to the Truncate or Censor maximum probability field, if both are defined then Censor overrides Truncation. Set it to NULL.</param>
        /// <param name="pShiftValue">Secondary parameter x0 with range [0,1], defining any "x-shift" in the distribution, e.g. truncation or censor is applied before x-shift. If NULL then x0=0. Set it to NULL.</param>
        /// <param name="idTwister">Twister id:  -1: default,  0-default standard mersenne twister,  1->(number of different twisters) you pass a pointer to the twister factor array, and extra twisters are created if necessary. Set it to -1.</param>
        /// <param name="error_buffer">Error buffer as char pointer of an array of length at least 256 initialised with ('\0',...,'\0') which is populated with the NULL terminated error on return if touched. Set it to null.</param>
        /// <returns>True for success</returns>
        [DllImport("ModelRisk_CoreForLIB.dll",
            EntryPoint = "LantarioBeta4_Core",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.StdCall)]

        protected static extern byte LantarioBeta4_Core(
            out double rc,
            double alpha1,
            double alpha2,
            double minimum,
            double maximum,
            ref double pU,
            IntPtr pBoundsMode,
            IntPtr pMin,
            IntPtr pMax,
            IntPtr pShiftValue,
            int idTwister,
            byte[] error_buffer
        );

        /// <summary>
        /// Code for vBounds.
        /// </summary>
        /// <param name="rc">Result.</param>
        /// <param name="min">Estimate of the minimum value that could be taken by the variable. If this is not 100% certain then LantarioOffset could be embedded in the function e.g. LantarioOffset(LantarioPERT(...),x) where x is the alternate minimum.</param>
        /// <param name="mode">value Mode value - single value, value where the peak of the PERT distribution lies.</param>
        /// <param name="max">value Estimate of the maximum value that could be taken by the variable. If this is not 100% certain then LantarioOffset could be embedded in the </param>
        /// <param name="pU">Probability, use only if TWISTER_SAMPLING or TWISTER_DERIVEDSEEDS is undefined. Value in range [0,1], if negative or zero - ignored. Set it to -1.</param>
        /// <param name="pBoundsMode">Pointer to the BoundsMode 2 bit's field (0-None, 1-TruncateLeft, 2-TruncateRight, 3-Truncate-Both). Set it to NULL.</param>
        /// <param name="pMin">Pointer to the Truncate or Censor minimum probability field, if both are defined then Censor overrides Truncation. Set it to NULL.</param>
        /// <param name="pMax">Pointer to the Truncate or Censor maximum probability field, if both are defined then Censor overrides Truncation. Set it to NULL.</param>
        /// <param name="pShiftValue">Secondary parameter x0 with range [0,1], defining any "x-shift" in the distribution, e.g. truncation or censor is applied before x-shift. If NULL then x0=0. Set it to NULL.</param>
        /// <param name="idTwister">Twister id:  -1: default,  0-default standard mersenne twister,  1->(number of different twisters) you pass a pointer to the twister factor array, and extra twisters are created if necessary. Set it to -1.</param>
        /// <param name="error_buffer">Error buffer as char pointer of an array of length at least 256 initialised with ('\0',...,'\0') which is populated with the NULL terminated error on return if touched. Set it to null.</param>
        /// <returns>True for success</returns>
        [DllImport("ModelRisk_CoreForLIB.dll",
            EntryPoint = "LantarioPERT_Core",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.StdCall)]

        protected static extern byte LantarioPERT_Core(
            out double rc,
            double min,
            double mode,
            double max,
            ref double pU,
            IntPtr pBoundsMode,
            IntPtr pMin,
            IntPtr pMax,
            IntPtr pShiftValue,
            int idTwister,
            byte[] error_buffer
        );

        /// <summary>
        /// Code for vBounds.
        /// </summary>
        /// <param name="rc">Result.</param>
        /// <param name="min">Estimate of the minimum value that could be taken by the variable. If this is not 100% certain then LantarioOffset could be embedded in the function e.g. LantarioOffset(LantarioPERT(...),x) where x is the alternate minimum.</param>
        /// <param name="mode">Mode value - single value, value where the peak of the PERT distribution lies.</param>
        /// <param name="max">Estimate of the maximum value that could be taken by the variable. If this is not 100% certain then LantarioOffset could be embedded in the.</param>
        /// <param name="gamma">Shape.</param>
        /// <param name="pU">Probability, use only if TWISTER_SAMPLING or TWISTER_DERIVEDSEEDS is undefined. Value in range [0,1], if negative or zero - ignored. Set it to -1.</param>
        /// <param name="pBoundsMode">Pointer to the BoundsMode 2 bit's field (0-None, 1-TruncateLeft, 2-TruncateRight, 3-Truncate-Both). Set it to NULL.</param>
        /// <param name="pMin">Pointer to the Truncate or Censor minimum probability field, if both are defined then Censor overrides Truncation. Set it to NULL.</param>
        /// <param name="pMax">Pointer to the Truncate or Censor maximum probability field, if both are defined then Censor overrides Truncation. Set it to NULL.</param>
        /// <param name="pShiftValue">Secondary parameter x0 with range [0,1], defining any "x-shift" in the distribution, e.g. truncation or censor is applied before x-shift. If NULL then x0=0. Set it to NULL.</param>
        /// <param name="idTwister">Twister id:  -1: default,  0-default standard mersenne twister,  1->(number of different twisters) you pass a pointer to the twister factor array, and extra twisters are created if necessary. Set it to -1.</param>
        /// <param name="error_buffer">Error buffer as char pointer of an array of length at least 256 initialised with ('\0',...,'\0') which is populated with the NULL terminated error on return if touched. Set it to null.</param>
        /// <returns>True for success</returns>
        [DllImport("ModelRisk_CoreForLIB.dll",
            EntryPoint = "LantarioModPERT_Core",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.StdCall)]

        protected static extern byte LantarioModPERT_Core(
            out double rc,
            double min,
            double mode,
            double max,
            double gamma,
            ref double pU,
            IntPtr pBoundsMode,
            IntPtr pMin,
            IntPtr pMax,
            IntPtr pShiftValue,
            int idTwister,
            byte[] error_buffer);
    }
}
