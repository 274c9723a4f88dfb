/*
 * Declares the managed entry points into the one native library named by g_CoreDLL, all as static
 * extern platform-invoke methods. They cover random generators and distribution samplers, sample
 * profiles and expressions, and calculators for tornado, spider, histogram, cumulative and Pareto
 * charts. They also cover simulation models with their charts, axes, options and selections,
 * seed-data files, embedded reports, simulation options, Base64 helpers and native arrays of
 * doubles and strings. No member holds managed logic or state: each call marshals its arguments
 * and jumps to the export of the same name, unless an EntryPoint names another. Native objects
 * come back as opaque UInt64 or IntPtr values that later calls take as their first argument, so
 * those values are the only thing tying calls together on this side. Results return through out
 * and ref parameters, caller-sized arrays and StringBuilder buffers, whose lengths travel as
 * separate integers because only a pointer crosses the boundary.
 */
using System;
using System.Buffers;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Text;
using System.Text.Encodings.Web;
using static System.Net.Mime.MediaTypeNames;
using MemoryStream = System.IO.MemoryStream;


namespace CyvaTra
{
    /// <summary>
    /// CYVATRA contains all declarations for mathematical functions and other functions like Vars, Data Source Names, etc.
    /// </summary>
    public class CyvaTra
    {

        /// <summary>
        /// This has to be a compile-time constant because DllImport attribute arguments must be
        /// constants, and every declaration below names it, so changing it redirects all of them at
        /// once. The runtime resolves the library when one of these methods is first called, not
        /// when the class loads. A missing file therefore surfaces as DllNotFoundException at that
        /// first call, and a missing export as EntryPointNotFoundException at the first call of
        /// that method only.
        /// </summary>
        public const string g_CoreDLL = "ModelRisk_CoreForLIB.dll";
        /// <summary>
        /// A public const, so the compiler copies its value into every assembly that reads it. A
        /// change here reaches those assemblies only after they are rebuilt.
        /// </summary>
        public const string g_FuncPrefix = "Lantario";

        
        /// <summary>
        /// Use this method to set default object for all subsequently generated variables for all distributions.
        /// Useful for testing purpose only. 
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void InitDefaultRandGeneratorBySID(uint s);

        /// <summary>
        /// Takes the same uint argument as InitDefaultRandGeneratorBySID but returns a result. A
        /// bool return is marshaled by default as a 4-byte Win32 BOOL, so any nonzero int from the
        /// export reads as true and only zero reads as false.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool CYVATRA_InitDefaultRandGeneratorBySID(uint s);

        /// <summary>
        /// Takes a count rather than a seed. The id parameters that pick a generator elsewhere in
        /// this class, GetRand's idGenerator and the samplers' idTwister, both default to -1.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void InitCustomRandGenerators(uint nCount);

        /// <summary>
        /// Declared StdCall while most of its neighbours are Cdecl. In a 32-bit x86 process the
        /// declared convention must match how the export was built, or the stack is left unbalanced
        /// after the call; in a 64-bit process the setting is ignored. The default -1 for
        /// idGenerator is compiled into each call site that omits it.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern double GetRand(long idGenerator = -1);

        /// <summary>
        /// Has no handle or count parameter, so whatever it clears is held inside the native
        /// library rather than in any value passed from here.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void ClearCustomRandGenerators();

        /// <summary>
        /// The native side fills rc, a caller-allocated array, through a pinned pointer. Only that
        /// pointer crosses, so rc_len is the sole size the export sees and must not exceed
        /// rc.Length: new double[1000] with rc_len 1000 gives it room for 1000 values. ref U passes
        /// the address of the caller's double, so the export can both read and overwrite it. The
        /// optional arrays default to null and then arrive as null pointers; a one-element array
        /// passes a pointer to that element.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte LantarioLognormalArray_Core(double[] rc, int rc_len, double mu, double sigma, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null,
        double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Scalar twin of LantarioLognormalArray_Core: same mu, sigma, U and optional arrays, but
        /// one result through out rc. C# treats rc as assigned after the call whatever the export
        /// does, so the byte return is the caller's only signal. The marshaler raises no exception
        /// for any byte value.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte LantarioLognormal_Core(out double rc, double mu, double sigma, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null,
            double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        
        /// <summary>
        /// Takes two x/p pairs and x_min in place of mu and sigma. After those, U, the four
        /// optional arrays, idTwister and error_bufer come in the same order as in the other scalar
        /// samplers, so positional argument lists line up from U onward.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte LantarioLognormalAlt_Core(out double rc, double x1, double p1, double x2, double p2, double x_min, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null,
                                                       double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Array counterpart of LantarioLognormalAlt_Core. The same rc and rc_len sizing rule as
        /// the other array samplers applies, and x1, p1, x2, p2 and x_min are passed by value
        /// exactly as in the scalar form.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte LantarioLognormalAltArray_Core(double[] rc, int rc_len, double x1, double p1, double x2, double p2, double x_min, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null,
            double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        
        /// <summary>
        /// This declaration names no CallingConvention, so it uses the default, Winapi, which is
        /// StdCall on Windows x86. Its array twin below is declared Cdecl; the two only behave
        /// alike in a 64-bit process, where the setting is ignored.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode)]
        public static extern byte LantarioPERT_Core(out double rc, double minimum, double mode, double maximum, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null,
            double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);


        /// <summary>
        /// The parameters here are spelled Min, Max and pU, while the scalar PERT uses minimum,
        /// maximum and U. A call that uses named arguments must match each declaration's own
        /// spelling: U: compiles against LantarioPERT_Core but not here, where pU: is needed.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte LantarioPERTArray_Core(double[] rc, int rc_len, double Min, double mode, double Max, ref double pU, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null,
            double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        
        /// <summary>
        /// Takes a single distribution parameter, lambda, as a double, followed by the usual
        /// trailing set. The ref parameter is named pU here, so a named argument must say pU:, not
        /// U:.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte LantarioPoisson_Core(out double rc, double lambda, ref double pU, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null,
            double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);


        /// <summary>
        /// Unlike the scalar Poisson above, the ref parameter here is named U. rc must hold at
        /// least rc_len doubles, since the export writes through the pointer alone.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte LantarioPoissonArray_Core(double[] rc, int rc_len, double lambda, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null,
            double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);



        /// <summary>
        /// n is declared double, not an integer type, so a fractional value reaches the export
        /// unchanged; the marshaler does not round or check it.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte LantarioBinomial_Core(out double rc, double n, double p, ref double pU, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null,
            double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);


        /// <summary>
        /// This overload of LantarioBernoulliArray_Core takes long lengths and ids and U by
        /// reference. The overload at 143 binds the same export with int rc_len, a double[] pU and
        /// a char[] error buffer. C# overload resolution picks between them from the argument types
        /// at each call site.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte LantarioBernoulliArray_Core(double[] rc, long rc_len, double p, ref double pU, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null,
            double[] pShiftValue = null, long idTwister = -1, byte[] error_bufer = null);


        /// <summary>
        /// Takes minimum, mode and a single X with its P as plain doubles, then the shared trailing
        /// parameters.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte LantarioThreePointEstimate_Core(out double rc, double minimum, double mode, double X, double P, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null,
            double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);


        /// <summary>
        /// Array form of LantarioThreePointEstimate_Core with the same parameter order after rc and
        /// rc_len. For example, rc = new double[500] with rc_len 500 gives the export 500 slots.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte LantarioThreePointEstimateArray_Core(double[] rc, int rc_len, double minimum, double mode, double X, double P, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null,
            double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);


        /// <summary>
        /// min, max and step go by value. The marshaler does nothing about a step of zero or a max
        /// below min; any such case is left to the export and shows only in its byte result.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte LantarioStepUniform_Core(out double rc, double min, double max, double step, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null,
            double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);


        /// <summary>
        /// Array form of LantarioStepUniform_Core; rc_len bounds what the export may write into rc.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte LantarioStepUniformArray_Core(double[] rc, int rc_len, double min, double max, double step, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null,
            double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        
        /// <summary>
        /// The simplest sampler shape: two bounds, then U by reference and the shared optional
        /// arrays.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte LantarioUniform_Core(out double rc, double minimum, double maximum, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null,
            double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);


        /// <summary>
        /// Same as LantarioUniform_Core, but the export fills rc up to rc_len instead of writing
        /// one out value.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte LantarioUniformArray_Core(double[] rc, int rc_len, double minimum, double maximum, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null,
            double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);


        /// <summary>
        /// Both arrays travel as bare pointers with their own counts, so each count must be no
        /// larger than its array's length. For example, values {1, 2, 3} go with values_count 3 and
        /// probabilities {0.2, 0.3, 0.5} with probabilities_count 3. The marshaler does not compare
        /// the two counts with each other.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte LantarioDiscrete_Core(out double rc, double[] values, int values_count, double[] probabilities, int probabilities_count, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null,
            double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);


        /// <summary>
        /// Combines the two sizing rules: rc_len bounds the output, while values_count and
        /// probabilities_count bound the two input arrays. All three are independent integers the
        /// export reads as given.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte LantarioDiscreteArray_Core(double[] rc, int rc_len, double[] values, int values_count, double[] probabilities, int probabilities_count, ref double U, int[] pBoundsMode = null,
            double[] pMin = null, double[] pMax = null,
            double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);


        /// <summary>
        /// Here pU is a double[] defaulting to null rather than a ref double, so a call can omit it
        /// and the export receives a null pointer. To supply a value, pass a one-element array. A
        /// blittable array is pinned for the call, so anything the export writes there is visible
        /// in element 0 afterwards.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte LantarioBernoulli_Core(out double rc, double p, double[] pU = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null,
            double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);


        /// <summary>
        /// error_bufer is a char[] here. Under CharSet.Unicode each char is two bytes, so the
        /// buffer's byte capacity is twice its Length. A call such as
        /// LantarioBernoulliArray_Core(rc, rc.Length, 0.5) can only bind to this overload, because
        /// the other one has no default for its ref pU.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte LantarioBernoulliArray_Core(double[] rc, int rc_len, double p, double[] pU = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null,
            double[] pShiftValue = null, long idTwister = -1, char[] error_bufer = null);


        /// <summary>
        /// Data has no length parameter of its own, so rc_len is the only size the export receives
        /// for both arrays. Descending defaults to 0, and that default is compiled into callers
        /// that omit it.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte LantarioRank_Core(double[] rc, long rc_len, double[] Data, int Descending = 0);

        /// <summary>
        /// lpstrDistribution is copied into a temporary null-terminated UTF-16 buffer that lives
        /// only during the call. x goes as a pointer bounded by x_count. pCumulative is an int[]
        /// rather than an int, so leaving it null sends a null pointer instead of a value.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte LantarioProb_LIBCore(out double rc, double[] x, int x_count, string lpstrDistribution, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null,
            double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);


        /// <summary>
        /// The two distribution strings are marshaled like lpstrDistribution in
        /// LantarioProb_LIBCore. Density and pU are optional arrays that arrive as null pointers
        /// when omitted.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte LantarioAggregateFFT_LIBCore(out double rc, string lpstrFrequency, string lpstrSeverity,
            int[] Density = null, double[] pU = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null,
            double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);


        /// <summary>
        /// Array counterpart of LantarioAggregateFFT_LIBCore. rc_len bounds the writes into rc, and
        /// the two strings and the optional arrays are marshaled the same way.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte LantarioAggregateFFT_Array_LIBCore(double[] rc, int rc_len, string lpstrFrequency, string lpstrSeverity,
            int[] Density = null, double[] pU = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null,
            double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);


        /// <summary>
        /// The three Fixed_ values go by reference, so the export can read and replace each one in
        /// the caller's variables. uncertainty has no default and must be supplied. cMin and cMax
        /// default to 1E+100, a value compiled into each call site that omits them. UseStartValues
        /// is a byte[] and StartVal a double[]; both pass null pointers when left out.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte LantarioGPDFitP_Core(double[] rc, int rc_len, double[] data, int data_len, ref double Fixed_A, ref double Fixed_B, ref double Fixed_C, int[] uncertainty,
                                                   double cMin = 1E+100, double cMax = 1E+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);


        /// <summary>
        /// The export receives w and h as separate integers from rc_len, and Data carries no length
        /// of its own. error_buffer has no default here, so every call must pass it, even if only
        /// as null.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte LantarioDominance_Core(Int32[] rc, int rc_len, double[] Data, int w, int h, byte[] error_buffer);


        /// <summary>
        /// stats is marked [In][Out], so the same array carries values in and receives results
        /// back. idTwister and error_buffer have no defaults in this declaration, unlike in the
        /// samplers.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte LantarioMoments_LIBCore([In] [Out] double[] stats, string Distr, int idTwister, byte[] error_buffer);


        /// <summary>
        /// Returns the profile as a UInt64, the type taken by the idProfile parameter of the other
        /// MRVars calls and by MRVarsCloseProfile. Declared StdCall while most profile calls are
        /// Cdecl; this matters only in a 32-bit process.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern UInt64 MRVarsOpenProfile( string Profile );

        /// <summary>
        /// ProfilePath is copied into a temporary UTF-16 buffer freed after the call, so the export
        /// must copy the text if it keeps it.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsSetProfilePath(UInt64 idProfile, string ProfilePath);

        /// <summary>
        /// The path comes back as a raw UInt64 address, not a string. That is the type taken by
        /// MRGetDLLStringLength_W, MRCopyStringFromDLL_W and MRFreeDLLString_W.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsGetProfilePath(UInt64 idProfile, out UInt64 ProfilePathPtr);

        /// <summary>
        /// Returns Int32, not bool, so no BOOL conversion happens and the caller compares the raw
        /// number.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsProfileIsValid(UInt64 idProfile);

        /// <summary>
        /// StdCall like MRVarsOpenProfile, while the per-profile calls between them are Cdecl; in a
        /// 32-bit process each must match its export.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 MRVarsCloseProfile(UInt64 idProfile);


        /// <summary>
        /// Takes no idProfile, so the folder it sets is not tied to any handle passed from here.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void MRVarsSetDefaultProfilesFolder(string Location);

        /// <summary>
        /// nMode defaults to 0. That default is compiled into callers that omit it, so changing it
        /// here does not affect already compiled callers.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsClearCache(UInt64 idProfile, Int32 nMode = 0);

        /// <summary>
        /// The export sees only the address of samples, so count must not exceed samples.Length.
        /// MRVarsAddSamples has the identical signature; the export name alone tells the two apart.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsSaveSamples(UInt64 idProfile, string VarName, double[] samples, Int32 count);

        /// <summary>
        /// Same parameters as MRVarsSaveSamples, and the same rule that count must not exceed
        /// samples.Length.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsAddSamples(UInt64 idProfile, string VarName, double[] samples, Int32 count);

        /// <summary>
        /// samples must hold at least count elements. readed_count reports how many the export
        /// wrote and can be smaller than count, so the caller should bound its reads of samples by
        /// readed_count rather than samples.Length.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsGetSamples(UInt64 idProfile, string VarName, double[] samples, Int32 count, out Int32 readed_count);

        /// <summary>
        /// Same as MRVarsGetSamples with a StartFrom value inserted before the buffer; the buffer
        /// rule and readed_count work the same way.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsGetSamplesChunk(UInt64 idProfile, string VarName, Int32 StartFrom, double[] samples, Int32 count, out Int32 readed_count);

        /// <summary>
        /// Yields an Int32 count that can size the array later passed to MRVarsGetSamples.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsGetSamplesCount(UInt64 idProfile, string VarName, out Int32 count);

        /// <summary>
        /// Removes stored samples for one VarName under the profile; the Int32 result comes back
        /// unconverted.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsClearSamples(UInt64 idProfile, string VarName);

        /// <summary>
        /// StdCall, with nine double outs and two Int32 outs in fixed order. All eleven are written
        /// through pointers to the caller's locals, so a positional call has to list them in
        /// exactly this order.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 MRVarsGetStatistics(UInt64 idProfile, string VarName, out double dbMean, out double dbMin,
            out double dbMax, out double dbVariance, out double dbCofV, out double dbStDev, out double dbSkewness,
            out double dbKurtosis, out double dbRiskRatio, out Int32 SamplesCount, out Int32 ErrorsNumber);

        /// <summary>
        /// p and x are [Out][In] arrays sharing one count, so both must hold at least count
        /// elements. MRVarsCalculatePercentiles has the same signature but is declared StdCall
        /// rather than Cdecl.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsCalculateNicePercentiles(UInt64 idProfile, string VarName, [Out][In] double[] p, [Out][In] double[] x, Int32 count);

        /// <summary>
        /// Identical parameters to MRVarsCalculateNicePercentiles, but StdCall. In a 32-bit
        /// process, swapping the two declarations' conventions would unbalance the stack.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 MRVarsCalculatePercentiles(UInt64 idProfile, string VarName, [Out][In] double[] p, [Out][In] double[] x, Int32 count);

        /// <summary>
        /// Single-value form: one p in, one x out, with no arrays or counts to size.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsCalculatePercentile(UInt64 idProfile, string VarName, double p, out double x);

        /// <summary>
        /// Single-value inverse of MRVarsCalculatePercentile in its shape: x goes in and p comes
        /// out. Declared StdCall.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 MRVarsCalculateProbability(UInt64 idProfile, string VarName, double x, out double p);

        /// <summary>
        /// x and p carry no [In]/[Out] attributes, but blittable double arrays are pinned during
        /// the call, so values the export writes into p are visible afterwards. count bounds both
        /// arrays.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 MRVarsCalculateProbabilities(UInt64 idProfile, string VarName, double[] x, double[] p, Int32 count);

        /// <summary>
        /// Takes only the profile and variable name; the Int32 result is the only thing returned.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsPrepareStatistics(UInt64 idProfile, string VarName);

        /// <summary>
        /// Same shape as MRVarsPrepareStatistics, under a separate export name.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsPreparePercentiles(UInt64 idProfile, string VarName);

        /// <summary>
        /// Works on a caller array and needs no profile handle. bars must hold at least bars_count
        /// elements. bUseCustomRange defaults to 0, with both range ends defaulting to 0, so a call
        /// that omits them passes 0, 0, 0.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRChartCalcHistogramBars(double[] samples, Int32 samples_count, double[] bars, Int32 bars_count, out double start_pos, out double bar_width,
            Int32 bUseCustomRange = 0, double CustomRangeLeft = 0, double CustomRangeRight = 0);

        /// <summary>
        /// Returns an Int32 that has the same type as the idExpression parameter of the calls that
        /// follow; it is scoped by the idProfile passed with it.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsCreateExpression(UInt64 idProfile);

        /// <summary>
        /// IsInputVar is an Int32 flag, not a bool, so whatever integer the caller passes reaches
        /// the export as is. The FileName default is compiled into callers.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsAddExpressionVar(UInt64 idProfile, Int32 idExpression, Int32 IsInputVar, string VarName, string FileName = "");

        /// <summary>
        /// strExpression is passed as a temporary UTF-16 copy valid only during the call.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsCompileExpression(UInt64 idProfile, Int32 idExpression, string strExpression);

        /// <summary>
        /// bCheckVarsLengths defaults to 0, an Int32 flag rather than a bool.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsEvaluate(UInt64 idProfile, Int32 idExpression, Int32 bCheckVarsLengths = 0);

        /// <summary>
        /// The default cache size of 10000000 is a literal compiled into each call site that omits
        /// it.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsSetCacheSize(UInt64 idProfile, Int32 idExpression, Int32 nCacheSize = 10000000);

        /// <summary>
        /// TimeOut defaults to uint.MaxValue, which is 4294967295 and is passed unsigned.
        /// MRVarsUnlockExpressionVariables takes the same profile and expression pair.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsLockExpressionVariables(UInt64 idProfile, Int32 idExpression, uint TimeOut = uint.MaxValue);

        /// <summary>
        /// Takes the same idProfile and idExpression pair as MRVarsLockExpressionVariables.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsUnlockExpressionVariables(UInt64 idProfile, Int32 idExpression);


        //////////////////////////////////////////////////////////
        // Class Tornado Chart
        //////////////////////////////////////////////////////////

        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt64 MRVarsTornadoChartCreate(string ProfileName);

        /// <summary>
        /// ObjPtr is the UInt64 returned by MRVarsTornadoChartCreate; nothing on this side checks
        /// that a value came from that call.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsTornadoChartClose(UInt64 ObjPtr);

        /// <summary>
        /// VarName is marshaled as a temporary UTF-16 copy for the call.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsTornadoChart_SetBaseVar(UInt64 ObjPtr, string VarName);

        /// <summary>
        /// AddVar and AddVarAndRecalculate share one signature and differ only by export; the
        /// second's name implies it also recalculates.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsTornadoChart_AddVar(UInt64 ObjPtr, string VarName);

        /// <summary>
        /// Same parameters as MRVarsTornadoChart_AddVar.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsTornadoChart_AddVarAndRecalculate(UInt64 ObjPtr, string VarName);

        /// <summary>
        /// Counterpart of AddVar, with the same ObjPtr and VarName shape.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsTornadoChart_DeleteVar(UInt64 ObjPtr, string VarName);

        /// <summary>
        /// Same parameters as MRVarsTornadoChart_DeleteVar under the recalculating export.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsTornadoChart_DeleteVarAndRecalculate(UInt64 ObjPtr, string VarName);

        /// <summary>
        /// nMode, nTranches and dbP are the values that MRVarsTornadoChart_GetTranches and
        /// MRVarsTornadoChart_GetP later report back out.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsTornadoChart_CalculateBars(UInt64 ObjPtr, Int32 nMode, Int32 nTranches, double dbP);

        /// <summary>
        /// Takes only the chart handle, unlike CalculateBars, so it passes no new mode, tranche or
        /// P values.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsTornadoChart_RecalculateBars(UInt64 ObjPtr);

        /// <summary>
        /// The later getters switch from ObjPtr to ChartID as the parameter name, but both are the
        /// same UInt64 value.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsTornadoChart_GetVarCount(UInt64 ChartID, out Int32 nVarsCount);

        /// <summary>
        /// Maps a variable index to its bar index and the bar's two ends.
        /// MRVarsTornadoChart_GetBarInfo_ByBarIndex maps the other way.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsTornadoChart_GetBarInfo_ByVarIndex(UInt64 ChartID, Int32 IndexOfVar, out Int32 IndexOfBar, out double left, out double right);

        /// <summary>
        /// Reverse lookup of GetBarInfo_ByVarIndex: a bar index goes in, and its variable index and
        /// ends come out.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsTornadoChart_GetBarInfo_ByBarIndex(UInt64 ChartID, Int32 IndexOfBar, out Int32 IndexOfVar, out double left, out double right);

        /// <summary>
        /// Writes one double through a pointer to the caller's variable.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsTornadoChart_GetMedian(UInt64 ChartID, out double dbMedian);

        /// <summary>
        /// Gives the name length to size the StringBuilder passed to MRVarsTornadoChart_GetVarName.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsTornadoChart_GetVarNameLength(UInt64 ChartID, Int32 IndexOfVar, out Int32 VarNameLength);

        /// <summary>
        /// The marshaler allocates the native buffer from the StringBuilder's Capacity, so
        /// NameBufferSize must not exceed that capacity. For example, new StringBuilder(64) pairs
        /// with NameBufferSize 64 or less.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsTornadoChart_GetVarName(UInt64 ChartID, Int32 IndexOfVar, StringBuilder NameBuffer,
            Int32 NameBufferSize);

        /// <summary>
        /// Takes only the chart id; the Int32 result is returned unconverted.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsTornadoChart_ClearCache(UInt64 ChartID);


        /// <summary>
        /// Reads back the tranche count supplied to MRVarsTornadoChart_CalculateBars.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsTornadoChart_GetTranches(UInt64 ChartID, out Int32 nTranches);

        /// <summary>
        /// Reads back the dbP value supplied to MRVarsTornadoChart_CalculateBars.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsTornadoChart_GetP(UInt64 ChartID, out double P);



        //////////////////////////////////
        // Class C_Model_Spider_ObjectImpl
        //////////////////////////////////
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt64 MRVarsSpiderChartCreate(string ProfileName);

        /// <summary>
        /// Spider charts repeat the tornado call set with the same parameter shapes; only the bar
        /// and tranche getters differ.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsSpiderChartClose(UInt64 ObjPtr);

        /// <summary>
        /// Same as MRVarsTornadoChart_SetBaseVar, but for a spider handle.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsSpiderChart_SetBaseVar(UInt64 ObjPtr, string VarName);

        /// <summary>
        /// Same shape as the tornado AddVar.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsSpiderChart_AddVar(UInt64 ObjPtr, string VarName);

        /// <summary>
        /// Recalculating form of MRVarsSpiderChart_AddVar.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsSpiderChart_AddVarAndRecalculate(UInt64 ObjPtr, string VarName);

        /// <summary>
        /// Removes a variable by name from the spider handle.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsSpiderChart_DeleteVar(UInt64 ObjPtr, string VarName);

        /// <summary>
        /// Recalculating form of MRVarsSpiderChart_DeleteVar.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsSpiderChart_DeleteVarAndRecalculate(UInt64 ObjPtr, string VarName);

        /// <summary>
        /// Takes the same nMode, nTranches and dbP trio as the tornado CalculateBars.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsSpiderChart_CalculateBars(UInt64 ObjPtr, Int32 nMode, Int32 nTranches, double dbP);

        /// <summary>
        /// Takes the handle alone, with no new settings.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsSpiderChart_RecalculateBars(UInt64 ObjPtr);

        /// <summary>
        /// The count bounds IndexOfVar in the index-based getters below.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsSpiderChart_GetVarCount(UInt64 ChartID, out Int32 nVarsCount);

        /// <summary>
        /// Tranches must hold at least Tranches_buffer_length doubles.
        /// MRVarsSpiderChart_GetTranches gives a count that can size it, and IndexOfBar comes back
        /// through an out parameter.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsSpiderChart_GetTranches_ByVarIndex(UInt64 ChartID, Int32 IndexOfVar, out Int32 IndexOfBar, [Out][In] double[] Tranches,
            Int32 Tranches_buffer_length);


        /// <summary>
        /// Mirror of GetTranches_ByVarIndex: a bar or series index goes in, and the variable index
        /// comes back out, with the same buffer rule.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsSpiderChart_GetTranches_BySeriesIndex(UInt64 ChartID, Int32 IndexOfBar, out Int32 IndexOfVar, [Out][In] double[] Tranches,
                                        Int32 Tranches_buffer_length);


        /// <summary>
        /// Writes one double to the caller's variable.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsSpiderChart_GetMedian(UInt64 ChartID, out double dbMedian);

        /// <summary>
        /// Sizes the StringBuilder for MRVarsSpiderChart_GetVarName.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsSpiderChart_GetVarNameLength(UInt64 ChartID, Int32 IndexOfVar, out Int32 VarNameLength);

        /// <summary>
        /// NameBufferSize must not exceed the StringBuilder's Capacity, which is what the marshaler
        /// allocates.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsSpiderChart_GetVarName(UInt64 ChartID, Int32 IndexOfVar, StringBuilder NameBuffer,
                                        Int32 NameBufferSize);

        /// <summary>
        /// Same shape as the tornado ClearCache.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsSpiderChart_ClearCache(UInt64 ChartID);


        /// <summary>
        /// Returns the tranche count set through MRVarsSpiderChart_CalculateBars.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsSpiderChart_GetTranches(UInt64 ChartID, out Int32 nTranches);

        /// <summary>
        /// Returns the dbP set through MRVarsSpiderChart_CalculateBars.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsSpiderChart_GetP(UInt64 ChartID, out double P);



        //////////////////////////////////
        // Class HistogramObjectImp
        //////////////////////////////////
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt64 MRVarsHistogramChartCreate(string ProfileName);

        /// <summary>
        /// Histogram handles come from MRVarsHistogramChartCreate and take no base variable, unlike
        /// the tornado and spider charts.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsHistogramChartClose(UInt64 ObjPtr);

        /// <summary>
        /// Adds a variable by name to the histogram handle.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsHistogramChart_AddVar(UInt64 ObjPtr, string VarName);

        /// <summary>
        /// Recalculating form of AddVar.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsHistogramChart_AddVarAndRecalculate(UInt64 ObjPtr, string VarName);

        /// <summary>
        /// Removes a variable by name.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsHistogramChart_DeleteVar(UInt64 ObjPtr, string VarName);

        /// <summary>
        /// Recalculating form of DeleteVar.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsHistogramChart_DeleteVarAndRecalculate(UInt64 ObjPtr, string VarName);

        /// <summary>
        /// bAutoRange is an Int32 flag beside HSmin and HSmax, and nNumberOfBars sets the bar
        /// count. MRVarsHistogramChart_GetRange reports a min and max afterwards.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsHistogramChart_CalculateBars(UInt64 ObjPtr, Int32 bAutoRange, double HSmin, double HSmax, Int32 nNumberOfBars);

        /// <summary>
        /// Takes the handle alone.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsHistogramChart_RecalculateBars(UInt64 ObjPtr);

        /// <summary>
        /// Gives the number of variables, which bounds IndexOfVar in the name getters.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsHistogramChart_GetVarCount(UInt64 ChartID, out Int32 nVarsCount);

        /// <summary>
        /// Looks a variable up by name rather than index. bars must hold bars_buffer_length
        /// doubles; MRVarsHistogramChart_GetBarsCount gives a count that can size it. NumberOfBars,
        /// StartPos and BarWidth come back through out parameters.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsHistogramChart_GetBars_ForVar(UInt64 ChartID, string VarName, out double StartPos, out double BarWidth,
            out Int32 NumberOfBars, [Out][In] double[] bars, Int32 bars_buffer_length);

        /// <summary>
        /// Sizes the bars buffer for GetBars_ForVar.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsHistogramChart_GetBarsCount(UInt64 ChartID, out Int32 NumberOfBars);

        /// <summary>
        /// Sizes the StringBuilder for MRVarsHistogramChart_GetVarName.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsHistogramChart_GetVarNameLength(UInt64 ChartID, Int32 IndexOfVar, out Int32 VarNameLength);

        /// <summary>
        /// NameBufferSize must stay within the StringBuilder's Capacity.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsHistogramChart_GetVarName(UInt64 ChartID, Int32 IndexOfVar, StringBuilder NameBuffer,
                                        Int32 NameBufferSize);

        /// <summary>
        /// Takes the chart id only.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsHistogramChart_ClearCache(UInt64 ChartID);


        /// <summary>
        /// Returns two doubles through out parameters.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsHistogramChart_GetRange(UInt64 ChartID, out double Min, out double Max);



        //////////////////////////////////
        // Class C_Model_Cumul_A_ObjectImpl
        //////////////////////////////////
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt64 MRVarsCumulAChartCreate(string ProfileName);

        /// <summary>
        /// Cumulative-ascending charts repeat the histogram call set parameter for parameter.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsCumulAChartClose(UInt64 ObjPtr);

        /// <summary>
        /// Adds a variable by name.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsCumulAChart_AddVar(UInt64 ObjPtr, string VarName);

        /// <summary>
        /// Recalculating form of AddVar.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsCumulAChart_AddVarAndRecalculate(UInt64 ObjPtr, string VarName);

        /// <summary>
        /// Removes a variable by name.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsCumulAChart_DeleteVar(UInt64 ObjPtr, string VarName);

        /// <summary>
        /// Recalculating form of DeleteVar.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsCumulAChart_DeleteVarAndRecalculate(UInt64 ObjPtr, string VarName);

        /// <summary>
        /// Same four settings as the histogram CalculateBars: an auto-range flag, two range ends
        /// and a bar count.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsCumulAChart_CalculateBars(UInt64 ObjPtr, Int32 bAutoRange, double HSmin, double HSmax,
            Int32 nNumberOfBars);

        /// <summary>
        /// Takes the handle alone.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsCumulAChart_RecalculateBars(UInt64 ObjPtr);

        /// <summary>
        /// Gives the variable count, which bounds IndexOfVar.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsCumulAChart_GetVarCount(UInt64 ChartID, out Int32 nVarsCount);

        /// <summary>
        /// bars must hold bars_buffer_length doubles; size it from MRVarsCumulAChart_GetBarsCount.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsCumulAChart_GetBars_ForVar(UInt64 ChartID, string VarName, out double StartPos, out double BarWidth,
            out Int32 NumberOfBars, [Out][In] double[] bars, Int32 bars_buffer_length);

        /// <summary>
        /// Count used to size the GetBars_ForVar buffer.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsCumulAChart_GetBarsCount(UInt64 ChartID, out Int32 NumberOfBars);

        /// <summary>
        /// Sizes the StringBuilder for GetVarName.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsCumulAChart_GetVarNameLength(UInt64 ChartID, Int32 IndexOfVar, out Int32 VarNameLength);

        /// <summary>
        /// NameBufferSize must not exceed the StringBuilder's Capacity.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsCumulAChart_GetVarName(UInt64 ChartID, Int32 IndexOfVar, StringBuilder NameBuffer,
                                        Int32 NameBufferSize);

        /// <summary>
        /// Chart id only.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsCumulAChart_ClearCache(UInt64 ChartID);


        /// <summary>
        /// Two doubles come back through out parameters.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsCumulAChart_GetRange(UInt64 ChartID, out double Min, out double Max);


        //////////////////////////////////
        // Class C_Model_Cumul_D_ObjectImpl
        //////////////////////////////////
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt64 MRVarsCumulDChartCreate(string ProfileName);

        /// <summary>
        /// Cumulative-descending charts repeat the same call set as the ascending ones.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsCumulDChartClose(UInt64 ObjPtr);

        /// <summary>
        /// Adds a variable by name.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsCumulDChart_AddVar(UInt64 ObjPtr, string VarName);

        /// <summary>
        /// Recalculating form of AddVar.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsCumulDChart_AddVarAndRecalculate(UInt64 ObjPtr, string VarName);

        /// <summary>
        /// Removes a variable by name.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsCumulDChart_DeleteVar(UInt64 ObjPtr, string VarName);

        /// <summary>
        /// Recalculating form of DeleteVar.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsCumulDChart_DeleteVarAndRecalculate(UInt64 ObjPtr, string VarName);

        /// <summary>
        /// Same auto-range flag, range ends and bar count as the other cumulative chart.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsCumulDChart_CalculateBars(UInt64 ObjPtr, Int32 bAutoRange, double HSmin, double HSmax,
            Int32 nNumberOfBars);

        /// <summary>
        /// Takes the handle alone.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsCumulDChart_RecalculateBars(UInt64 ObjPtr);

        /// <summary>
        /// Gives the variable count.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsCumulDChart_GetVarCount(UInt64 ChartID, out Int32 nVarsCount);

        /// <summary>
        /// bars must hold bars_buffer_length doubles, sized from MRVarsCumulDChart_GetBarsCount.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsCumulDChart_GetBars_ForVar(UInt64 ChartID, string VarName, out double StartPos, out double BarWidth,
            out Int32 NumberOfBars, [Out][In] double[] bars, Int32 bars_buffer_length);

        /// <summary>
        /// Sizes the bars buffer.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsCumulDChart_GetBarsCount(UInt64 ChartID, out Int32 NumberOfBars);

        /// <summary>
        /// Sizes the StringBuilder for GetVarName.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsCumulDChart_GetVarNameLength(UInt64 ChartID, Int32 IndexOfVar, out Int32 VarNameLength);

        /// <summary>
        /// NameBufferSize must stay within the StringBuilder's Capacity.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsCumulDChart_GetVarName(UInt64 ChartID, Int32 IndexOfVar, StringBuilder NameBuffer,
                                        Int32 NameBufferSize);

        /// <summary>
        /// Chart id only.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsCumulDChart_ClearCache(UInt64 ChartID);


        /// <summary>
        /// Two doubles through out parameters.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsCumulDChart_GetRange(UInt64 ChartID, out double Min, out double Max);


        //////////////////////////////////
        // Class C_Model_Pareto_ObjectImpl
        //////////////////////////////////
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt64 MRVarsParetoChartCreate(string ProfileName);

        /// <summary>
        /// Pareto handles add a second series of cumulative points beside the histogram bars.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsParetoChartClose(UInt64 ObjPtr);

        /// <summary>
        /// Adds a variable by name.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsParetoChart_AddVar(UInt64 ObjPtr, string VarName);

        /// <summary>
        /// Recalculating form of AddVar.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsParetoChart_AddVarAndRecalculate(UInt64 ObjPtr, string VarName);

        /// <summary>
        /// Removes a variable by name.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsParetoChart_DeleteVar(UInt64 ObjPtr, string VarName);

        /// <summary>
        /// Recalculating form of DeleteVar.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsParetoChart_DeleteVarAndRecalculate(UInt64 ObjPtr, string VarName);

        /// <summary>
        /// Adds nNumberOfCumulPoints to the histogram settings, so the cumulative series is sized
        /// independently of nNumberOfBars.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsParetoChart_CalculateBars(UInt64 ObjPtr, Int32 bAutoRange, double HSmin, double HSmax,
            Int32 nNumberOfBars, Int32 nNumberOfCumulPoints);

        /// <summary>
        /// Takes the handle alone.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsParetoChart_RecalculateBars(UInt64 ObjPtr);

        /// <summary>
        /// Gives the variable count.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsParetoChart_GetVarCount(UInt64 ChartID, out Int32 nVarsCount);

        /// <summary>
        /// Size bars from MRVarsParetoChart_GetHistogramBarsCount.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsParetoChart_GetHistogramBars_ForVar(UInt64 ChartID, string VarName, out double StartPos,
            out double BarWidth, out Int32 NumberOfBars, [Out][In] double[] bars, Int32 bars_buffer_length);

        /// <summary>
        /// Size cumul_bars from MRVarsParetoChart_GetCumulativeBarsCount, not the histogram count,
        /// since the two series are set separately in CalculateBars.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsParetoChart_GetCumulativeBars_ForVar(UInt64 ChartID, string VarName, out double StartPos,
            out double BarWidth, out Int32 NumberOfBars, [Out][In] double[] cumul_bars, Int32 bars_buffer_length);

        /// <summary>
        /// Count used to size the histogram-bars buffer.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsParetoChart_GetHistogramBarsCount(UInt64 ChartID, out Int32 NumberOfBars);

        /// <summary>
        /// Count used to size the cumulative-bars buffer.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsParetoChart_GetCumulativeBarsCount(UInt64 ChartID, out Int32 NumberOfBars);

        /// <summary>
        /// Sizes the StringBuilder for GetVarName.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsParetoChart_GetVarNameLength(UInt64 ChartID, Int32 IndexOfVar, out Int32 VarNameLength);

        /// <summary>
        /// NameBufferSize must not exceed the StringBuilder's Capacity.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsParetoChart_GetVarName(UInt64 ChartID, Int32 IndexOfVar, StringBuilder NameBuffer,
                                        Int32 NameBufferSize);

        /// <summary>
        /// Chart id only.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsParetoChart_ClearCache(UInt64 ChartID);


        /// <summary>
        /// Two doubles through out parameters.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsParetoChart_GetRange(UInt64 ChartID, out double Min, out double Max);



        //////////////////////////////////
        // MRVars Models
        //////////////////////////////////
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern UInt64 MRVarsModelOpen(UInt64 idProfile, string ModelName, string version, out UInt64 idProfileData);

        /// <summary>
        /// Same parameters as MRVarsModelOpen, but Cdecl where that one is StdCall. Both return the
        /// model as a UInt64 and also write a second UInt64 through idProfileData.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt64 MRVarsModelCreate(UInt64 idProfile, string ModelName, string version, out UInt64 idProfileData);

        /// <summary>
        /// Takes the UInt64 model id returned by MRVarsModelOpen or MRVarsModelCreate.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsModelClose(UInt64 ModelID);

        /// <summary>
        /// Works on an open model id. MRVarsImportSimulationModelEx instead takes a profile with
        /// model name and version strings.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsImportSimulationModel(UInt64 ModelID, string SimulationResultsFile);

        /// <summary>
        /// StdCall and profile-based: it needs no open model handle, only names.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 MRVarsImportSimulationModelEx(UInt64 idProfile, string FileName, string ModelName, string Version);

        /// <summary>
        /// Takes a profile and a file name; the string is copied for the call only.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsDeleteFile(UInt64 idProfile, string FileName);

        /// <summary>
        /// All three strings are temporary UTF-16 copies valid during the call.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsCopyFileToModel_DataSourceFolder(UInt64 idProfile, string FileName, string ModelName, string Version);

        /// <summary>
        /// Versions come back as a raw UInt64 string address, which matches the parameter type of
        /// the MR string helpers below.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsGetModelVersions(UInt64 idProfile, string ModelName, out UInt64 xml_string_ptr);

        /// <summary>
        /// Returns a UInt64 and also writes a UInt64 string address and an Int32 count through out
        /// parameters.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt64 MRVarsGetModels(UInt64 idProfile, out UInt64 xml_string_ptr, out Int32 ModelsCount);

        /// <summary>
        /// Gives the model count alone, without a string.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsGetModelsCount(UInt64 idProfile, out Int32 ModelsCount);

        /// <summary>
        /// StdCall; the XML comes back as a raw UInt64 address, not a managed string.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern UInt64 MRVarsGetModelXML_W(UInt64 ModelID, out UInt64 xml_string_ptr);

        /// <summary>
        /// The folder name returns as a UInt64 address in FolderNamePtr.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt64 MRVarsGetModelDataFolder(UInt64 ModelID, out UInt64 FolderNamePtr);

        /// <summary>
        /// The return type is UInt64, while the count itself arrives through the Int32 out
        /// parameter.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt64 MRVarsGetModelVarsCount(UInt64 ModelID, out Int32 VarsCount);

        /// <summary>
        /// vars_array_ptr has the type taken by MRGetDLLCStringArrayCount,
        /// MRGetStringPtrFromDLLCStringArray, MRCopyStringFromDLLCStringArray and
        /// MRFreeDLLCStringArray.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern UInt64 MRVarsGetModelVarsNames(UInt64 ModelID, out UInt64 vars_array_ptr);

        /// <summary>
        /// ObjectReference is copied as a temporary UTF-16 string.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsModelAddObject(UInt64 ModelID, string ObjectReference);

        /// <summary>
        /// Same shape as MRVarsModelAddObject, under a separate export.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsModelAddVariable(UInt64 ModelID, string VariableReference);


        //////////////////////////////////

        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern void MRFreeDLLString_W(UInt64 dll_allocated_string);

        /// <summary>
        /// Cdecl, while the string-array readers beside it are StdCall; in a 32-bit process each
        /// must match its export.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void MRFreeDLLCStringArray(UInt64 dll_allocated_StringArray);

        /// <summary>
        /// client_side_size must not exceed the StringBuilder's Capacity. MRGetDLLStringLength_W
        /// gives a length from the same UInt64 address that can size the builder.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern void MRCopyStringFromDLL_W(UInt64 dll_allocated_string, StringBuilder client_side_buffer, Int32 client_side_size);

        /// <summary>
        /// Returns a length for a UInt64 string address, useful to size the StringBuilder for
        /// MRCopyStringFromDLL_W.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 MRGetDLLStringLength_W(UInt64 dll_allocated_string);

        /// <summary>
        /// The count bounds IndexOfElement in the two array-element calls.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 MRGetDLLCStringArrayCount(UInt64 dll_allocated_StringArray);

        /// <summary>
        /// Returns the element's address as a UInt64 along with its length, without copying the
        /// text.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern UInt64 MRGetStringPtrFromDLLCStringArray(UInt64 dll_allocated_StringArray, Int32 IndexOfElement, out Int32 StringLength);

        /// <summary>
        /// Cdecl, unlike the StdCall MRGetStringPtrFromDLLCStringArray; client_side_size must stay
        /// within the builder's Capacity.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void MRCopyStringFromDLLCStringArray(UInt64 dll_allocated_StringArray, Int32 IndexOfElement,
            StringBuilder client_side_buffer, Int32 client_side_size);


        //////////////////////////////////
        // MRVars Models
        //////////////////////////////////
       [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsGetModelLastVersion(UInt64 idProfile, string ModelName, out UInt64 Version_ptr);

        /// <summary>
        /// Returns Int32, so the caller tests the raw number.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 MRVarsIsModelVar(UInt64 ModelID, string VarName);


        //////////////////////////////////


        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode)]
        public static extern UInt64 RV_OpenSimulationModel(string lpModelPath, out UInt64 ModelPtr);

        /// <summary>
        /// ModelPtr is the UInt64 written by RV_OpenSimulationModel or RV_CreateSimulationModel.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Model_SaveChartsOptions(UInt64 ModelPtr);

        /// <summary>
        /// The count bounds nChartPos for RV_Charts_GetChart and RV_Charts_DeleteChart.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Charts_GetCount(UInt64 ModelPtr);

        /// <summary>
        /// Writes the chart's UInt64 handle, the ChartPtr taken by the RV_Chart_ calls.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Charts_GetChart(UInt64 ModelPtr, int nChartPos, out UInt64 ChartPtr);

        /// <summary>
        /// nChartType is a plain int; the new chart's handle comes back through ChartPtr.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Charts_AddChart(UInt64 ModelPtr, int nChartType, out UInt64 ChartPtr);

        /// <summary>
        /// Takes a position, not a chart handle.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Charts_DeleteChart(UInt64 ModelPtr, int nChartPos);

        /// <summary>
        /// Takes only the model handle.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Charts_DeleteAllCharts(UInt64 ModelPtr);

        /// <summary>
        /// Operates on a chart handle rather than a model and position.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Chart_SetActive(UInt64 ChartPtr);

        /// <summary>
        /// Returns an int flag rather than bool, so no conversion happens.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Chart_IsActive(UInt64 ChartPtr);

        /// <summary>
        /// The int it returns has the type of the nChartType parameter of RV_Chart_GetTypeName and
        /// RV_Charts_AddChart.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Chart_GetType(UInt64 ChartPtr);

        /// <summary>
        /// Takes a type number, not a chart handle, and writes the name's address as a UInt64.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void RV_Chart_GetTypeName(int nChartType, out UInt64 ChartTypeNamePtr);

        /// <summary>
        /// The name comes back as a UInt64 address, not a string.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void RV_Chart_GetName(UInt64 ChartPtr, out UInt64 ChartNamePtr);

        /// <summary>
        /// ChartName is a temporary UTF-16 copy.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void RV_Chart_SetName(UInt64 ChartPtr, string ChartName);

        /// <summary>
        /// The colour is a UInt32 written through an out parameter.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Chart_GetColorBackground(UInt64 ChartPtr, out UInt32 BackgroundColor);

        /// <summary>
        /// Same UInt32 out shape as the background colour.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Chart_GetColorChartbox(UInt64 ChartPtr, out UInt32 ChartboxColor);

        /// <summary>
        /// ShowLegend is an int flag, not a bool.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Chart_GetShowLegend(UInt64 ChartPtr, out int ShowLegend);

        /// <summary>
        /// VarID is the int id that RV_GetModelVarID and RV_Selection_GetModelVarID produce.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Chart_AddVar(UInt64 ChartPtr, int VarID);

        /// <summary>
        /// Simulation is an int index.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Chart_AddSimulation(UInt64 ChartPtr, int Simulation);

        /// <summary>
        /// Adds by range name rather than by id.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Chart_AddVarRange(UInt64 ChartPtr, string RangeName);

        /// <summary>
        /// Takes a variable id, like RV_Chart_AddVar.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Chart_SetActiveVar(UInt64 ChartPtr, int VarID);

        /// <summary>
        /// Takes a simulation index.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Chart_SetActiveSimulation(UInt64 ChartPtr, int Simulation);

        /// <summary>
        /// Removes by variable id.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Chart_RemoveVar(UInt64 ChartPtr, int VarID);

        /// <summary>
        /// Removes by simulation index.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Chart_RemoveSimulation(UInt64 ChartPtr, int Simulation);

        /// <summary>
        /// Returns nothing, so the caller gets no status.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void RV_Chart_RemoveAllVars(UInt64 ChartPtr);

        /// <summary>
        /// AxisType is a plain int. The X, Y and Y2 getters below return the same kind of
        /// AxisOptionsPtr without it.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Chart_GetAxisOptions(UInt64 ChartPtr, int AxisType, out UInt64 AxisOptionsPtr);

        /// <summary>
        /// Fixed-axis form of RV_Chart_GetAxisOptions.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Chart_GetAxisXOptions(UInt64 ChartPtr, out UInt64 AxisOptionsPtr);

        /// <summary>
        /// Fixed-axis form for Y.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Chart_GetAxisYOptions(UInt64 ChartPtr, out UInt64 AxisOptionsPtr);

        /// <summary>
        /// Fixed-axis form for Y2.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Chart_GetAxisY2Options(UInt64 ChartPtr, out UInt64 AxisOptionsPtr);

        /// <summary>
        /// Writes the bar count through an int out parameter.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Chart_GetHistogramCountOfBars(UInt64 ChartPtr, out int CountOfBars);

        /// <summary>
        /// idSlider selects the slider; x comes back as a double.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Chart_GetHistogramSliderX(UInt64 ChartPtr, int idSlider, out double x);

        /// <summary>
        /// Same slider id as GetHistogramSliderX, returning p instead.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Chart_GetHistogramSliderP(UInt64 ChartPtr, int idSlider, out double p);

        /// <summary>
        /// Returns the count directly, bounding idSlider for the cumulative slider getters.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Chart_GetCumulativeSlidersCount(UInt64 ChartPtr);

        /// <summary>
        /// ProbabilityType is written as an int.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Chart_GetCumulativeSliderProbType(UInt64 ChartPtr, int idSlider, out int ProbabilityType);

        /// <summary>
        /// Reads p for one cumulative slider.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Chart_GetCumulativeSliderP(UInt64 ChartPtr, int idSlider, out double p);

        /// <summary>
        /// Reads x for one cumulative slider.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Chart_GetCumulativeSliderX(UInt64 ChartPtr, int idSlider, out double x);

        /// <summary>
        /// Four doubles come back through out parameters in left, right, top, bottom order.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Chart_GetScatterSlidersPosP(UInt64 ChartPtr, out double leftP, out double rightP, out double topP, out double bottomP);

        /// <summary>
        /// The mode is returned as an int.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Chart_GetScatterMode(UInt64 ChartPtr, out int ScatterMode);

        /// <summary>
        /// The point count is written through an int out parameter.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Chart_GetScatter_PointsCount(UInt64 ChartPtr, out int PointsCount);

        /// <summary>
        /// MiddleIsMean is an out bool, marshaled by default as a 4-byte Win32 BOOL. PercentilesP
        /// is an [Out][In] double array.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Chart_GetTrend_PercentilesP(UInt64 ChartPtr, [Out][In] double[] PercentilesP, out bool MiddleIsMean);

        /// <summary>
        /// The mode is returned as an int.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Chart_GetTornadoMode(UInt64 ChartPtr, out int Mode);

        /// <summary>
        /// The tranche count is written as an int.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Chart_GetTornadoNumberOfTranches(UInt64 ChartPtr, out int NumberOfTranches);

        /// <summary>
        /// P is written as a double.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Chart_GetTornadoCumulativePercentile(UInt64 ChartPtr, out double P);

        /// <summary>
        /// Same shape as the tornado mode getter, but for spider charts.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Chart_GetSpiderMode(UInt64 ChartPtr, out int Mode);

        /// <summary>
        /// Spider tranche count.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Chart_GetSpiderNumberOfTranches(UInt64 ChartPtr, out int NumberOfTranches);

        /// <summary>
        /// Spider percentile as a double.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Chart_GetSpiderCumulativePercentile(UInt64 ChartPtr, out double P);

        /// <summary>
        /// Takes a data range and TicksCount, and returns eight values through out parameters:
        /// three doubles for the axis ends and step, then scale_unit, Decimals and StepOrder.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Axis_CalculateScalingFactors(UInt64 AxisOptionsPtr, double DataMin, double DataMax, int TicksCount, out double axis_left, out double axis_right, out double axis_step,
                    out double scale_unit, out int Decimals, out int StepOrder);

        /// <summary>
        /// Each IsAuto call here pairs with a GetCustom or CustomRange getter for the same axis
        /// setting.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Axis_IsAutoRange(UInt64 AxisOptionsPtr);

        /// <summary>
        /// Returns the double directly rather than through an out parameter.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Double RV_Axis_CustomRange_GetMin(UInt64 AxisOptionsPtr);

        /// <summary>
        /// Returns the custom maximum directly.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Double RV_Axis_CustomRange_GetMax(UInt64 AxisOptionsPtr);

        /// <summary>
        /// Returns the custom step directly.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Double RV_Axis_CustomRange_GetStep(UInt64 AxisOptionsPtr);

        /// <summary>
        /// Auto flag for the scale factor, paired with RV_Axis_GetCustom_ScaleFactor.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Axis_IsAutoScaleFactor(UInt64 AxisOptionsPtr);

        /// <summary>
        /// Returns the custom scale factor as a double.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Double RV_Axis_GetCustom_ScaleFactor(UInt64 AxisOptionsPtr);

        /// <summary>
        /// Auto flag for decimals.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Axis_IsAutoDecimals(UInt64 AxisOptionsPtr);

        /// <summary>
        /// Custom decimals as an int.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Axis_GetCustom_Decimals(UInt64 AxisOptionsPtr);

        /// <summary>
        /// Auto flag for the title.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Axis_IsAutoTitle(UInt64 AxisOptionsPtr);

        /// <summary>
        /// The title comes back as a UInt64 address.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void RV_Axis_GetCustom_Title(UInt64 AxisOptionsPtr, out UInt64 TitlePtr);

        /// <summary>
        /// Auto flag for the angle.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Axis_IsAutoAngle(UInt64 AxisOptionsPtr);

        /// <summary>
        /// Custom angle as a double.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern double RV_Axis_GetCustom_Angle(UInt64 AxisOptionsPtr);

        /// <summary>
        /// The format type is an int.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Axis_GetCustom_FormatType(UInt64 AxisOptionsPtr);

        /// <summary>
        /// The format string comes back as a UInt64 address.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void RV_Axis_GetCustom_FormatString(UInt64 AxisOptionsPtr, out UInt64 FormatStringPtr);


        /// <summary>
        /// The count bounds Pos for RV_Chart_GetOption.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Chart_GetOptionsCount(UInt64 ChartPtr);

        /// <summary>
        /// Writes the option's handle for the RV_ChartOption_ calls.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Chart_GetOption(UInt64 ChartPtr, int Pos, out UInt64 ChartOptionPtr);

        /// <summary>
        /// The name comes back as a UInt64 address.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void RV_ChartOption_GetName(UInt64 ChartOptionPtr, out UInt64 NamePtr);

        /// <summary>
        /// Yields the OptionValuePtr that the RV_OptionValue_ calls take.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void RV_ChartOption_GetOptionValue(UInt64 ChartOptionPtr, out UInt64 OptionValuePtr);

        /// <summary>
        /// The three Is calls let a caller choose which Get call to use on the same value handle.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_OptionValue_IsDouble(UInt64 OptionValuePtr);

        /// <summary>
        /// Int test for the same handle.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_OptionValue_IsInt(UInt64 OptionValuePtr);

        /// <summary>
        /// String test for the same handle.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_OptionValue_IsString(UInt64 OptionValuePtr);

        /// <summary>
        /// Writes the double through an out parameter and returns an int status.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_OptionValue_GetDouble(UInt64 OptionValuePtr, out Double dbVal);

        /// <summary>
        /// Writes the int through an out parameter.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_OptionValue_GetInt(UInt64 OptionValuePtr, out int nVal);

        /// <summary>
        /// The string comes back as a UInt64 address.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_OptionValue_GetString(UInt64 OptionValuePtr, out UInt64 StringValPtr);

        
        /// <summary>
        /// Writes the container handle taken by the RV_SelectionsContainer_ calls.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Chart_GetSelectionsContainer(UInt64 ChartPtr, out UInt64 SelectionsContainerPtr);

        /// <summary>
        /// The count bounds SelectionPos.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_SelectionsContainer_GetCount(UInt64 SelectionsContainerPtr);

        /// <summary>
        /// Writes a SelectionPtr for the RV_Selection_ calls.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_SelectionsContainer_GetSelection(UInt64 SelectionsContainerPtr, int SelectionPos, out UInt64 SelectionPtr);

        /// <summary>
        /// Returns the active selection's handle rather than its position.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_SelectionsContainer_GetActiveSelection(UInt64 SelectionsContainerPtr, out UInt64 SelectionPtr);

        /// <summary>
        /// Returns the active selection's position as an int.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_SelectionsContainer_GetActiveSelectionPos(UInt64 SelectionsContainerPtr, out int SelectionPos);



        /// <summary>
        /// Returns the simulation id directly.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Selection_GetSimulationID(UInt64 SelectionPtr);

        /// <summary>
        /// Int flag; RV_Selection_IsVar is its sibling test.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Selection_IsRange(UInt64 SelectionPtr);

        /// <summary>
        /// Int flag, sibling of RV_Selection_IsRange.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Selection_IsVar(UInt64 SelectionPtr);

        /// <summary>
        /// Takes a SelectionPtr, even though the name lacks the Selection_ part.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_IsInput(UInt64 SelectionPtr);

        /// <summary>
        /// Int flag for the same selection handle.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Selection_IsOutput(UInt64 SelectionPtr);

        /// <summary>
        /// Returns the colour as a UInt32.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt32 RV_Selection_GetColor(UInt64 SelectionPtr);

        /// <summary>
        /// Transparency as an int.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Selection_GetTransparency(UInt64 SelectionPtr);

        /// <summary>
        /// The count bounds Pos for RV_Selection_GetOption.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Selection_OptionsCount(UInt64 SelectionPtr);

        /// <summary>
        /// Writes the selection option's handle.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Selection_GetOption(UInt64 SelectionPtr, int Pos, out UInt64 SelOptionPtr);

        /// <summary>
        /// Returns the option id as an int.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_SelectionOption_GetID(UInt64 SelOptionPtr);

        /// <summary>
        /// Yields an OptionValuePtr read by the RV_OptionValue_ calls.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void RV_SelectionOption_GetOptionValue(UInt64 SelOptionPtr, out UInt64 OptionValuePtr);

        /// <summary>
        /// Writes the model variable id used by RV_Model_GetVar.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Selection_GetModelVarID(UInt64 SelectionPtr, out int ModelVarID);

        /// <summary>
        /// Writes the model range handle for the RV_ModelRange_ calls.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Selection_GetModelRange(UInt64 SelectionPtr, out UInt64 ModelRangePtr);

        /// <summary>
        /// The name comes back as a UInt64 address.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void RV_ModelRange_GetName(UInt64 ModelRangePtr, out UInt64 RangeNamePtr);

        /// <summary>
        /// The count bounds Pos for RV_ModelRange_GetVarID.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_ModelRange_GetVarsCount(UInt64 ModelRangePtr);

        /// <summary>
        /// Writes the variable id at position Pos.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_ModelRange_GetVarID(UInt64 ModelRangePtr, int Pos, out int ModelVarID);

        /// <summary>
        /// Returns the model's variable count.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Model_GetVarsCount(UInt64 ModelPtr);

        /// <summary>
        /// RV_GetModelVar binds this same export with an identical signature under another managed
        /// name.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Model_GetVar(UInt64 ModelPtr, int ModelVarID, out UInt64 ModelVarPtr);

        /// <summary>
        /// The name comes back as a UInt64 address.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void RV_ModelVar_GetName(UInt64 ModelVarPtr, out UInt64 NamePtr);

        /// <summary>
        /// The location comes back as a UInt64 address.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void RV_ModelVar_GetLocation(UInt64 ModelVarPtr, out UInt64 LocationPtr);

        /// <summary>
        /// The range name comes back as a UInt64 address.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void RV_ModelVar_GetRangeName(UInt64 ModelVarPtr, out UInt64 RangeNamePtr);

        /// <summary>
        /// The unit name comes back as a UInt64 address.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void RV_ModelVar_GetUnitName(UInt64 ModelVarPtr, out UInt64 UnitNamePtr);

        /// <summary>
        /// The custom format string comes back as a UInt64 address.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void RV_ModelVar_GetCustomFormatString(UInt64 ModelVarPtr, out UInt64 CustomFormatStringPtr);

        /// <summary>
        /// Int flag, not bool.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_ModelVar_IsInput(UInt64 ModelVarPtr);

        /// <summary>
        /// Int flag, not bool.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_ModelVar_IsOutput(UInt64 ModelVarPtr);

        /// <summary>
        /// Returns the custom type as an int.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_ModelVar_GetCustomVarType(UInt64 ModelVarPtr);

        /// <summary>
        /// Returns the custom decimals as an int.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_ModelVar_GetCustomDecimals(UInt64 ModelVarPtr);

        /// <summary>
        /// bInput is an int flag. units, range_name, position_in_range and Category have defaults
        /// compiled into callers that omit them.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_AddModelVariable(UInt64 ModelPtr, int bInput, string name, string units= "",  string range_name = "", int position_in_range = 0, string Category = "");

        /// <summary>
        /// Looks a variable up by name and writes its int id.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_GetModelVarID(UInt64 ModelPtr, string name, out int ModelVarID);

        /// <summary>
        /// EntryPoint redirects this to the RV_Model_GetVar export, so both managed names call the
        /// same native function with the same parameters.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, EntryPoint = "RV_Model_GetVar", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_GetModelVar(UInt64 ModelPtr, int ModelVarID, out UInt64 ModelVarPtr);

        /// <summary>
        /// Takes an Int64 idVar. Another declaration takes Int32 and binds the same export. C#
        /// picks by argument type: an int such as 3 selects the Int32 one, and a long such as 3L
        /// selects this one.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_SaveVariableSample(UInt64 ModelPtr, Int64 idVar, double sample);

        /// <summary>
        /// samples_count is Int64 and must not exceed samples.Length, since only the pointer goes.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_SaveVariablesSamples(UInt64 ModelPtr, double[] samples, Int64 samples_count);

        /// <summary>
        /// max_len must not exceed the StringBuilder's Capacity. RV_GetSimErrorString hands back a
        /// UInt64 address instead of filling a buffer.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_GetSimErrorString_ToBuffer(StringBuilder buffer, int max_len);

        /// <summary>
        /// The text comes back as a UInt64 address rather than in a buffer.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void RV_GetSimErrorString(out UInt64 ErrorStringPtr);

        /// <summary>
        /// Writes the simulation count.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Model_GetSimulations(UInt64 ModelPtr, out int Simulations);

        /// <summary>
        /// Reads the sample count for one simulation index.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RV_Model_GetIteration(UInt64 ModelPtr, int Simulation, out int Samples);

        /// <summary>
        /// StdCall; returns a length for one simulation that can size the data array for
        /// RV_GetModelData.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern int RV_GetModelDataLength(UInt64 ModelPtr, int Simulation);

        /// <summary>
        /// data must hold data_length doubles. bCheckFilterAndErrors is a bool marshaled as a
        /// 4-byte BOOL. The two Int64 outs come back beside the int result.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern int RV_GetModelData(UInt64 ModelPtr, int Simulation, int VarID, double[] data, int data_length, int SamplesToRead, bool bCheckFilterAndErrors, out Int64 nFilteredNumber, out Int64 nErrorsNumber);


        /// <summary>
        /// The names go as a COM SAFEARRAY of BSTRs. data carries no length, so nVars and nSamples
        /// are the only sizes sent. The default calling convention applies.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode)]
        public static extern int SIDFile_SetVarData(string FullPath, int nVars, int nSamples,
                                                [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] string[] VarNames,
                                                string Description, string strAuthor, double []data);

        /// <summary>
        /// Each string array here is marshaled as a SAFEARRAY of BSTRs. The other overload of this
        /// export takes plain string arrays and no author, so a call with strAuthor binds here.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode)]
        public static extern int SIDFile_SetVarData_FromFileVarsEx(string SIDFilePath, int nVars, int nSamples,
                                                [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] string[] VarNames,
                                                [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] string[] FileNames,
                                                string Description, string strAuthor,
                                                [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] string[] pUnits,
                                                [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] string[] pFormats);
        /// <summary>
        /// The file name comes back as a UInt64 address.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SIDLibrary_GetXMLFileName(out UInt64 FileNamePtr);

        /// <summary>
        /// The folder comes back as a UInt64 address.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SIDLibrary_GetSIDsFolder(out UInt64 SIDsFolderPtr);

        /// <summary>
        /// The folder comes back as a UInt64 address.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SIDLibrary_GetLibraryFolder(out UInt64 LibraryFolderPtr);

        /// <summary>
        /// SeedFileName is a temporary UTF-16 copy.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SIDLibrary_ImportSIDFile(string SeedFileName);


        /// <summary>
        /// Under CharSet.Unicode, FileNames goes as an array of pointers to UTF-16 strings, so
        /// FilesCount must not exceed its Length.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int MRVarsSumFiles(int FilesCount, string[] FileNames, string Summary_FileName);

        /// <summary>
        /// result_array_size bounds the writes into result_array.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int MRVarsSumFiles_ToArray(int FilesCount, string[] FileNames, double[] result_array, int result_array_size);

        /// <summary>
        /// Takes nothing and returns nothing.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode,CallingConvention = CallingConvention.Cdecl )]
        public static extern void Test();
           
        /// <summary>
        /// StdCall, and the out count comes before the path.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
         public static extern void SIDFile_GetVarsNumber(out Int32 VarCount, string FilePath );
        

        /////////////////////


        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 MRTornadoPoints_CreateNewSession();

        /// <summary>
        /// bool is marshaled as a 4-byte BOOL. idSession is the Int32 from
        /// MRTornadoPoints_CreateNewSession.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern bool MRTornadoPoints_CloseSession(Int32 idSession);

        /// <summary>
        /// Takes three Int64 values: the variable count, the base variable's index and the sample
        /// count.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern bool MRTornadoPoints_Init(Int32 idSession, Int64 NumberOfVars, Int64 indOfBaseVar, Int64 NumberOfSamples);

        /// <summary>
        /// samples carries no length, so the export has only the sample count given to
        /// MRTornadoPoints_Init to go by.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern bool MRTornadoPoints_SetVariableSamples(Int32 idSession, Int64 idVar, double[] samples);

        /// <summary>
        /// y1, y2 and inputs_inds_sorted go as bare pointers with no lengths, and dbMedianPos comes
        /// back through an out parameter.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern bool MRTornadoPoints_CalcPlotPoints(Int32 idSession, Int64 PlotType, Int64 NumberOfTranches, double CumulativePercentile, double[] y1, double[] y2, out double dbMedianPos, Int32[] inputs_inds_sorted );

        /// <summary>
        /// Needs no profile, only a file name. count bounds the writes into samples, and
        /// count_readed reports how many were written.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern bool MRVarsGetSamples_FromFile(string strFileName, double[] samples, Int32 count, out Int32 count_readed);

        /// <summary>
        /// The count is a long, wider than the Int32 count taken by MRVarsGetSamples_FromFile.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern bool MRVarsGetSamplesCount_FromFile(string strFileName, out long count);








        //////////////////////////////////////
        // Embedded Reports
        /////////////////////////////////////
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 MRVarsModel_EmbeddedReports_GetAreasCount(UInt64 ModelID);

        /// <summary>
        /// Returns an IntPtr for the area at posArea. The area calls below each take that pointer.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr MRVarsModel_EmbeddedReports_GetArea(UInt64 ModelID, Int32 posArea);

        /// <summary>
        /// The count bounds SimulationIndex for GetAreaValues.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 MRVarsModel_EmbeddedReports_GetAreaSimulationsCount(IntPtr areaPtr);

        /// <summary>
        /// Returns a raw IntPtr; nothing converts it to a string on this side.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr MRVarsModel_EmbeddedReports_GetAreaName(IntPtr areaPtr);

        /// <summary>
        /// Also a raw IntPtr.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr MRVarsModel_EmbeddedReports_GetAreaRef(IntPtr areaPtr);

        /// <summary>
        /// Four Int32 outs in left, top, right, bottom order.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 MRVarsModel_EmbeddedReports_GetAreaRect(IntPtr areaPtr, out Int32 Left, out Int32 Top, out Int32 Right, out Int32 Bottom);

        /// <summary>
        /// Yields a ValuesPtr for one simulation.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr MRVarsModel_EmbeddedReports_GetAreaValues(IntPtr areaPtr, Int32 SimulationIndex);

        /// <summary>
        /// Takes an IntPtr, the same type returned by the area name and reference getters.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern void MRFreeDLL_CPP_String_ByPSTR(IntPtr dll_string);

        /// <summary>
        /// Eight outs: Row, Col and TypeOfValue, dbValue, two raw string pointers and two UInt32
        /// colours.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 MRVarsModel_EmbeddedReports_GetAreaValueOptions(IntPtr ValuePtr, out Int32 Row, out Int32 Col, out Int32 TypeOfValue, out double dbValue,
                                                                out IntPtr pStrValue, out IntPtr pNumberFormat, out System.UInt32 TextClr, out System.UInt32 BkClr);

        /// <summary>
        /// Yields a BordersPtr for the border calls.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr MRVarsModel_EmbeddedReports_GetAreaValueBorders(IntPtr ValuePtr);

        /// <summary>
        /// The font name comes back as a raw IntPtr, and the style flags as Int32s.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 MRVarsModel_EmbeddedReports_GetAreaValueFont(IntPtr ValuePtr, out IntPtr pstrFontName, out Int32 FontSize, out Int32 Bold, out Int32 Italic, out Int32 Underline, out Int32 StrikeOut);

        /////////////////////////////////////////////
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 MRVarsModel_EmbeddedReports_GetAreaValueBordersCount(IntPtr BordersPtr);

        /// <summary>
        /// nPos is bounded by MRVarsModel_EmbeddedReports_GetAreaValueBordersCount.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr MRVarsModel_EmbeddedReports_GetAreaValueBorder(IntPtr BordersPtr, Int32 nPos);

        /// <summary>
        /// Color is a uint, and the other three values are Int32 outs.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 MRVarsModel_EmbeddedReports_GetAreaValueBorderOptions(IntPtr BorderPtr, out Int32 Index, out Int32 LineStyle, out Int32 Weight, out uint Color);

        ///////////////////////////////////////////////
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 MRVarsModel_EmbeddedReports_GetAreaValuesCount(IntPtr ValuesPtr);

        /// <summary>
        /// ValueIndex is bounded by MRVarsModel_EmbeddedReports_GetAreaValuesCount.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr MRVarsModel_EmbeddedReports_GetAreaValue(IntPtr ValuesPtr, Int32 ValueIndex);
        


        




        /// <summary>
        /// Returns a status byte and writes the parsed double through dbval.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte str_is_number_LIBCore(string str, out double dbval);



        /// <summary>
        /// Uses the default calling convention, Winapi. [In][Out] on blittable arrays keeps them
        /// pinned both ways, so the export's writes appear in the caller's arrays.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode)]
        public static extern byte LantarioNormal_Core(out double rc,
                       double mu,
                       double sigma,
                       ref double U,
                       [In][Out] Int32[] pBoundsMode = null,
                       [In][Out] double[] pMin = null,
                       [In][Out] double[] pMax = null,
                       [In][Out] double[] pShiftValue = null,
                       Int32 idTwister = -1,
                       byte[] error_bufer = null);



        /// <summary>
        /// Passes a 64-bit integer by value with the default calling convention.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode)]
        public static extern Int32 CYVATRA_SetOfflineActivationKey(Int64 ActivationKey);


        /// <summary>
        /// The flag comes back as an int through an out parameter.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode)]
        public static extern int ExtractDSNFiles_Core(out int bNewFilesAdded);


        /// <summary>
        /// Returns an Int32 flag and takes no arguments.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 SIM_StopControl_IsUsed();

        /// <summary>
        /// Takes an Int32 simulation id.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SIM_StopControl_Reset(Int32 idSimul);

        /// <summary>
        /// The converted result comes back as a raw IntPtr.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ConvertDistribToObject_LIBCore(string strFormula, out IntPtr ptrConvertedFormula);

        /// <summary>
        /// Writes the same ModelPtr type that RV_OpenSimulationModel gives.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 RV_CreateSimulationModel(string ModelName, out UInt64 ModelPtr);

        /// <summary>
        /// Returns nothing, so no status reaches the caller.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void RV_OpenSimulationData(UInt64 ModelPtr);

        /// <summary>
        /// Takes the same ModelPtr as RV_OpenSimulationData.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void RV_CloseSimulationData(UInt64 ModelPtr);

        /// <summary>
        /// Samples and Simulations are plain Int32 values.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 RV_SetSimulationOptions(UInt64 ModelPtr, Int32 Samples, Int32 Simulations);

        /// <summary>
        /// Takes no model handle; bForce is an Int32 flag.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 RV_SetForceFirstSimulationContext(Int32 bForce);

        /// <summary>
        /// outputRef is a temporary UTF-16 copy.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 RV_BuildEsaChartTemplate(UInt64 ModelPtr, string outputRef);

        /// <summary>
        /// Names goes as an array of UTF-16 string pointers, and Count must not exceed its Length.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 RV_SetSimulationNames(UInt64 ModelPtr, [In][Out] string[] Names, Int32 Count);

        /// <summary>
        /// simulations_seeds is a UInt32 array marked [In][Out].
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 RV_SetSimulationOptionsAndSeeds(UInt64 ModelPtr, Int32 Samples, Int32 Simulations, Int32 bUseFixedSeed, Int32 SeedMode, [In][Out]  UInt32[] simulations_seeds);

        /// <summary>
        /// Only the ModelPtr value ties these run calls together on this side; any order they need
        /// is kept by the native library.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 RV_RunSimulationModel(UInt64 ModelPtr);

        /// <summary>
        /// Takes the model handle alone.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 RV_StartSimulation(UInt64 ModelPtr);

        /// <summary>
        /// Takes the model handle alone.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 RV_StartSample(UInt64 ModelPtr);

        /// <summary>
        /// Int32 overload of RV_SaveVariableSample; an int argument binds here in preference to the
        /// Int64 form.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 RV_SaveVariableSample(UInt64 ModelPtr, Int32 idVar, double sample);

        /// <summary>
        /// Takes the model handle alone.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 RV_EndSample(UInt64 ModelPtr);

        /// <summary>
        /// Uses the same ModelPtr as RV_EndSample, without the RV_ prefix.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 EndSample_UsingStopControl(UInt64 ModelPtr);

        /// <summary>
        /// Takes the model handle alone.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 RV_EndSimulation(UInt64 ModelPtr);

        /// <summary>
        /// Takes the model handle alone.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 RV_EndSimulationModel(UInt64 ModelPtr);

        /// <summary>
        /// lpstrFilePath is a temporary UTF-16 copy.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 RV_Model_SaveSimulationResultsToFile(UInt64 ModelPtr, string lpstrFilePath);

        /// <summary>
        /// Takes two paths and no model handle.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 RV_Model_SaveSimulationResultsToFileEx(string lpstrDMRFilePath, string lpstrVMRSFilePath);

        /// <summary>
        /// Returns a raw IntPtr rather than a string.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr RV_Model_GetPathOfTemporarySimulationResultsFile(UInt64 ModelPtr);

        /// <summary>
        /// Returns nothing; the caller's ModelPtr variable keeps its value.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void RV_CloseSimulationModel(UInt64 ModelPtr);

        /// <summary>
        /// Passes the address of the caller's UInt64, so the export can read and overwrite that
        /// variable.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void RV_CloseSimulationModel_Safe(ref UInt64 ModelPtr);

        /// <summary>
        /// StdCall; the three strings are temporary copies.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 RV_Model_ExportToSID(UInt64 ModelPtr, string SIDFilePath, string ShortDescription, string Author);

        /// <summary>
        /// Adds an Int32 simulation id to RV_Model_ExportToSID.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 RV_Model_ExportToSIDEx(UInt64 ModelPtr, string SIDFilePath, string ShortDescription, string Author, Int32 idSimul);


        /// <summary>
        /// Takes no arguments.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void RV_Free();

        /// <summary>
        /// bClosePFD_File defaults to 1, compiled into callers that omit it.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 FlushLastPFD_Iteration(Int32 bClosePFD_File = 1);


        /// <summary>
        /// Takes an IntPtr with the default calling convention.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode)]
        public static extern void MRFreeDLL_C_DblArray_ByIntPtr(IntPtr dll_allocated_array);

        /// <summary>
        /// LantarioSID_DeleteCache is a separate entry point from this one.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode)]
        public static extern void LantarioSID_ClearCache();

        /// <summary>
        /// This is separate from LantarioSID_ClearCache.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode)]
        public static extern void LantarioSID_DeleteCache();

        /// <summary>
        /// strCell is a temporary UTF-16 copy.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode)]
        public static extern void OnEndCellEdit_LIBCore(string strCell);

        /// <summary>
        /// bEnable is an Int32 flag.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void RV_EnableRegistrySignals(Int32 bEnable);

        /// <summary>
        /// StdCall, and returns nothing.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern void SIDLibrary_SetLibraryFolder(string Folder);

        /// <summary>
        /// Returns a raw IntPtr that is not converted to a string here.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr CYVATRA_SetAppDataFolder(string Folder);

        /// <summary>
        /// Returns a raw IntPtr.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr CYVATRA_SetSimulationFolder(string Folder);

        /// <summary>
        /// Returns a raw IntPtr.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr CYVATRA_SetFolder_UserDocs(string Folder);

        /// <summary>
        /// Returns an Int32 rather than a pointer, unlike the folder setters before it.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 CYVATRA_SetFileDNSFolder(string strDNSFolder);

        /// <summary>
        /// Returns the folder as a raw IntPtr.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr CYVATRA_GetSimulationFolder();



        /// <summary>
        /// bUseNormalSize defaults to 0.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CYVATRA_CopyNativeClipboardData_ToFile(string FolderName, string pszFileName, Int32 bUseNormalSize = 0);


        /// <summary>
        /// Returns nothing.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void RV_SetChartOptionFile(string ChartOptionsFile);

        /// <summary>
        /// Returns nothing.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void RV_SetEmbeddedReportsOptionsFile(string EmbeddedReportsOptionsFile);


        

        /// <summary>
        /// byte return: a one-byte flag that the marshaler does not convert.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern byte RV_SimulOptions_LoadFromWorkbook();

        /// <summary>
        /// Getters here return plain values with no handles.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 RV_SimulOptions_GetSimulations();

        /// <summary>
        /// Returns the sample count.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 RV_SimulOptions_GetSamples();

        /// <summary>
        /// The flag comes back as a byte.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern byte RV_SimulOptions_GetFixedSeed();

        /// <summary>
        /// Returns an Int32 type value.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 RV_SimulOptions_GetMultiplySeedsType();

        /// <summary>
        /// The flag comes back as a byte.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern byte RV_SimulOptions_GetUseGotoSample();

        /// <summary>
        /// The flag comes back as a byte.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern byte RV_SimulOptions_GetRefreshExcel();

        /// <summary>
        /// Returns the rate as an Int32.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 RV_SimulOptions_GetRefreshRate();

        /// <summary>
        /// The flag comes back as a byte.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern byte RV_SimulOptions_GetStopOnOutputError();

        /// <summary>
        /// The flag comes back as a byte.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern byte RV_SimulOptions_GetShowResultsAtEnd();

        /// <summary>
        /// Returns an Int32.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 RV_SimulOptions_GetCheckPrecisionAfter();

        /// <summary>
        /// The count bounds SimulIndex for RV_SimulOptions_GetSimulationName.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 RV_SimulOptions_GetSimulationNamesCount();

        /// <summary>
        /// Returns a raw IntPtr name.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr RV_SimulOptions_GetSimulationName(Int32 SimulIndex);

        /// <summary>
        /// The count bounds SeedIndex.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 RV_SimulOptions_GetSeedsCount();

        /// <summary>
        /// The seed returns as a uint.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern uint RV_SimulOptions_GetSeed(Int32 SeedIndex);

        /// <summary>
        /// Returns a byte flag.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern byte RV_SimulOptions_SaveToWorkbook();

        /// <summary>
        /// Takes a count by value.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern void RV_SimulOptions_SetSimulations(Int32 SimulationsCount);

        /// <summary>
        /// Takes a count by value.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern void RV_SimulOptions_SetSamples(Int32 SamplesCount);

        /// <summary>
        /// Takes a byte flag.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern void RV_SimulOptions_SetFixedSeed(byte UseFixedSeed);

        /// <summary>
        /// Takes an Int32 type value.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern void RV_SimulOptions_SetMultiplySeedsType(Int32 MultiplySeedsType);

        /// <summary>
        /// Takes a byte flag.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern void RV_SimulOptions_SetUseGotoSample(byte UseGotoSample);

        /// <summary>
        /// Takes a byte flag.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern void RV_SimulOptions_SetRefreshExcel(byte RefreshExcel);

        /// <summary>
        /// Takes the rate by value.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern void RV_SimulOptions_SetRefreshRate(Int32 RefreshRate);

        /// <summary>
        /// Takes a byte flag.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern void RV_SimulOptions_SetStopOnOutputError(byte StopOnOutputError);

        /// <summary>
        /// Takes a byte flag.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern void RV_SimulOptions_SetShowResultsAtEnd(byte ShowResultsAtEnd);

        /// <summary>
        /// Takes a sample count.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern void RV_SimulOptions_SetCheckPrecisionAfter(Int32 SamplesToCheck);

        /// <summary>
        /// Takes a count by value.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern void RV_SimulOptions_SetSimulationNamesCount(Int32 SimulNamesCount);

        /// <summary>
        /// Names goes as UTF-16 string pointers, and SimulNamesCount must not exceed its Length.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern void RV_SimulOptions_SetSimulationNames(string[] Names, Int32 SimulNamesCount);

        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern void RV_SimulOptions_SetSeedsCount(Int32 SeedsCount);

        /// <summary>
        /// SeedsCount must not exceed Seeds.Length.
        /// </summary>
        [DllImport(CyvaTra.g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern void RV_SimulOptions_SetSeeds(uint[] Seeds, Int32 SeedsCount);



        /// <summary>
        /// With CharSet.Unicode both strings go as UTF-16; the _A suffix in the export name does
        /// not change marshaling.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, SetLastError = false)]
        public static extern Int32 CYVATRA_DecodeBase64_To_TempFile_A(string data, string OutputFileName);

        /// <summary>
        /// Same parameters as the _A form, with the same UTF-16 marshaling.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, SetLastError = false)]
        public static extern Int32 CYVATRA_DecodeBase64_To_TempFile_W(string data, string OutputFileName);

        /// <summary>
        /// Same shape as the temp-file form, under another export.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, SetLastError = false)]
        public static extern Int32 CYVATRA_DecodeBase64_To_File_W(string data, string OutputFileName);

        /// <summary>
        /// Returns a raw IntPtr, and FilePath goes as UTF-16.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, SetLastError = false)]
        public static extern IntPtr CYVATRA_EncodeBase64_From_File_A(string FilePath);

        /// <summary>
        /// Returns a raw IntPtr.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, SetLastError = false)]
        public static extern IntPtr CYVATRA_EncodeBase64_From_File_W(string FilePath);


        /// <summary>
        /// pData is an opaque IntPtr supplied by the caller.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 CYVATRA_DecodeBase64_To_StdVector(string data, IntPtr pData);

        /// <summary>
        /// Each array created here is released with CYVATRA_DeleteStatisticsRangesArray.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr CYVATRA_CreateStatisticsRangesArray();

        /// <summary>
        /// This releases an array created by CYVATRA_CreateStatisticsRangesArray.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern void CYVATRA_DeleteStatisticsRangesArray(IntPtr StatisticsRanges);

        /// <summary>
        /// StatisticsRanges is the IntPtr from CYVATRA_CreateStatisticsRangesArray.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern byte CYVATRA_ReadStatisticsRangesArray_From_File(IntPtr StatisticsRanges, string FilePath);

        /// <summary>
        /// The count bounds Index in the options and delete calls.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 CYVATRA_ReadStatisticsRangesCount(IntPtr StatisticsRanges);

        /// <summary>
        /// Name and reference come back as raw IntPtrs.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern byte CYVATRA_ReadStatisticsRangeOptions(IntPtr StatisticsRanges, Int32 Index, out IntPtr ptrName, out IntPtr ptrRef);

        /// <summary>
        /// Name and Ref are temporary UTF-16 copies.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern byte CYVATRA_AddStatisticsRange(IntPtr StatisticsRanges, string Name, string Ref);

        /// <summary>
        /// Index ranges up to CYVATRA_ReadStatisticsRangesCount.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern byte CYVATRA_DeleteStatisticsRange(IntPtr StatisticsRanges, Int32 Index);

        /// <summary>
        /// Returns a byte flag.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern byte CYVATRA_SaveStatisticsRangesArray_To_File(IntPtr StatisticsRanges, string FilePath);


        /// <summary>
        /// The names come back as a UInt64 address.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode)]
        public static extern Int32 SIDFile_GetVarNames(out UInt64 NamesPtr, string FullPath);

        /// <summary>
        /// The count is written through an out Int32.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode)]
        public static extern Int32 SIDFile_GetSamplesNumber(out Int32 Samples, string FullPath);

        /// <summary>
        /// buffer_length bounds the writes into buffer.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode)]
        public static extern Int32 SIDFile_GetVarData(
        double[] buffer,
        Int32 buffer_length,
        string FullPath);

        /// <summary>
        /// The units come back as a UInt64 address.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode)]
        public static extern Int32 SIDFile_GetVarUnits(out UInt64 UnitsPtr, string FullPath);

        /// <summary>
        /// The formats come back as a UInt64 address.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode)]
        public static extern Int32 SIDFile_GetVarFormats(out UInt64 FormatsPtr, string FullPath);

        /// <summary>
        /// The author comes back as a raw IntPtr.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode)]
        public static extern Int32 SIDFile_GetAuthor(out IntPtr AuthorPtr, string FullPath);

        /// <summary>
        /// The date text comes back as a raw IntPtr.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode)]
        public static extern Int32 SIDFile_GetDate(out IntPtr DateStringPtr, string FullPath);


        /// <summary>
        /// The names go as a C array of BSTRs. With six parameters, this overload binds only to
        /// calls without strAuthor.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode)]
        public static extern Int32 SIDFile_SetVarData(string FullPath, Int32 nVars, Int32 nSamples,
                                                [In, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.BStr)] string[] VarNames,
                                                string Description, [In, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] data);

        /// <summary>
        /// Both string arrays go as C arrays of BSTRs.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode)]
        public static extern Int32 SIDFile_SetVarData_FromFileVars(string SIDFilePath, Int32 nVars, Int32 nSamples,
                                                        [In, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.BStr)] string[] VarNames,
                                                        [In, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.BStr)] string[] FileNames,
                                                        string Description);

        /// <summary>
        /// Plain string arrays marshal as UTF-16 pointers. This eight-parameter overload has no
        /// author.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode)]
        public static extern Int32 SIDFile_SetVarData_FromFileVarsEx(string SIDFilePath, Int32 nVars, Int32 nSamples,
                                                        string[] VarNames,
                                                        string[] FileNames,
                                                        string Description,
                                                        string[] pUnits,
                                                        string[] pFormats);


        /// <summary>
        /// Each array created here is released with CYVATRA_Delete_Double_CArray.
        /// </summary>
        [DllImport(g_CoreDLL)]
        public static extern IntPtr CYVATRA_Create_Double_CArray();

        /// <summary>
        /// This releases an array from CYVATRA_Create_Double_CArray.
        /// </summary>
        [DllImport(g_CoreDLL)]
        public static extern void CYVATRA_Delete_Double_CArray(IntPtr arr);

        /// <summary>
        /// Each array created here is released with CYVATRA_Delete_CStringW_CArray.
        /// </summary>
        [DllImport(g_CoreDLL)]
        public static extern IntPtr CYVATRA_Create_CStringW_CArray();

        /// <summary>
        /// This releases an array from CYVATRA_Create_CStringW_CArray.
        /// </summary>
        [DllImport(g_CoreDLL)]
        public static extern void CYVATRA_Delete_CStringW_CArray(IntPtr arr);

        /// <summary>
        /// Each array created here is released with CYVATRA_Delete_CStringA_CArray.
        /// </summary>
        [DllImport(g_CoreDLL)]
        public static extern IntPtr CYVATRA_Create_CStringA_CArray();

        /// <summary>
        /// This releases an array from CYVATRA_Create_CStringA_CArray.
        /// </summary>
        [DllImport(g_CoreDLL)]
        public static extern void CYVATRA_Delete_CStringA_CArray(IntPtr arr);

        /// <summary>
        /// IndexOfElement ranges up to CYVATRA_Double_CArray_GetSize.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode)]
        public static extern Int32 CYVATRA_GetDoubleFrom_CArray(IntPtr arr, Int32 IndexOfElement, out double Result);

        /// <summary>
        /// Returns the element's address and writes its length, without copying the text.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode)]
        public static extern IntPtr CYVATRA_GetStringPtrFrom_CStringW_CArray(IntPtr arr, Int32 IndexOfElement, out Int32 StringLength);

        /// <summary>
        /// CharSet.Ansi applies to this call's string handling.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Ansi)]
        public static extern IntPtr CYVATRA_GetStringPtrFrom_CStringA_CArray(IntPtr arr, Int32 IndexOfElement, out Int32 StringLength);

        /// <summary>
        /// Passes a double by value.
        /// </summary>
        [DllImport(g_CoreDLL)]
        public static extern void CYVATRA_SetDoubleTo_CArray(IntPtr arr, Int32 IndexOfElement, double val);

        /// <summary>
        /// str is a temporary UTF-16 copy.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode)]
        public static extern void CYVATRA_SetStringTo_CStringW_CArray(IntPtr arr, Int32 IndexOfElement, string str);

        /// <summary>
        /// str is converted to the ANSI code page; characters outside it cannot round-trip.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Ansi)]
        public static extern void CYVATRA_SetStringTo_CStringA_CArray(IntPtr arr, Int32 IndexOfElement, string str);

        /// <summary>
        /// Appends one double by value.
        /// </summary>
        [DllImport(g_CoreDLL)]
        public static extern void CYVATRA_AddtDoubleTo_CArray(IntPtr arr, double val);

        /// <summary>
        /// Appends a UTF-16 string.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode)]
        public static extern void CYVATRA_AddStringTo_CStringW_CArray(IntPtr arr, string str);

        /// <summary>
        /// Appends an ANSI-converted string.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Ansi)]
        public static extern void CYVATRA_AddStringTo_CStringA_CArray(IntPtr arr, string str);

        /// <summary>
        /// Its size bounds IndexOfElement for CYVATRA_GetDoubleFrom_CArray.
        /// </summary>
        [DllImport(g_CoreDLL)]
        public static extern Int32 CYVATRA_Double_CArray_GetSize(IntPtr arr);

        /// <summary>
        /// Gives the size of a CStringW array.
        /// </summary>
        [DllImport(g_CoreDLL)]
        public static extern Int32 CYVATRA_Double_CStringW_GetSize(IntPtr arr);

        /// <summary>
        /// Gives the size of a CStringA array.
        /// </summary>
        [DllImport(g_CoreDLL)]
        public static extern Int32 CYVATRA_Double_CStringA_GetSize(IntPtr arr);


        /// <summary>
        /// Both parameters are plain IntPtrs, so the compiler accepts any pointer; nothing checks
        /// which kind of array is passed.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode)]
        public static extern Int32 CyvaTra_GetListDSNFiles(IntPtr ptrListFileNames, IntPtr ptrListFileData);

        /// <summary>
        /// Same two IntPtr parameters as CyvaTra_GetListDSNFiles.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode)]
        public static extern Int32 CyvaTra_SaveListDSNFilesToWorkbook(IntPtr ptrListFileNames, IntPtr ptrListFileData);

        /// <summary>
        /// strNewFolder is a temporary UTF-16 copy.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode)]
        public static extern Int32 CYVATRA_SetFolder_TemporarySimulations(string strNewFolder);

        /// <summary>
        /// Returns an Int32.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode)]
        public static extern Int32 CYVATRA_SetFolder_TemporaryDSNFiles(string strNewFolder);

        /// <summary>
        /// Returns an Int32.
        /// </summary>
        [DllImport(g_CoreDLL, CharSet = CharSet.Unicode)]
        public static extern Int32 CYVATRA_SetFolder_Library(string strNewFolder);
    }
}
