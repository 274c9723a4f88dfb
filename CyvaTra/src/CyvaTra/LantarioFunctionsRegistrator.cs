/*
 * Adds spreadsheet custom functions to a DevExpress workbook's global custom-function collection
 * and removes them again. Each given Type is turned into one instance through reflection, and
 * entries are matched by that instance's Name. The parameterless overloads and the description
 * loader walk the static m_allFunctions array, while the other overloads take a type or an array
 * from the caller. Function and argument descriptions come from the native
 * ModelRisk_CoreForLIB.dll in a fixed sequence: look up an ID by type name, prepare that ID, then
 * read the per-index cache getters. Registering descriptions does not register functions; these
 * are separate calls.
 */
using CyvaTra;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Static helper that adds Lantario custom functions to a DevExpress workbook's global function
    /// collection, removes them again, and loads their descriptions from ModelRisk_CoreForLIB.dll.
    /// m_allFunctions is the default set for the parameterless overloads. Every listed type must
    /// have a public parameterless constructor and implement ICustomFunction.
    /// </summary>
    public static class LantarioFunctionsRegistrator
    {
        /// <summary>
        /// Maps a function name to a native description ID. Because of CharSet.Unicode, the string
        /// crosses the boundary as a null-terminated UTF-16 string. RegisterFunctionsDescriptions
        /// passes the CLR type name and treats only results above zero as found. Zero or a negative
        /// value therefore means the function is skipped and gets no description at all.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "CYVATRA_GetLantarioFnc_Description_ID", CharSet = CharSet.Unicode)]
        public static extern int CYVATRA_GetLantarioFnc_Description_ID(string FName);

        /// <summary>
        /// Takes an ID returned by the lookup above. In RegisterFunctionsDescriptions it is called
        /// once per function that has a positive ID, and always before the description, count and
        /// per-parameter getters are read for that function. The reads for one function therefore
        /// follow the prepare step for that same ID, and the next type's prepare call comes only
        /// after they finish.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "CYVATRA_PrepareLantarioFnc_Description_ByID", CharSet = CharSet.Unicode)]
        public static extern void CYVATRA_PrepareLantarioFnc_Description_ByID(int idFnc);


        // IntPtr = char*
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "CYVATRA_GetFunctionDescriptionCache", CharSet = CharSet.Unicode)]
        public static extern IntPtr CYVATRA_GetFunctionDescriptionCache();

        // IntPtr = char**
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "CYVATRA_GetFunctionParamsNamesCache", CharSet = CharSet.Unicode)]
        public static extern IntPtr CYVATRA_GetFunctionParamsNamesCache();

        // IntPtr = char**
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "CYVATRA_GetFunctionParamsDescriptionsCache", CharSet = CharSet.Unicode)]
        public static extern IntPtr CYVATRA_GetFunctionParamsDescriptionsCache();


        /// <summary>
        /// Gives the number of parameter entries read for the current function.
        /// RegisterFunctionsDescriptions uses it as the exclusive upper bound of the index passed
        /// to the two per-parameter getters. Unlike the earlier imports, which use the platform
        /// default calling convention, this import and the next two declare Cdecl. The native
        /// exports must use that same convention or the call stack is not balanced on return.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "CYVATRA_GetFunctionParamNameCount_FromCache", CharSet = CharSet.Unicode, 
            CallingConvention = CallingConvention.Cdecl)]
        public static extern int CYVATRA_GetFunctionParamNameCount_FromCache();

        /// <summary>
        /// Returns a pointer to a UTF-16 parameter name at a zero-based index. The pointer is only
        /// read by Marshal.PtrToStringUni, which copies the characters into a new managed string.
        /// This class never frees the pointer, so the memory stays under the native library's
        /// control.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "CYVATRA_GetFunctionParamName_FromCache", CharSet = CharSet.Unicode, 
            CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr CYVATRA_GetFunctionParamName_FromCache(int Param);

        /// <summary>
        /// Same contract as the name getter, but for the parameter's description text. The loop
        /// passes the same index to both getters, and that shared index is what pairs each name
        /// with its description in one argument entry.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "CYVATRA_GetFunctionParamDescription_FromCache", CharSet = CharSet.Unicode, 
            CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr CYVATRA_GetFunctionParamDescription_FromCache(int Param);

        /// <summary>
        /// Registers the set of Lantario Functions and currently builds in CyvaTra as Custom Functions against the 
        /// DevExpress workbook object.
        /// </summary>
        /// <remarks>
        /// Registers all currently implemented Lantario functions.  Functions that already exist in the workbook
        /// are left as they are
        /// </remarks>
        /// <param name="workbook">Reference to DevExpress SpreadSheet document workbook to register functions against</param>
        public static void RegisterFunctions(ref global::DevExpress.Spreadsheet.IWorkbook workbook)
        {

            // These are custom functions that are extensions of the Devexpress function class.  All functions in this DLL
            // are inherited in a similar manner
            foreach (Type t in m_allFunctions)
            {
                // Activator.CreateInstance needs a public parameterless constructor, and a type
                // without one throws here. No try block surrounds this loop. That exception, or
                // the cast failure on the next line for a type that is not an ICustomFunction,
                // leaves the method at once. Types earlier in m_allFunctions stay registered and
                // later ones are never reached.
                object o = Activator.CreateInstance(t);
                // The instance exists only so its Name can be read, because the collection is
                // checked by name. A name that is already present is left as it is, whether it
                // came from an earlier call, an earlier entry in the array or some other source.
                // Calling this method a second time therefore adds nothing.
                if (!(workbook.Functions.GlobalCustomFunctions.Contains(((global::DevExpress.Spreadsheet.Functions.IFunction)((global::DevExpress.Spreadsheet.Functions.ICustomFunction)o)).Name)))
                {
                    // Only this freshly created instance is added, and the workbook's collection
                    // holds it from here on. This class keeps no reference to it; the
                    // unregistration methods build new instances of the type instead.
                    workbook.Functions.GlobalCustomFunctions.Add((global::DevExpress.Spreadsheet.Functions.ICustomFunction)o);
                }
            }
        }


        /// <summary>
        /// Registers the specified set of function types against the DevExpress workbook object
        /// </summary>
        /// <param name="workbook">Reference to the DevExpress SpreadSheet document workbook</param>
        /// <param name="functions">Vector of DevExpress ICustomFunction implementing types to be registered</param>
        public static void RegisterFunctions(ref global::DevExpress.Spreadsheet.IWorkbook workbook, Type[] functions)
        {

            // These are custom functions that are extensions of the Devexpress function class.  All functions in this DLL
            // are inherited in a similar manner
            foreach (Type t in functions)
            {
                // Works like the parameterless overload but walks the caller's array in its given
                // order. An empty array does nothing, and a null array throws when foreach asks
                // for its enumerator. There is no try block, so a type lacking a public
                // parameterless constructor or not implementing ICustomFunction throws out of the
                // method. Types processed before it stay registered.
                object o = Activator.CreateInstance(t);
                // The check is by name. If two types in the array report the same Name, only the
                // first one reached is added and the others are skipped without notice.
                if (!(workbook.Functions.GlobalCustomFunctions.Contains(((global::DevExpress.Spreadsheet.Functions.IFunction)((global::DevExpress.Spreadsheet.Functions.ICustomFunction)o)).Name)))
                    workbook.Functions.GlobalCustomFunctions.Add((global::DevExpress.Spreadsheet.Functions.ICustomFunction)o);
            }
        }

        /// <summary>
        /// Registers the specified IFunction implmenting type against the DevExpress workbook object
        /// </summary>
        /// <param name="workbook">Reference to the DevExpress SpreadSheet document workbook</param>
        /// <param name="t">Type to be implemented for DevExpress IFunction as a custom function</param>
        public static bool RegisterFunction(ref global::DevExpress.Spreadsheet.IWorkbook workbook, Type t)
        {
            // The whole create, check and add sequence sits inside this try. Any failure becomes a
            // false result instead of an exception: a missing parameterless constructor, a type
            // that is not an ICustomFunction, or a null type.
            try
            {
                // The instance is created before the check because the function's Name is only
                // available from an instance, not from the Type.
                object o = Activator.CreateInstance(t);
                // When a function with this Name is already present, nothing is added, yet the
                // method still reaches the final return and reports true. True therefore means no
                // exception occurred, not that a new function was added.
                if (!(workbook.Functions.GlobalCustomFunctions.Contains(((global::DevExpress.Spreadsheet.Functions.IFunction)((global::DevExpress.Spreadsheet.Functions.ICustomFunction)o)).Name)))
                    workbook.Functions.GlobalCustomFunctions.Add((global::DevExpress.Spreadsheet.Functions.ICustomFunction)o);
            }
            catch
            {
                // Every exception type is swallowed here, so the caller learns only that
                // registration failed, not why it failed.
                return false;
            }
            // Reached both when the function was added and when its name was already registered.
            return true;
        }




        /// <summary>
        /// Unregisters all functions within m_allFunctions from the workbook
        /// </summary>
        /// <param name="workbook">Reference to DevExpress SpreadSheet document workbook to unregister functions against</param>
        /// <returns>True/false depending on whether or not the unregistration succeeded</returns>
        public static bool UnregisterFunctions(ref global::DevExpress.Spreadsheet.IWorkbook workbook)
        {
            // These are custom functions that are extensions of the Devexpress function class.  All functions in this DLL
            // are inherited in a similar manner

            try
            {
                // The try block encloses the whole loop, so the first type that fails to
                // instantiate or cast stops the walk. Functions removed before that type stay
                // removed, the rest stay registered, and the method returns false. Types whose
                // names are simply absent do not count as failures.
                foreach (Type t in m_allFunctions)
                {
                    // A new instance is built only to read its Name. It is a different object from
                    // the one the registration methods added.
                    object o = Activator.CreateInstance(t);
                    // Names that are not present are skipped, so unregistering functions that were
                    // never registered, or running this twice, raises no error on that account.
                    // Remove is given the new instance rather than the stored one, and the
                    // DevExpress collection decides whether that matches the stored entry.
                    if (workbook.Functions.GlobalCustomFunctions.Contains(((global::DevExpress.Spreadsheet.Functions.IFunction)((global::DevExpress.Spreadsheet.Functions.ICustomFunction)o)).Name))
                        workbook.Functions.GlobalCustomFunctions.Remove((global::DevExpress.Spreadsheet.Functions.ICustomFunction)o);
                }
            }
            catch
            {
                // Any exception from creating, casting or removing ends here as false, with no
                // detail kept.
                return false;
            }
            // True means the walk finished without an exception. It says nothing about how many
            // functions were actually found and removed.
            return true;
        }





        /// <summary>
        /// Unregisters the IFunction supported type off the specified DevExpress workbook object
        /// </summary>
        /// <param name="workbook">Reference to DevExpress.Spreadwork.Workbook that is to be used for function deregistration</param>
        /// <param name="t">Type to deregister against the DevExpress workbook object</param>
        /// <returns>True/false depending on function success</returns>
        public static bool UnregisterFunction(ref global::DevExpress.Spreadsheet.IWorkbook workbook, Type t)
        {
            // Single-type counterpart of the unregistration loop. As in RegisterFunction, every
            // failure is caught and reported only as false.
            try
            {
                // A null type, or a type without a public parameterless constructor, throws here
                // and is caught below. A type that is not an ICustomFunction fails at the cast on
                // the next line.
                object o = Activator.CreateInstance(t);
                // The presence check is by Name, not by type, so it also succeeds when the
                // function registered under that Name was created from a different type.
                if (workbook.Functions.GlobalCustomFunctions.Contains(((global::DevExpress.Spreadsheet.Functions.IFunction)((global::DevExpress.Spreadsheet.Functions.ICustomFunction)o)).Name))
                {
                    // Removal is attempted only after the name check succeeds. An absent name goes
                    // straight to the true result below.
                    workbook.Functions.GlobalCustomFunctions.Remove((global::DevExpress.Spreadsheet.Functions.ICustomFunction)o);
                }
            }
            catch
            {
                // Swallows every exception type, as the registration counterpart does.
                return false;
            }
            // True both after a removal and when the name was not registered at all.
            return true;
        }

       


        /// <summary>
        /// Unregisters the specified set of Lantario function types from the specified workbook object.
        /// </summary>
        /// <param name="workbook">Reference to DevExpress Spreadsheet document to deregister functions against</param>
        /// <param name="functions">All functions to deregister against the spreadsheet workbook</param>
        /// <returns>Always false</returns>
        public static bool UnregisterFunctions(ref global::DevExpress.Spreadsheet.IWorkbook workbook, Type[] functions)
        {
            // These are custom functions that are extensions of the Devexpress function class.  All functions in this DLL
            // are inherited in a similar manner
            foreach (Type t in functions)
            {
                // Unlike the parameterless overload, this loop has no try block. A type that
                // cannot be created or cast, or an exception from Remove, propagates to the caller
                // and leaves the remaining types in the array untouched. A null array throws at
                // the foreach, and an empty array does nothing.
                object o = Activator.CreateInstance(t);
                // Uses the same name-based check as the other unregistration methods. The removal
                // is passed a new instance rather than the registered one.
                if (workbook.Functions.GlobalCustomFunctions.Contains(((global::DevExpress.Spreadsheet.Functions.IFunction)((global::DevExpress.Spreadsheet.Functions.ICustomFunction)o)).Name))
                    workbook.Functions.GlobalCustomFunctions.Remove((global::DevExpress.Spreadsheet.Functions.ICustomFunction)o);
            }
            // The constant false is returned whether or not anything was removed, so a caller
            // learns of a failure only through a propagated exception.
            return false;
        }

        /// <summary>
        /// Registers the descriptions of both the functions and their arguments within the given workbook.
        /// </summary>
        /// <param name="workbook">Reference to Workbook</param>
        public static void RegisterFunctionsDescriptions(ref global::DevExpress.Spreadsheet.IWorkbook workbook)
        {
            // Descriptions go through a service obtained by casting the workbook to
            // IServiceProvider. A workbook that does not implement that interface throws
            // InvalidCastException here, outside any try block. If GetService returns null, the
            // cast to the service interface still succeeds. Every later
            // RegisterFunctionDescriptions call then throws inside the per-type try and is
            // swallowed, so no description is registered and no error reaches the caller.
            ICustomFunctionDescriptionsRegisterService service = (ICustomFunctionDescriptionsRegisterService)((IServiceProvider)workbook).GetService(typeof(ICustomFunctionDescriptionsRegisterService));

            // This native call runs once before the loop and outside any try block. A missing DLL
            // or entry point therefore fails the whole method here instead of being absorbed for
            // each function inside the loop.
            IntPtr paramsnames = CYVATRA_GetFunctionParamsNamesCache();
            IntPtr paramsdescripts = CYVATRA_GetFunctionParamsDescriptionsCache();
            // Holds the native ID of the current type. It is reassigned at the top of each
            // iteration, so the starting zero is never passed to the native side.
            int ID = 0;

            // Parameter count for the current function, read again from the native side after each
            // prepare call.
            int n;

            // Trimmed description text of the current function. It is reassigned for every type
            // whose ID is found, so one function's text is never carried over to another.
            string FDescript;
            // Working copy of one parameter name, overwritten on each pass of the inner loop.
            string PName;
            // Working copy of one parameter description, paired with PName through the shared
            // index.
            string PDescript;

            // Iterate through all of the descriptions needed for registration
            foreach (Type t in m_allFunctions)
            {
                // Each type has its own try block. A failure for one function, such as a native
                // call throwing or a registration error, skips only that function's description,
                // and the loop moves on to the next type in m_allFunctions.
                try
                {
                    // The lookup key is the CLR type name, t.Name, not the Name property of an
                    // instance that the registration methods use. The same type name is used again
                    // when the description is registered below. The text is therefore filed under
                    // the type name, which only matches a workbook function whose Name equals it.
                    ID = CYVATRA_GetLantarioFnc_Description_ID(t.Name);
                    // Only positive IDs go on to be prepared. For zero or a negative value the
                    // type is skipped, and nothing is registered for it.
                    if (ID > 0)
                    {
                        // Called before any of the cache reads for this function, so the
                        // description, the count and every per-index read follow the prepare step
                        // for this same ID, and the next iteration's prepare comes only after
                        // them.
                        CYVATRA_PrepareLantarioFnc_Description_ByID(ID);

                        // PtrToStringUni copies UTF-16 characters up to the first null character
                        // into a managed string. For a zero pointer it returns null, which the
                        // next check catches.
                        FDescript = Marshal.PtrToStringUni(CYVATRA_GetFunctionDescriptionCache());
                        // A null pointer becomes an empty description, so Trim does not throw a
                        // NullReferenceException.
                        if (FDescript == null)
                            FDescript = "";
                        // Leading and trailing whitespace is dropped, so for example "  abc  " is
                        // registered as "abc" and an all-blank text becomes empty.
                        FDescript = FDescript.Trim();

                        // Retrieve the number of parameter names in the current function
                        CustomFunctionArgumentsDescriptionsCollection PDescripts = new CustomFunctionArgumentsDescriptionsCollection();

                        // Read once per function after the prepare call. If it is zero or
                        // negative, the loop below does not run and the function is registered
                        // with an empty argument collection.
                        n = CYVATRA_GetFunctionParamNameCount_FromCache();
                        // Indices run from 0 to n - 1. With n = 3, the getters are asked for
                        // entries 0, 1 and 2, and the collection gains three arguments in that
                        // order.
                        for (int i = 0; i < n; i++)
                        {
                            // Name for index i, copied from the native string. A zero pointer
                            // yields null, which the next check catches.
                            PName = Marshal.PtrToStringUni(CYVATRA_GetFunctionParamName_FromCache(i));
                            // A null name becomes an empty name, so a missing entry still adds an
                            // argument and later arguments keep their positions.
                            if (PName == null)
                                PName = "";
                            // Trimmed like the function description, so stray spaces at either end
                            // do not appear in the argument name.
                            PName = PName.Trim();

                            // Uses the same index i as the name, so the name and the description
                            // belong to the same argument.
                            PDescript = Marshal.PtrToStringUni(CYVATRA_GetFunctionParamDescription_FromCache(i));
                            // A missing description becomes empty text instead of stopping the
                            // loop or throwing at Trim.
                            if (PDescript == null)
                                PDescript = "";
                            // Trimmed the same way, so a description made only of whitespace ends
                            // up empty.
                            PDescript = PDescript.Trim();

                            // Arguments are added in native index order, and that is the order in
                            // which they are registered. The third constructor argument is always
                            // an empty string here.
                            PDescripts.Add(new CustomFunctionArgumentDescription(PName, PDescript, ""));
                        }

                        // Registers the function text and the collected arguments under the CLR
                        // type name. An exception here, including the one raised when the service
                        // is null, is swallowed by the catch below, and only this type loses its
                        // description.
                        service.RegisterFunctionDescriptions(t.Name,
                            FDescript,
                            PDescripts);
                    }
                }
                catch (Exception)
                {
                    // Nothing to do here
                }


            }
        }



        /// <summary>
        /// Contains all Lantario functions as a <ref>Type</ref> vector that are currently implemented
        /// within the DevExpress IFunction object.
        /// </summary>
        public static Type[] m_allFunctions = new Type[] { 
                        typeof(LantarioTriangleAlt6),
                        typeof(LantarioTriangleAlt6U), typeof(LantarioTriangleAlt6Object),  
                        typeof(LantarioTriangleAlt6Prob), typeof(LantarioTriangleAlt6Prob10),
                        typeof(LantarioGammaAlt), typeof(LantarioGammaAltU), typeof(LantarioGammaAltObject),
                        typeof(LantarioGammaAltProb), typeof(LantarioGammaAltProb10),

                        typeof(LantarioPercentile),
                        typeof(LantarioSimulate), typeof(LantarioCopulaSimulate), typeof(LantarioTimeSimulate),
                        typeof(LantarioProb), typeof(LantarioProb10), typeof(LantarioShift), typeof(LantarioStatic), typeof(LantarioName), typeof(LantarioXBounds), typeof(LantarioPBounds),
                        typeof(LantarioTruncData), typeof(LantarioOutput), typeof(LantarioInput), typeof(LantarioCurrentSample),
                        typeof(LantarioCurrentSim), typeof(LantarioSimMean), typeof(LantarioSimMin),
                        typeof(LantarioSimMax), typeof(LantarioSimVariance), typeof(LantarioSimStdev),
                        typeof(LantarioSimCofV), typeof(LantarioSimCVARp), typeof(LantarioSimCVARx),
                        typeof(LantarioSimTVARp), typeof(LantarioSimTVARx),
                        typeof(LantarioSimSkewness), typeof(LantarioSimKurtosis), typeof(LantarioSimMeanDeviation),
                        typeof(LantarioSimPercentile), typeof(LantarioSimPercentileD),
                        typeof(LantarioSimCorrelation), typeof(LantarioSimCorrelationMatrix),
                        typeof(LantarioSimMoments), typeof(LantarioSimMSE), typeof(LantarioSimSemiVariance), typeof(LantarioSimSemiStdev),
                        typeof(LantarioSimProbability), typeof(LantarioSimProbabilityD), typeof(LantarioSimJointProb),
                        typeof(LantarioSimSensitivityPercentile), typeof(LantarioSimSensitivityMean),
                        typeof(LantarioSimValue), typeof(LantarioSimTable), typeof(LantarioSimStop),
                        typeof(LantarioPrecisionMean),
                        typeof(LantarioPrecisionMeanCI), typeof(LantarioPrecisionStdev), typeof(LantarioPrecisionPercentile), typeof(LantarioPrecisionProbability),
                        typeof(LantarioCopulaBiClayton), typeof(LantarioCopulaBiFrank), typeof(LantarioCopulaBiGumbel), typeof(LantarioCopulaBiNormal), typeof(LantarioCopulaBiT), typeof(LantarioCopulaBiClaytonObject), typeof(LantarioCopulaBiFrankObject), typeof(LantarioCopulaBiGumbelObject), typeof(LantarioCopulaBiNormalObject), typeof(LantarioCopulaBiTObject),
                        typeof(LantarioCopulaMultiClayton), typeof(LantarioCopulaMultiFrank), typeof(LantarioCopulaMultiGumbel), typeof(LantarioCopulaMultiNormal), typeof(LantarioCopulaMultiT), typeof(LantarioCopulaMultiClaytonObject), typeof(LantarioCopulaMultiFrankObject), typeof(LantarioCopulaMultiGumbelObject), typeof(LantarioCopulaMultiNormalObject), typeof(LantarioCopulaMultiTObject),
                        typeof(LantarioTimeAPARCH), typeof(LantarioTimeAR1), typeof(LantarioTimeAR2), typeof(LantarioTimeARCH), typeof(LantarioTimeARMA), typeof(LantarioTimeEGARCH), typeof(LantarioTimeGARCH), typeof(LantarioTimeGBM), typeof(LantarioTimeGBMAJ), typeof(LantarioTimeGBMVR), typeof(LantarioTimeGBMAJVR), typeof(LantarioTimeMA1), typeof(LantarioTimeMA2), typeof(LantarioTimeSeasonalGBM), typeof(LantarioTimeYule), typeof(LantarioTimeDeath), typeof(LantarioTimeAPARCHObject), typeof(LantarioTimeAR1Object), typeof(LantarioTimeAR2Object), typeof(LantarioTimeARCHObject), typeof(LantarioTimeARMAObject), typeof(LantarioTimeEGARCHObject), typeof(LantarioTimeGARCHObject), typeof(LantarioTimeGBMObject), typeof(LantarioTimeGBMAJObject), typeof(LantarioTimeGBMVRObject), typeof(LantarioTimeGBMAJVRObject), typeof(LantarioTimeMA1Object), typeof(LantarioTimeMA2Object), typeof(LantarioTimeSeasonalGBMObject), typeof(LantarioTimeYuleObject), typeof(LantarioTimeDeathObject),
                        typeof(LantarioTimeMultiAR1), typeof(LantarioTimeMultiAR2), typeof(LantarioTimeMultiGBM), typeof(LantarioTimeMultiGARCH), typeof(LantarioTimeMultiMA1), typeof(LantarioTimeMultiMA2), typeof(LantarioMarkovSample),
                        typeof(LantarioTimeMultiAR1Object), typeof(LantarioTimeMultiAR2Object), typeof(LantarioTimeMultiGBMObject), typeof(LantarioTimeMultiGARCHObject), typeof(LantarioTimeMultiMA1Object), typeof(LantarioTimeMultiMA2Object), typeof(LantarioMarkovSampleObject),
                        typeof(LantarioTimeSMEPoisson), typeof(LantarioTimeSME2Perc), typeof(LantarioTimeSMEThreePoint), typeof(LantarioTimeSMEUniform), typeof(LantarioTimeSMESaturation),
                        typeof(LantarioInterpolate), typeof(LantarioDataObject), typeof(LantarioAggregateMC), typeof(LantarioExpression), typeof(LantarioSumProduct), typeof(LantarioStopSum), typeof(LantarioAggregateMultiMC),
                        typeof(LantarioAggregateDePril), typeof(LantarioAggregateDiscrete), typeof(LantarioAggregateFFT), typeof(LantarioAggregateMultiFFT), typeof(LantarioAggregatePanjer),
                        typeof(LantarioBernoulli), typeof(LantarioBeta), typeof(LantarioBeta4), typeof(LantarioBetaBinomial), typeof(LantarioBetaGeometric),
                        typeof(LantarioBetaNegBin), typeof(LantarioBetaSubj), typeof(LantarioBinomial), typeof(LantarioBinomialP), typeof(LantarioBradford),
                        typeof(LantarioBurntFingerPoisson), typeof(LantarioBurr), typeof(LantarioCauchy), typeof(LantarioChi), typeof(LantarioChiSq),
                        typeof(LantarioCombined), typeof(LantarioCumulA), typeof(LantarioCumulD), typeof(LantarioDagum), typeof(LantarioDeduct), typeof(LantarioDelaporte),
                        typeof(LantarioDiscrete), typeof(LantarioDUniform), typeof(LantarioErf), typeof(LantarioErlang), typeof(LantarioError),
                        typeof(LantarioExpon), typeof(LantarioExtValueMax), typeof(LantarioExtValueMin), typeof(LantarioF), typeof(LantarioFatigue),
                        typeof(LantarioGamma), typeof(LantarioGeometric), typeof(LantarioGEV), typeof(LantarioGLogistic), typeof(LantarioGPD),
                        typeof(LantarioGTU), typeof(LantarioHistogram), typeof(LantarioHS), typeof(LantarioHypergeo), typeof(LantarioHypergeoD),
                        typeof(LantarioHypergeoM), typeof(LantarioInvGauss), typeof(LantarioInvHypergeo), typeof(LantarioJohnsonB), typeof(LantarioJohnsonU),
                        typeof(LantarioKernelCU), typeof(LantarioKumaraswamy), typeof(LantarioKumaraswamy4), typeof(LantarioLaplace), typeof(LantarioLevy),
                        typeof(LantarioLifetime2), typeof(LantarioLifetime3), typeof(LantarioLifetimeExp), typeof(LantarioLogarithmic), typeof(LantarioLogGamma),
                        typeof(LantarioLogistic), typeof(LantarioLogLaplace), typeof(LantarioLogLogistic), typeof(LantarioLogLogisticAlt), typeof(LantarioLogLogisticAlt6),
                        typeof(LantarioLognormal), typeof(LantarioLognormalAlt), typeof(LantarioLognormalAlt3), typeof(LantarioLognormalAlt6), typeof(LantarioLognormalB),
                        typeof(LantarioLognormalE), typeof(LantarioLogTriangle), typeof(LantarioLogUniform), typeof(LantarioMaxwell), typeof(LantarioModPERT),
                        typeof(LantarioNCChiSq), typeof(LantarioNCF), typeof(LantarioNegBin), typeof(LantarioNormal), typeof(LantarioNormalAlt),
                        typeof(LantarioNormalMix), typeof(LantarioOgive), typeof(LantarioOgiveU), typeof(LantarioPareto), typeof(LantarioPareto2),
                        typeof(LantarioPearson5), typeof(LantarioPearson6), typeof(LantarioPERT), typeof(LantarioPERTAlt), typeof(LantarioPERTAlt6),
                        typeof(LantarioPoisson), typeof(LantarioPoissonUniform), typeof(LantarioPolya), typeof(LantarioRayleigh), typeof(LantarioReciprocal),
                        typeof(LantarioRelative), typeof(LantarioRiskEvent), typeof(LantarioSkellam), typeof(LantarioSkewNormal), typeof(LantarioSlash), typeof(LantarioSplice),      
                        typeof(LantarioSplitTriangle), typeof(LantarioStepUniform), typeof(LantarioStudent), typeof(LantarioStudent3),
                        typeof(LantarioThreePercentiles), typeof(LantarioThreePointEstimate), typeof(LantarioThreePointLN), typeof(LantarioTriangle),
                        typeof(LantarioTriangleAlt), typeof(LantarioUniform), typeof(LantarioWeibull), typeof(LantarioWeibull3), typeof(LantarioWeibullAlt), typeof(LantarioWeibullAlt3),
                        typeof(LantarioZIBetaBinomial), typeof(LantarioZTBetaBinomial), typeof(LantarioZIBetaGeometric), typeof(LantarioZTBetaGeometric),
                        typeof(LantarioZIBetaNegBin), typeof(LantarioZTBetaNegBin), typeof(LantarioZIBinomial), typeof(LantarioZTBinomial), typeof(LantarioZIDelaporte),
                        typeof(LantarioZTDelaporte), typeof(LantarioZIGeometric), typeof(LantarioZTGeometric), typeof(LantarioZIHypergeo),
                        typeof(LantarioZTHypergeo), typeof(LantarioZIInvHypergeo), typeof(LantarioZTInvHypergeo), typeof(LantarioZILogarithmic),
                        typeof(LantarioZINegBin), typeof(LantarioZTNegBin), typeof(LantarioZISkellam), typeof(LantarioZIPoisson), typeof(LantarioZTPoisson), typeof(LantarioZIPolya),
                        typeof(LantarioZTPolya),
                        typeof(LantarioAggregateDePrilU), typeof(LantarioAggregateDiscreteU), typeof(LantarioAggregateFFTU), typeof(LantarioAggregateMultiFFTU), typeof(LantarioAggregatePanjerU), typeof(LantarioBernoulliU), typeof(LantarioBetaU), typeof(LantarioBeta4U), typeof(LantarioBetaBinomialU), typeof(LantarioBetaGeometricU),
                        typeof(LantarioBetaNegBinU), typeof(LantarioBetaSubjU), typeof(LantarioBinomialU), typeof(LantarioBradfordU), typeof(LantarioBurntFingerPoissonU), typeof(LantarioBurrU), typeof(LantarioCauchyU), typeof(LantarioChiU), typeof(LantarioChiSqU), typeof(LantarioCombinedU),
                        typeof(LantarioCumulAU), typeof(LantarioCumulDU), typeof(LantarioDagumU), typeof(LantarioDeductU), typeof(LantarioDelaporteU), typeof(LantarioDiscreteU), typeof(LantarioDUniformU), typeof(LantarioErfU), typeof(LantarioErlangU), typeof(LantarioErrorU), typeof(LantarioExponU),
                        typeof(LantarioExtValueMaxU), typeof(LantarioExtValueMinU), typeof(LantarioFU), typeof(LantarioFatigueU), typeof(LantarioGammaU), typeof(LantarioGeometricU), typeof(LantarioGEVU), typeof(LantarioGLogisticU), typeof(LantarioGPDU), typeof(LantarioGTUU),
                        typeof(LantarioHistogramU), typeof(LantarioHSU), typeof(LantarioHypergeoU), typeof(LantarioHypergeoDU), typeof(LantarioHypergeoMU), typeof(LantarioInvGaussU), typeof(LantarioInvHypergeoU), typeof(LantarioJohnsonBU), typeof(LantarioJohnsonUU), typeof(LantarioKernelCUU),
                        typeof(LantarioKumaraswamyU), typeof(LantarioKumaraswamy4U), typeof(LantarioLaplaceU), typeof(LantarioLevyU), typeof(LantarioLifetime2U), typeof(LantarioLifetime3U), typeof(LantarioLifetimeExpU), typeof(LantarioLogarithmicU), typeof(LantarioLogGammaU), typeof(LantarioLogisticU),
                        typeof(LantarioLogLaplaceU), typeof(LantarioLogLogisticU), typeof(LantarioLogLogisticAltU), typeof(LantarioLogLogisticAlt6U), typeof(LantarioLognormalU), typeof(LantarioLognormalAltU), typeof(LantarioLognormalAlt3U), typeof(LantarioLognormalAlt6U), typeof(LantarioLognormalBU), typeof(LantarioLognormalEU), typeof(LantarioLogTriangleU), typeof(LantarioLogUniformU),
                        typeof(LantarioMaxwellU), typeof(LantarioModPERTU), typeof(LantarioNCChiSqU), typeof(LantarioNCFU), typeof(LantarioNegBinU), typeof(LantarioNormalU), typeof(LantarioNormalAltU), typeof(LantarioNormalMixU), typeof(LantarioOgiveUU), typeof(LantarioParetoU), typeof(LantarioPareto2U),
                        typeof(LantarioPearson5U), typeof(LantarioPearson6U), typeof(LantarioPERTU), typeof(LantarioPERTAltU), typeof(LantarioPERTAlt6U), typeof(LantarioPoissonU), typeof(LantarioPoissonUniformU), typeof(LantarioPolyaU), typeof(LantarioRayleighU),
                        typeof(LantarioReciprocalU), typeof(LantarioRelativeU), typeof(LantarioRiskEventU), typeof(LantarioSkellamU), typeof(LantarioSkewNormalU), typeof(LantarioSlashU), typeof(LantarioSpliceU), typeof(LantarioSplitTriangleU), typeof(LantarioStepUniformU), typeof(LantarioStudentU), typeof(LantarioStudent3U), typeof(LantarioThreePointEstimateU), typeof(LantarioTriangleU), typeof(LantarioTriangleAltU), typeof(LantarioUniformU), typeof(LantarioWeibullU), typeof(LantarioWeibull3U), typeof(LantarioWeibullAltU), typeof(LantarioWeibullAlt3U),
                        typeof(LantarioZIBetaBinomialU), typeof(LantarioZTBetaBinomialU), typeof(LantarioZIBetaGeometricU), typeof(LantarioZTBetaGeometricU), typeof(LantarioZIBetaNegBinU), typeof(LantarioZTBetaNegBinU), typeof(LantarioZIBinomialU), typeof(LantarioZTBinomialU), typeof(LantarioZIDelaporteU), typeof(LantarioZTDelaporteU),
                        typeof(LantarioZIGeometricU), typeof(LantarioZTGeometricU), typeof(LantarioZIHypergeoU), typeof(LantarioZTHypergeoU), typeof(LantarioZIInvHypergeoU), typeof(LantarioZTInvHypergeoU), typeof(LantarioZILogarithmicU), typeof(LantarioZINegBinU), typeof(LantarioZTNegBinU), typeof(LantarioZISkellamU), typeof(LantarioZIPoissonU), typeof(LantarioZTPoissonU), typeof(LantarioZIPolyaU), typeof(LantarioZTPolyaU),
                        typeof(LantarioAggregateDePrilProb),typeof(LantarioAggregateDiscreteProb),typeof(LantarioAggregateFFTProb), typeof(LantarioAggregateMultiFFTProb), typeof(LantarioAggregatePanjerProb),
                        typeof(LantarioBernoulliProb),typeof(LantarioBetaProb), typeof(LantarioBeta4Prob), typeof(LantarioBetaBinomialProb), typeof(LantarioBetaGeometricProb), typeof(LantarioBetaNegBinProb),
                        typeof(LantarioBetaSubjProb),typeof(LantarioBinomialProb),typeof(LantarioBradfordProb), typeof(LantarioBurntFingerPoissonProb), typeof(LantarioBurrProb), typeof(LantarioCauchyProb),
                        typeof(LantarioChiProb),typeof(LantarioChiSqProb),typeof(LantarioCombinedProb),typeof(LantarioCumulAProb),typeof(LantarioCumulDProb),typeof(LantarioDagumProb),typeof(LantarioDeductProb),
                        typeof(LantarioDelaporteProb),typeof(LantarioDiscreteProb),typeof(LantarioDUniformProb),typeof(LantarioErfProb),typeof(LantarioErlangProb),typeof(LantarioErrorProb),typeof(LantarioExponProb),
                        typeof(LantarioExtValueMaxProb),typeof(LantarioExtValueMinProb),typeof(LantarioFProb),typeof(LantarioFatigueProb),typeof(LantarioGammaProb),typeof(LantarioGeometricProb),typeof(LantarioGEVProb),
                        typeof(LantarioGLogisticProb), typeof(LantarioGPDProb), typeof(LantarioGTUProb), typeof(LantarioHistogramProb), typeof(LantarioHSProb), typeof(LantarioHypergeoProb), typeof(LantarioHypergeoDProb),
                        typeof(LantarioHypergeoMProb),typeof(LantarioInvGaussProb),typeof(LantarioInvHypergeoProb),typeof(LantarioJohnsonBProb),typeof(LantarioJohnsonUProb),typeof(LantarioKernelCUProb),typeof(LantarioKumaraswamyProb),typeof(LantarioKumaraswamy4Prob),typeof(LantarioLaplaceProb), typeof(LantarioLevyProb), typeof(LantarioLifetime2Prob),typeof(LantarioLifetime3Prob),
                        typeof(LantarioLifetimeExpProb),typeof(LantarioLogarithmicProb), typeof(LantarioLogGammaProb), typeof(LantarioLogisticProb), typeof(LantarioLogLaplaceProb), typeof(LantarioLogLogisticProb), typeof(LantarioLogLogisticAltProb),
                        typeof(LantarioLogLogisticAlt6Prob),typeof(LantarioLognormalProb),typeof(LantarioLognormalAltProb),typeof(LantarioLognormalAlt3Prob),typeof(LantarioLognormalAlt6Prob),
                        typeof(LantarioLognormalBProb),typeof(LantarioLognormalEProb),typeof(LantarioLogTriangleProb), typeof(LantarioLogUniformProb), typeof(LantarioMaxwellProb), typeof(LantarioModPERTProb), typeof(LantarioNCChiSqProb), typeof(LantarioNCFProb), typeof(LantarioNegBinProb), typeof(LantarioNormalProb), typeof(LantarioNormalAltProb),
                        typeof(LantarioNormalMixProb), typeof(LantarioOgiveProb), typeof(LantarioOgiveUProb), typeof(LantarioParetoProb), typeof(LantarioPareto2Prob), typeof(LantarioPearson5Prob), typeof(LantarioPearson6Prob), typeof(LantarioPERTProb), typeof(LantarioPERTAltProb), typeof(LantarioPERTAlt6Prob), typeof(LantarioPoissonProb), typeof(LantarioPoissonUniformProb), typeof(LantarioPolyaProb), typeof(LantarioRayleighProb), typeof(LantarioReciprocalProb), typeof(LantarioRelativeProb),
                        typeof(LantarioRiskEventProb),typeof(LantarioSkellamProb),typeof(LantarioSkewNormalProb),typeof(LantarioSlashProb),typeof(LantarioSpliceProb),typeof(LantarioSplitTriangleProb),typeof(LantarioStepUniformProb),typeof(LantarioStudentProb),
                        typeof(LantarioStudent3Prob),typeof(LantarioThreePercentilesProb), typeof(LantarioThreePointEstimateProb), typeof(LantarioThreePointLNProb), typeof(LantarioTriangleProb),typeof(LantarioTriangleAltProb), typeof(LantarioUniformProb), typeof(LantarioWeibullProb), typeof(LantarioWeibull3Prob), typeof(LantarioWeibullAltProb), typeof(LantarioWeibullAlt3Prob),
                        typeof(LantarioZIBetaBinomialProb),typeof(LantarioZTBetaBinomialProb),typeof(LantarioZIBetaGeometricProb),typeof(LantarioZTBetaGeometricProb),typeof(LantarioZIBetaNegBinProb),typeof(LantarioZTBetaNegBinProb),typeof(LantarioZIBinomialProb),typeof(LantarioZTBinomialProb),typeof(LantarioZIDelaporteProb),typeof(LantarioZTDelaporteProb),typeof(LantarioZIGeometricProb),typeof(LantarioZTGeometricProb),
                        typeof(LantarioZIHypergeoProb),typeof(LantarioZTHypergeoProb),typeof(LantarioZIInvHypergeoProb),typeof(LantarioZTInvHypergeoProb),typeof(LantarioZILogarithmicProb),typeof(LantarioZINegBinProb),typeof(LantarioZTNegBinProb),typeof(LantarioZISkellamProb),typeof(LantarioZIPoissonProb),typeof(LantarioZTPoissonProb), typeof(LantarioZIPolyaProb), typeof(LantarioZTPolyaProb), 
                        typeof(LantarioAggregateDePrilProb10), typeof(LantarioAggregateDiscreteProb10), typeof(LantarioAggregateFFTProb10), typeof(LantarioAggregateMultiFFTProb10), typeof(LantarioAggregatePanjerProb10),
                        typeof(LantarioBernoulliProb10),typeof(LantarioBetaProb10),typeof(LantarioBeta4Prob10),typeof(LantarioBetaBinomialProb10), typeof(LantarioBetaGeometricProb10), typeof(LantarioBetaNegBinProb10),
                        typeof(LantarioBetaSubjProb10), typeof(LantarioBinomialProb10), typeof(LantarioBradfordProb10),typeof(LantarioBurntFingerPoissonProb10),typeof(LantarioBurrProb10),typeof(LantarioCauchyProb10),
                        typeof(LantarioChiProb10),typeof(LantarioChiSqProb10),typeof(LantarioCombinedProb10),typeof(LantarioCumulAProb10),typeof(LantarioCumulDProb10),typeof(LantarioDagumProb10),typeof(LantarioDeductProb10),
                        typeof(LantarioDelaporteProb10), typeof(LantarioDiscreteProb10), typeof(LantarioDUniformProb10),typeof(LantarioErfProb10),typeof(LantarioErlangProb10),typeof(LantarioErrorProb10),typeof(LantarioExponProb10),
                        typeof(LantarioExtValueMaxProb10),typeof(LantarioExtValueMinProb10),typeof(LantarioFProb10),typeof(LantarioFatigueProb10),typeof(LantarioGammaProb10),typeof(LantarioGeometricProb10),typeof(LantarioGEVProb10),
                        typeof(LantarioGLogisticProb10),typeof(LantarioGPDProb10),typeof(LantarioGTUProb10),typeof(LantarioHistogramProb10),typeof(LantarioHSProb10),typeof(LantarioHypergeoProb10),typeof(LantarioHypergeoDProb10),
                        typeof(LantarioHypergeoMProb10),typeof(LantarioInvGaussProb10),typeof(LantarioInvHypergeoProb10),typeof(LantarioJohnsonBProb10),typeof(LantarioJohnsonUProb10),typeof(LantarioKernelCUProb10),typeof(LantarioKumaraswamyProb10),typeof(LantarioKumaraswamy4Prob10),
                        typeof(LantarioLaplaceProb10),typeof(LantarioLevyProb10),typeof(LantarioLifetime2Prob10),typeof(LantarioLifetime3Prob10),typeof(LantarioLifetimeExpProb10),typeof(LantarioLogarithmicProb10),
                        typeof(LantarioLogGammaProb10),typeof(LantarioLogisticProb10),typeof(LantarioLogLaplaceProb10),typeof(LantarioLogLogisticProb10),typeof(LantarioLogLogisticAltProb10),typeof(LantarioLogLogisticAlt6Prob10),
                        typeof(LantarioLognormalProb10),typeof(LantarioLognormalAltProb10),typeof(LantarioLognormalAlt3Prob10),typeof(LantarioLognormalAlt6Prob10),typeof(LantarioLognormalBProb10),typeof(LantarioLognormalEProb10),typeof(LantarioLogTriangleProb10),
                        typeof(LantarioLogUniformProb10),typeof(LantarioMaxwellProb10),typeof(LantarioModPERTProb10),typeof(LantarioNCChiSqProb10),typeof(LantarioNCFProb10),typeof(LantarioNegBinProb10),typeof(LantarioNormalProb10),typeof(LantarioNormalAltProb10),
                        typeof(LantarioNormalMixProb10),typeof(LantarioOgiveProb10),typeof(LantarioOgiveUProb10),typeof(LantarioParetoProb10),typeof(LantarioPareto2Prob10),typeof(LantarioPearson5Prob10),typeof(LantarioPearson6Prob10),typeof(LantarioPERTProb10),
                        typeof(LantarioPERTAltProb10),typeof(LantarioPERTAlt6Prob10),typeof(LantarioPoissonProb10),typeof(LantarioPoissonUniformProb10),typeof(LantarioPolyaProb10),typeof(LantarioRayleighProb10),typeof(LantarioReciprocalProb10),typeof(LantarioRelativeProb10),
                        typeof(LantarioRiskEventProb10),typeof(LantarioSkellamProb10),typeof(LantarioSkewNormalProb10),typeof(LantarioSlashProb10),typeof(LantarioSpliceProb10),typeof(LantarioSplitTriangleProb10),typeof(LantarioStepUniformProb10),typeof(LantarioStudentProb10),
                        typeof(LantarioStudent3Prob10),typeof(LantarioThreePercentilesProb10),typeof(LantarioThreePointEstimateProb10),typeof(LantarioThreePointLNProb10),typeof(LantarioTriangleProb10),typeof(LantarioTriangleAltProb10),typeof(LantarioUniformProb10),typeof(LantarioWeibullProb10),typeof(LantarioWeibull3Prob10),typeof(LantarioWeibullAltProb10),typeof(LantarioWeibullAlt3Prob10),
                        typeof(LantarioZIBetaBinomialProb10),typeof(LantarioZTBetaBinomialProb10),typeof(LantarioZIBetaGeometricProb10),typeof(LantarioZTBetaGeometricProb10),typeof(LantarioZIBetaNegBinProb10),typeof(LantarioZTBetaNegBinProb10),typeof(LantarioZIBinomialProb10),typeof(LantarioZTBinomialProb10),typeof(LantarioZIDelaporteProb10),typeof(LantarioZTDelaporteProb10),typeof(LantarioZIGeometricProb10),typeof(LantarioZTGeometricProb10),
                        typeof(LantarioZIHypergeoProb10),typeof(LantarioZTHypergeoProb10),typeof(LantarioZIInvHypergeoProb10),typeof(LantarioZTInvHypergeoProb10),typeof(LantarioZILogarithmicProb10),typeof(LantarioZINegBinProb10),typeof(LantarioZTNegBinProb10),typeof(LantarioZISkellamProb10),typeof(LantarioZIPoissonProb10),typeof(LantarioZTPoissonProb10),typeof(LantarioZIPolyaProb10),typeof(LantarioZTPolyaProb10),

                        typeof(LantarioAggregateDePrilObject),typeof(LantarioAggregateDiscreteObject),typeof(LantarioAggregateFFTObject),typeof(LantarioAggregateMultiFFTObject),typeof(LantarioAggregatePanjerObject),
                        typeof(LantarioBernoulliObject),typeof(LantarioBetaObject),typeof(LantarioBeta4Object),typeof(LantarioBetaBinomialObject),typeof(LantarioBetaGeometricObject),typeof(LantarioBetaNegBinObject),
                        typeof(LantarioBetaSubjObject),typeof(LantarioBinomialObject),typeof(LantarioBradfordObject),typeof(LantarioBurntFingerPoissonObject),typeof(LantarioBurrObject),typeof(LantarioCauchyObject),
                        typeof(LantarioChiObject),typeof(LantarioChiSqObject),typeof(LantarioCombinedObject),typeof(LantarioCumulAObject),typeof(LantarioCumulDObject),typeof(LantarioDagumObject),typeof(LantarioDeductObject),
                        typeof(LantarioDelaporteObject),typeof(LantarioDiscreteObject),typeof(LantarioDUniformObject),typeof(LantarioErfObject),typeof(LantarioErlangObject),typeof(LantarioErrorObject),typeof(LantarioExponObject),
                        typeof(LantarioExtValueMaxObject),typeof(LantarioExtValueMinObject),typeof(LantarioFObject),typeof(LantarioFatigueObject),typeof(LantarioGammaObject),typeof(LantarioGeometricObject),typeof(LantarioGEVObject),
                        typeof(LantarioGLogisticObject),typeof(LantarioGPDObject),typeof(LantarioGTUObject),typeof(LantarioHistogramObject),typeof(LantarioHSObject),typeof(LantarioHypergeoObject),typeof(LantarioHypergeoDObject),
                        typeof(LantarioHypergeoMObject),typeof(LantarioInvGaussObject),typeof(LantarioInvHypergeoObject),typeof(LantarioJohnsonBObject),typeof(LantarioJohnsonUObject),typeof(LantarioKernelCUObject), typeof(LantarioKumaraswamyObject), typeof(LantarioKumaraswamy4Object),
                        typeof(LantarioLaplaceObject),typeof(LantarioLevyObject),typeof(LantarioLifetime2Object),typeof(LantarioLifetime3Object),typeof(LantarioLifetimeExpObject),typeof(LantarioLogarithmicObject),
                        typeof(LantarioLogGammaObject),typeof(LantarioLogisticObject),typeof(LantarioLogLaplaceObject),typeof(LantarioLogLogisticObject),typeof(LantarioLogLogisticAltObject),typeof(LantarioLogLogisticAlt6Object),typeof(LantarioLognormalObject),typeof(LantarioLognormalAltObject),typeof(LantarioLognormalAlt3Object),typeof(LantarioLognormalAlt6Object),typeof(LantarioLognormalBObject),typeof(LantarioLognormalEObject),
                        typeof(LantarioLogTriangleObject),typeof(LantarioLogUniformObject),typeof(LantarioMaxwellObject),typeof(LantarioModPERTObject),typeof(LantarioNCChiSqObject),typeof(LantarioNCFObject),typeof(LantarioNegBinObject),typeof(LantarioNormalObject),typeof(LantarioNormalAltObject), typeof(LantarioNormalMixObject), typeof(LantarioOgiveObject),typeof(LantarioOgiveUObject),typeof(LantarioParetoObject),typeof(LantarioPareto2Object),typeof(LantarioPearson5Object),typeof(LantarioPearson6Object),typeof(LantarioPERTObject),typeof(LantarioPERTAltObject),
                        typeof(LantarioPERTAlt6Object),typeof(LantarioPoissonObject),typeof(LantarioPoissonUniformObject),typeof(LantarioPolyaObject),typeof(LantarioRayleighObject),typeof(LantarioReciprocalObject),typeof(LantarioRelativeObject),typeof(LantarioRiskEventObject),typeof(LantarioSkellamObject),typeof(LantarioSkewNormalObject),typeof(LantarioSlashObject),typeof(LantarioSpliceObject),
                        typeof(LantarioSplitTriangleObject),typeof(LantarioStepUniformObject),typeof(LantarioStudentObject),typeof(LantarioStudent3Object),typeof(LantarioThreePercentilesObject),typeof(LantarioThreePointEstimateObject),typeof(LantarioThreePointLNObject),typeof(LantarioTriangleObject),typeof(LantarioTriangleAltObject),typeof(LantarioUniformObject),typeof(LantarioWeibullObject),typeof(LantarioWeibull3Object),typeof(LantarioWeibullAltObject),typeof(LantarioWeibullAlt3Object),
                        typeof(LantarioZIBetaBinomialObject),typeof(LantarioZTBetaBinomialObject),typeof(LantarioZIBetaGeometricObject),typeof(LantarioZTBetaGeometricObject),typeof(LantarioZIBetaNegBinObject),typeof(LantarioZTBetaNegBinObject),typeof(LantarioZIBinomialObject),typeof(LantarioZTBinomialObject),typeof(LantarioZIDelaporteObject),typeof(LantarioZTDelaporteObject),typeof(LantarioZIGeometricObject),typeof(LantarioZTGeometricObject),
                        typeof(LantarioZIHypergeoObject),typeof(LantarioZTHypergeoObject),typeof(LantarioZIInvHypergeoObject),typeof(LantarioZTInvHypergeoObject),typeof(LantarioZILogarithmicObject),typeof(LantarioZINegBinObject),typeof(LantarioZTNegBinObject),typeof(LantarioZISkellamObject),typeof(LantarioZIPoissonObject),typeof(LantarioZTPoissonObject),typeof(LantarioZIPolyaObject),typeof(LantarioZTPolyaObject), 
                        
                        typeof(LantarioBernoulliFitObject),typeof(LantarioBetaFitObject),typeof(LantarioBeta4FitObject),typeof(LantarioBetaBinomialFitObject),typeof(LantarioBetaGeometricFitObject),typeof(LantarioBetaNegBinFitObject),typeof(LantarioBetaSubjFitObject),typeof(LantarioBinomialFitObject),typeof(LantarioBradfordFitObject),typeof(LantarioBurntFingerPoissonFitObject),
                        typeof(LantarioBurrFitObject),typeof(LantarioCauchyFitObject),typeof(LantarioChiFitObject),typeof(LantarioChiSqFitObject),typeof(LantarioDagumFitObject),typeof(LantarioDelaporteFitObject),typeof(LantarioErfFitObject),typeof(LantarioErlangFitObject),typeof(LantarioErrorFitObject),typeof(LantarioExponFitObject),
                        typeof(LantarioExtValueMaxFitObject),typeof(LantarioExtValueMinFitObject),typeof(LantarioFFitObject),typeof(LantarioFatigueFitObject),typeof(LantarioGammaFitObject),typeof(LantarioGeometricFitObject),typeof(LantarioGEVFitObject),
                        typeof(LantarioGLogisticFitObject),typeof(LantarioGPDFitObject),typeof(LantarioHSFitObject),typeof(LantarioInvGaussFitObject),typeof(LantarioJohnsonBFitObject),typeof(LantarioJohnsonUFitObject),typeof(LantarioKumaraswamyFitObject), typeof(LantarioKumaraswamy4FitObject),
                        typeof(LantarioLaplaceFitObject),typeof(LantarioLevyFitObject),typeof(LantarioLifetime2FitObject),typeof(LantarioLifetime3FitObject),typeof(LantarioLifetimeExpFitObject),typeof(LantarioLogarithmicFitObject),
                        typeof(LantarioLogGammaFitObject),typeof(LantarioLogisticFitObject),typeof(LantarioLogLaplaceFitObject),typeof(LantarioLogLogisticFitObject),
                        typeof(LantarioLognormalFitObject),typeof(LantarioLognormalBFitObject),typeof(LantarioLognormalEFitObject),typeof(LantarioLogTriangleFitObject),typeof(LantarioLogUniformFitObject),typeof(LantarioMaxwellFitObject),typeof(LantarioNCChiSqFitObject),typeof(LantarioNCFFitObject),typeof(LantarioNegBinFitObject),typeof(LantarioNormalFitObject),
                        typeof(LantarioPERTFitObject), typeof(LantarioTriangleFitObject), typeof(LantarioUniformFitObject), typeof(LantarioNormalMixFitObject), typeof(LantarioParetoFitObject), typeof(LantarioPareto2FitObject),
                        typeof(LantarioPearson5FitObject),typeof(LantarioPearson6FitObject),typeof(LantarioPoissonFitObject),typeof(LantarioPoissonUniformFitObject),typeof(LantarioPolyaFitObject),typeof(LantarioRayleighFitObject),typeof(LantarioReciprocalFitObject),typeof(LantarioSkellamFitObject),typeof(LantarioSkewNormalFitObject),typeof(LantarioSlashFitObject),typeof(LantarioStudentFitObject),typeof(LantarioStudent3FitObject),typeof(LantarioWeibullFitObject),typeof(LantarioWeibull3FitObject),
                        typeof(LantarioZIBetaBinomialFitObject),typeof(LantarioZTBetaBinomialFitObject),typeof(LantarioZIBetaGeometricFitObject),typeof(LantarioZTBetaGeometricFitObject),typeof(LantarioZIBetaNegBinFitObject),typeof(LantarioZTBetaNegBinFitObject),typeof(LantarioZIBinomialFitObject),typeof(LantarioZTBinomialFitObject),typeof(LantarioZIDelaporteFitObject),typeof(LantarioZTDelaporteFitObject),typeof(LantarioZIGeometricFitObject),typeof(LantarioZTGeometricFitObject),
                        typeof(LantarioZILogarithmicFitObject),typeof(LantarioZINegBinFitObject),typeof(LantarioZTNegBinFitObject),typeof(LantarioZISkellamFitObject),typeof(LantarioZIPoissonFitObject),typeof(LantarioZTPoissonFitObject),typeof(LantarioZIPolyaFitObject),typeof(LantarioZTPolyaFitObject),
                        
                        typeof(LantarioBernoulliFitP),typeof(LantarioBetaFitP),typeof(LantarioBeta4FitP),typeof(LantarioBetaBinomialFitP),typeof(LantarioBetaGeometricFitP),typeof(LantarioBetaNegBinFitP),typeof(LantarioBetaSubjFitP),typeof(LantarioBinomialFitP),typeof(LantarioBradfordFitP),typeof(LantarioBurntFingerPoissonFitP),
                        typeof(LantarioBurrFitP),typeof(LantarioCauchyFitP),typeof(LantarioChiFitP),typeof(LantarioChiSqFitP),typeof(LantarioDagumFitP),typeof(LantarioDelaporteFitP),typeof(LantarioErfFitP),typeof(LantarioErlangFitP),typeof(LantarioErrorFitP),typeof(LantarioExponFitP),
                        typeof(LantarioExtValueMaxFitP),typeof(LantarioExtValueMinFitP), typeof(LantarioFFitP), typeof(LantarioFatigueFitP), typeof(LantarioGammaFitP),typeof(LantarioGeometricFitP),typeof(LantarioGEVFitP),
                        typeof(LantarioGLogisticFitP),typeof(LantarioGPDFitP),typeof(LantarioHSFitP),typeof(LantarioInvGaussFitP),typeof(LantarioJohnsonBFitP),typeof(LantarioJohnsonUFitP),typeof(LantarioKumaraswamyFitP), typeof(LantarioKumaraswamy4FitP),
                        typeof(LantarioLaplaceFitP),typeof(LantarioLevyFitP),typeof(LantarioLifetime2FitP),typeof(LantarioLifetime3FitP),typeof(LantarioLifetimeExpFitP),typeof(LantarioLogarithmicFitP),
                        typeof(LantarioLogGammaFitP),typeof(LantarioLogisticFitP),typeof(LantarioLogLaplaceFitP),typeof(LantarioLogLogisticFitP),
                        typeof(LantarioLognormalFitP),typeof(LantarioLognormalBFitP),typeof(LantarioLognormalEFitP),typeof(LantarioLogTriangleFitP),typeof(LantarioLogUniformFitP),typeof(LantarioMaxwellFitP),typeof(LantarioNCChiSqFitP),typeof(LantarioNCFFitP),typeof(LantarioNegBinFitP),typeof(LantarioNormalFitP),
                        typeof(LantarioPERTFitP), typeof(LantarioTriangleFitP), typeof(LantarioUniformFitP), typeof(LantarioNormalMixFitP), typeof(LantarioParetoFitP), typeof(LantarioPareto2FitP),
                        typeof(LantarioPearson5FitP),typeof(LantarioPearson6FitP),typeof(LantarioPoissonFitP),typeof(LantarioPoissonUniformFitP),typeof(LantarioPolyaFitP),typeof(LantarioRayleighFitP),typeof(LantarioReciprocalFitP),typeof(LantarioSkellamFitP),typeof(LantarioSkewNormalFitP),typeof(LantarioSlashFitP),typeof(LantarioStudentFitP),typeof(LantarioStudent3FitP),typeof(LantarioWeibullFitP),typeof(LantarioWeibull3FitP),
                        typeof(LantarioZIBetaBinomialFitP),typeof(LantarioZTBetaBinomialFitP),typeof(LantarioZIBetaGeometricFitP),typeof(LantarioZTBetaGeometricFitP),typeof(LantarioZIBetaNegBinFitP),typeof(LantarioZTBetaNegBinFitP),typeof(LantarioZIBinomialFitP),typeof(LantarioZTBinomialFitP),typeof(LantarioZIDelaporteFitP),typeof(LantarioZTDelaporteFitP),typeof(LantarioZIGeometricFitP),typeof(LantarioZTGeometricFitP),
                        typeof(LantarioZILogarithmicFitP),typeof(LantarioZINegBinFitP),typeof(LantarioZTNegBinFitP),typeof(LantarioZISkellamFitP),typeof(LantarioZIPoissonFitP),typeof(LantarioZTPoissonFitP),typeof(LantarioZIPolyaFitP),typeof(LantarioZTPolyaFitP),

                        typeof(LantarioNormalFit), typeof(LantarioPERTFit), typeof(LantarioTriangleFit), typeof(LantarioUniformFit),
                        typeof(LantarioBernoulliFit),typeof(LantarioBetaFit),typeof(LantarioBeta4Fit),typeof(LantarioBetaBinomialFit),typeof(LantarioBetaGeometricFit),typeof(LantarioBetaNegBinFit),typeof(LantarioBetaSubjFit),typeof(LantarioBinomialFit),typeof(LantarioBradfordFit),typeof(LantarioBurntFingerPoissonFit),
                        typeof(LantarioBurrFit),typeof(LantarioCauchyFit),typeof(LantarioChiFit),typeof(LantarioChiSqFit),typeof(LantarioDagumFit),typeof(LantarioDelaporteFit),typeof(LantarioErfFit),typeof(LantarioErlangFit),typeof(LantarioErrorFit),typeof(LantarioExponFit),
                        typeof(LantarioExtValueMaxFit),typeof(LantarioExtValueMinFit),typeof(LantarioFFit),typeof(LantarioFatigueFit),typeof(LantarioGammaFit),typeof(LantarioGeometricFit),typeof(LantarioGEVFit),
                        typeof(LantarioGLogisticFit),typeof(LantarioGPDFit),typeof(LantarioHSFit),typeof(LantarioInvGaussFit),typeof(LantarioJohnsonBFit),typeof(LantarioJohnsonUFit),typeof(LantarioKumaraswamyFit), typeof(LantarioKumaraswamy4Fit),
                        typeof(LantarioLaplaceFit),typeof(LantarioLevyFit),typeof(LantarioLifetime2Fit),typeof(LantarioLifetime3Fit),typeof(LantarioLifetimeExpFit),typeof(LantarioLogarithmicFit),
                        typeof(LantarioLogGammaFit),typeof(LantarioLogisticFit),typeof(LantarioLogLaplaceFit),typeof(LantarioLogLogisticFit),
                        typeof(LantarioLognormalFit),typeof(LantarioLognormalBFit),typeof(LantarioLognormalEFit),typeof(LantarioLogTriangleFit),typeof(LantarioLogUniformFit),typeof(LantarioMaxwellFit),typeof(LantarioNCChiSqFit),typeof(LantarioNCFFit),typeof(LantarioNegBinFit),
                        typeof(LantarioNormalMixFit), typeof(LantarioParetoFit), typeof(LantarioPareto2Fit),
                        typeof(LantarioPearson5Fit),typeof(LantarioPearson6Fit),typeof(LantarioPoissonFit),typeof(LantarioPoissonUniformFit),typeof(LantarioPolyaFit),typeof(LantarioRayleighFit),typeof(LantarioReciprocalFit),typeof(LantarioSkellamFit),typeof(LantarioSkewNormalFit),typeof(LantarioSlashFit),typeof(LantarioStudentFit),typeof(LantarioStudent3Fit),typeof(LantarioWeibullFit),typeof(LantarioWeibull3Fit),
                        typeof(LantarioZIBetaBinomialFit),typeof(LantarioZTBetaBinomialFit),typeof(LantarioZIBetaGeometricFit),typeof(LantarioZTBetaGeometricFit),typeof(LantarioZIBetaNegBinFit),typeof(LantarioZTBetaNegBinFit),typeof(LantarioZIBinomialFit),typeof(LantarioZTBinomialFit),typeof(LantarioZIDelaporteFit),typeof(LantarioZTDelaporteFit),typeof(LantarioZIGeometricFit),typeof(LantarioZTGeometricFit),
                        typeof(LantarioZILogarithmicFit),typeof(LantarioZINegBinFit),typeof(LantarioZTNegBinFit),typeof(LantarioZISkellamFit),typeof(LantarioZIPoissonFit),typeof(LantarioZTPoissonFit),typeof(LantarioZIPolyaFit),typeof(LantarioZTPolyaFit),

                        typeof(LantarioSIC),typeof(LantarioAIC),typeof(LantarioHQIC),typeof(LantarioLLH),
                        typeof(LantarioCopulaBiClaytonFitP),typeof(LantarioCopulaBiFrankFitP),typeof(LantarioCopulaBiGumbelFitP),typeof(LantarioCopulaBiNormalFitP),typeof(LantarioCopulaBiTFitP), typeof(LantarioCopulaBiClaytonFit),typeof(LantarioCopulaBiFrankFit),typeof(LantarioCopulaBiGumbelFit),typeof(LantarioCopulaBiNormalFit),typeof(LantarioCopulaBiTFit), typeof(LantarioCopulaBiClaytonFitObject),typeof(LantarioCopulaBiFrankFitObject),typeof(LantarioCopulaBiGumbelFitObject),typeof(LantarioCopulaBiNormalFitObject),typeof(LantarioCopulaBiTFitObject),
                        typeof(LantarioCopulaMultiClaytonFitP),typeof(LantarioCopulaMultiFrankFitP),typeof(LantarioCopulaMultiGumbelFitP),typeof(LantarioCopulaMultiNormalFitP),typeof(LantarioCopulaMultiTFitP), typeof(LantarioCopulaMultiClaytonFit),typeof(LantarioCopulaMultiFrankFit),typeof(LantarioCopulaMultiGumbelFit),typeof(LantarioCopulaMultiNormalFit),typeof(LantarioCopulaMultiTFit), typeof(LantarioCopulaMultiClaytonFitObject),typeof(LantarioCopulaMultiFrankFitObject),typeof(LantarioCopulaMultiGumbelFitObject),typeof(LantarioCopulaMultiNormalFitObject),typeof(LantarioCopulaMultiTFitObject),
                        
                        typeof(LantarioTimeGBMFitObject), typeof(LantarioTimeSeasonalGBMFitObject), typeof(LantarioTimeAPARCHFitObject),typeof(LantarioTimeARCHFitObject),typeof(LantarioTimeAR1FitObject),typeof(LantarioTimeAR2FitObject),typeof(LantarioTimeARMAFitObject),typeof(LantarioTimeDeathFitObject),typeof(LantarioTimeEGARCHFitObject),typeof(LantarioTimeGARCHFitObject),typeof(LantarioTimeGBMAJFitObject),typeof(LantarioTimeGBMVRFitObject),typeof(LantarioTimeGBMAJVRFitObject),typeof(LantarioTimeMA1FitObject),typeof(LantarioTimeMA2FitObject),typeof(LantarioTimeYuleFitObject),typeof(LantarioTimeGBMFitP), typeof(LantarioTimeSeasonalGBMFitP), typeof(LantarioTimeAPARCHFitP),typeof(LantarioTimeARCHFitP),typeof(LantarioTimeAR1FitP),typeof(LantarioTimeAR2FitP),typeof(LantarioTimeARMAFitP),typeof(LantarioTimeDeathFitP),typeof(LantarioTimeEGARCHFitP),typeof(LantarioTimeGARCHFitP),typeof(LantarioTimeGBMAJFitP),typeof(LantarioTimeGBMVRFitP),typeof(LantarioTimeGBMAJVRFitP),typeof(LantarioTimeMA1FitP),typeof(LantarioTimeMA2FitP),typeof(LantarioTimeYuleFitP),
                        typeof(LantarioTimeGBMFit), typeof(LantarioTimeSeasonalGBMFit), typeof(LantarioTimeAPARCHFit),typeof(LantarioTimeARCHFit),typeof(LantarioTimeAR1Fit),typeof(LantarioTimeAR2Fit),typeof(LantarioTimeARMAFit),typeof(LantarioTimeDeathFit),typeof(LantarioTimeEGARCHFit),typeof(LantarioTimeGARCHFit),typeof(LantarioTimeGBMAJFit),typeof(LantarioTimeGBMVRFit),typeof(LantarioTimeGBMAJVRFit),typeof(LantarioTimeMA1Fit),typeof(LantarioTimeMA2Fit),typeof(LantarioTimeYuleFit),
                        typeof(LantarioTimeMultiAR1FitObject),typeof(LantarioTimeMultiAR2FitObject),typeof(LantarioTimeMultiGBMFitObject),typeof(LantarioTimeMultiGARCHFitObject),typeof(LantarioTimeMultiMA1FitObject),typeof(LantarioTimeMultiMA2FitObject),typeof(LantarioTimeMultiAR1FitP),typeof(LantarioTimeMultiAR2FitP),typeof(LantarioTimeMultiGBMFitP),typeof(LantarioTimeMultiGARCHFitP),typeof(LantarioTimeMultiMA1FitP),typeof(LantarioTimeMultiMA2FitP),typeof(LantarioTimeMultiAR1Fit),typeof(LantarioTimeMultiAR2Fit),typeof(LantarioTimeMultiGBMFit),typeof(LantarioTimeMultiGARCHFit),typeof(LantarioTimeMultiMA1Fit),typeof(LantarioTimeMultiMA2Fit),
                        typeof(LantarioCopulaData), typeof(LantarioCopulaDataSeries),
                        typeof(LantarioExtremeRange), typeof(LantarioSmallest), typeof(LantarioLargest), typeof(LantarioKthSmallest), typeof(LantarioKthLargest), typeof(LantarioSmallestSet), typeof(LantarioLargestSet),
                        typeof(LantarioTangentPortfolio), typeof(LantarioDepletion), typeof(LantarioDepletionTime), typeof(LantarioDepletionFlag), typeof(LantarioDepletionShortfall),
                        typeof(LantarioRuin), typeof(LantarioRuinTime), typeof(LantarioRuinSeverity), typeof(LantarioRuinMaxSeverity), typeof(LantarioRuinFlag), typeof(LantarioRuinNPV),
                        typeof(LantarioCorrMatrix), typeof(LantarioCorrMatrixU), typeof(LantarioCovToCorr), typeof(LantarioCorrToCov),
                        typeof(LantarioIntegrate), typeof(LantarioSID), typeof(LantarioSIDGetVarName), typeof(LantarioCLTSum), typeof(LantarioAggregateDeduct), typeof(LantarioAggregateProductObject), typeof(LantarioAggregateProduct), typeof(LantarioAggregateProductU), 
                        typeof(LantarioAggregateProductProb), typeof(LantarioAggregateProductProb10),
                        typeof(LantarioAggregateMoments), typeof(LantarioAggregateMultiMoments), typeof(LantarioAggregateTranche), typeof(LantarioBinomialP), typeof(LantarioCalibrate), typeof(LantarioCholesky), typeof(LantarioValidCorrmat), typeof(LantarioRank), typeof(LantarioShuffle),
                        typeof(LantarioMoments), typeof(LantarioMean), typeof(LantarioVariance), typeof(LantarioSkewness), typeof(LantarioKurtosis), typeof(LantarioCofV), typeof(LantarioStDev),
                        typeof(LantarioRawMoments), typeof(LantarioRawMoment1), typeof(LantarioRawMoment2), typeof(LantarioRawMoment3), typeof(LantarioRawMoment4),
                        typeof(LantarioDataMoments), typeof(LantarioDataMean), typeof(LantarioDataVariance), typeof(LantarioDataSkewness), typeof(LantarioDataKurtosis), typeof(LantarioDataStDev), typeof(LantarioDataCofV), typeof(LantarioDataMin), typeof(LantarioDataMax), typeof(LantarioDataPercentile), typeof(LantarioDataProbability), typeof(LantarioDataRawMoments), typeof(LantarioDataRow), typeof(LantarioDataRowCount), typeof(LantarioDataRowLabel), typeof(LantarioDataSample),
                        typeof(LantarioDescription), typeof(LantarioParameters),
                        typeof(LantarioDirichlet), typeof(LantarioDirichletProb), typeof(LantarioDirichletProb10), typeof(LantarioDiscreteFit), typeof(LantarioDiscreteFitProb), typeof(LantarioDiscreteFitProb10), 
                        typeof(LantarioDominance), typeof(LantarioEigenValues), typeof(LantarioEigenVectors), typeof(LantarioFrequency), typeof(LantarioFrequencyCumulA), typeof(LantarioFrequencyCumulD), typeof(LantarioIdentity),
                        typeof(LantarioInvMultiHypergeo), typeof(LantarioInvMultiHypergeo2), typeof(LantarioInvMultiHypergeoObject), typeof(LantarioInvMultiHypergeo2Object), typeof(LantarioMultiHypergeo), 
                        typeof(LantarioMultiHypergeoObject), typeof(LantarioMultiHypergeoProb), typeof(LantarioMultiHypergeoProb10),
                        typeof(LantarioMultinomial), typeof(LantarioMultinomialObject), typeof(LantarioMultinomialProb), typeof(LantarioMultinomialProb10), typeof(LantarioMultiNormal), typeof(LantarioMultiNormalObject), typeof(LantarioMultiNormalProb), typeof(LantarioMultiNormalProb10),typeof(LantarioNegMultinomial), typeof(LantarioNegMultinomialObject), typeof(LantarioNegMultinomial2), typeof(LantarioNegMultinomial2Object),
                        typeof(LantarioOgive1), typeof(LantarioOgive2), typeof(LantarioPoissonLambda), typeof(LantarioPrincipleEV), typeof(LantarioPrincipleEsscher), typeof(LantarioPrincipleRA), typeof(LantarioPrincipleStdev), typeof(LantarioRollingStats), typeof(LantarioKendallsTau),
                        typeof(LantarioMarkovMatrix), typeof(LantarioMin), typeof(LantarioMax), typeof(LantarioMeanExcessP), typeof(LantarioMeanExcessX), typeof(LantarioCVARp), typeof(LantarioCVARx),
                        typeof(LantarioNBootCofV), typeof(LantarioNBootKurtosis), typeof(LantarioNBootMean), typeof(LantarioNBootSkewness), typeof(LantarioNBootStdev), typeof(LantarioNBootVariance), typeof(LantarioNBootMoments), typeof(LantarioNBootPaired), typeof(LantarioNBootSeries),
                        typeof(LantarioNBootPercentile), typeof(LantarioSample), typeof(LantarioRunoff),
                        typeof(LantarioSixSigmaCp), typeof(LantarioSixSigmaCpk), typeof(LantarioSixSigmaCpkLower), typeof(LantarioSixSigmaCpkUpper), typeof(LantarioSixSigmaCpm), typeof(LantarioSixSigmaDefectPPM), typeof(LantarioSixSigmaDefectShiftPPM), 
                        typeof(LantarioSixSigmaDefectShiftPPMLower), typeof(LantarioSixSigmaDefectShiftPPMUpper), typeof(LantarioSixSigmaK), typeof(LantarioSixSigmaLowerBound), typeof(LantarioSixSigmaUpperBound),
                        typeof(LantarioSixSigmaProbDefectShift), typeof(LantarioSixSigmaProbDefectShiftLower), typeof(LantarioSixSigmaProbDefectShiftUpper), typeof(LantarioSixSigmaSigmaLevel), typeof(LantarioSixSigmaYield),
                        typeof(LantarioSixSigmaZlower), typeof(LantarioSixSigmaZmin), typeof(LantarioSixSigmaZupper),
                        typeof(LantarioSortA), typeof(LantarioSortD), typeof(LantarioSpearman), typeof(LantarioSpearmanU), typeof(LantarioThielU),
                        typeof(LantarioBMA), typeof(LantarioBMAU), typeof(LantarioBMAProb), typeof(LantarioBMAProb10), typeof(LantarioBMAObject), typeof(LantarioCopulaBMA), typeof(LantarioCopulaBMAObject), typeof(LantarioTimeBMA), typeof(LantarioTimeBMAObject),
                        typeof(LantarioOptimalFitObject), typeof(LantarioOptimalFit), typeof(LantarioCopulaOptimalFitObject), typeof(LantarioCopulaOptimalFit), typeof(LantarioTimeOptimalFitObject),
                        typeof(LantarioTimeOptimalFit), typeof(LantarioOptimalFitSIC), typeof(LantarioOptimalFitAIC), typeof(LantarioOptimalFitHQIC), typeof(LantarioOptimalFitLLH),
                        typeof(LantarioTimeEmpiricalFit), typeof(LantarioSpliceFitObject), typeof(LantarioSpliceFitP), typeof(LantarioSpliceFit), typeof(VosejSum), typeof(VosejSumInf), typeof(VosejkSum), typeof(VosejProduct), typeof(VosejkProduct),
                        typeof(LantarioODE), typeof(LantarioPKPDModel),
                        typeof(MRHighlightsCategories), typeof(MRHighlightCells) };
    }
}
