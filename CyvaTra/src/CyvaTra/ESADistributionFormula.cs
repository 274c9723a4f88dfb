/*
 * Parses one distribution call taken from a range's formula text into base parameters, an optional
 * U argument and named extension calls, then rebuilds the call with the stress options applied.
 * Parse must run first. It sets IdDistribution, Start and End, which MakeDistribution and the
 * owning ESARangeFormula use to splice the rebuilt call back into the formula. Extension calls are
 * kept as their full source text, so MakeDistribution can write them out again unchanged or swap
 * the bounds call for one built by MakeBoundsText.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UserInterface;

namespace CyvaTra;

public class ESADistributionFormula
{
    /// <summary>
    /// Full call text as it appeared in the owner's formula; it is returned unchanged whenever the
    /// call cannot be rebuilt.
    /// </summary>
    public string OriginalDistribution = "";
    public ESARangeFormula? OwnerRange = null;

    public bool UseStressTesting = true;
    public ESAStressOptions StressOptions = new ESAStressOptions();

    /// <summary>
    /// Start and End bound this call within the owner's OriginalFormula, with End exclusive, as
    /// ParseCell passes them; both stay -1 until Parse is called.
    /// </summary>
    public int Start = -1;
    public int End = -1;

    public int IdDistribution = -1;
    public string FunctionNameOriginal = "";
    public string FunctionNameNormalized = "";
    public int BaseParamCount = 0;
    public bool IsObject = false;

    public bool HasUSection = false;
    public List<string> BaseParams = new List<string>();
    /// <summary>
    /// U is the argument right after the base parameters, kept verbatim; HasUSection records
    /// whether the source had one, since U may be empty text either way.
    /// </summary>
    public string U = "";

    /// <summary>
    /// Each holds the whole extension call as written, e.g. "LantarioPBounds(0.05,0.95)", and is
    /// empty when absent; calls with any other name go to UnknownExt in source order.
    /// </summary>
    public string OriginalPBounds = "";
    public string OriginalXBounds = "";
    public string OriginalShift = "";
    public string OriginalStatic = "";
    public List<string> UnknownExt = new List<string>();

    /// <summary>
    /// Returns false on empty text, a null owner, text GetFuncParams cannot read or a name the
    /// distribution index does not know; the owner, text and span are stored before the name
    /// checks.
    /// </summary>
    public bool Parse(string lpDistribution, ESARangeFormula? pOwner, int nStart, int nEnd)
    {
        if (string.IsNullOrEmpty(lpDistribution) || pOwner == null)
        {
            return false;
        }

        OwnerRange = pOwner;
        OriginalDistribution = lpDistribution;
        Start = nStart;
        End = nEnd;

        string funcName;
        string[] parts;
        int posEndFunc;

        if (!Utils.GetFuncParams(lpDistribution, 0, out funcName, out parts, out posEndFunc))
        {
            return false;
        }

        if (parts == null)
            parts = new string[0];

        FunctionNameOriginal = funcName;
        // Leading '=' and spaces are stripped only for lookup; FunctionNameOriginal keeps them for
        // rebuilding.
        funcName = RemoveEqual(funcName);
        IsObject = false;

        // A trailing "Object" suffix is stripped case-insensitively and recorded in IsObject, so
        // "LantarioNormalObject" resolves the same index as "LantarioNormal".
        if (funcName.Length >= 6 && string.Equals(funcName.Substring(funcName.Length - 6), "Object", StringComparison.OrdinalIgnoreCase))
        {
            IsObject = true;
            funcName = funcName.Substring(0, funcName.Length - 6);
        }

        FunctionNameNormalized = funcName;

        string baseName = funcName;

        // The "Lantario" prefix is dropped only when something follows it, so a bare "Lantario" is looked
        // up unchanged.
        if (baseName.Length > 4 && baseName.StartsWith("Lantario", StringComparison.OrdinalIgnoreCase))
            baseName = baseName.Substring(4);

        IdDistribution = Utils.CYVATRA_GetDistributionIndex(baseName);

        if (IdDistribution < 0)
            return false;

        DistributionInfo di;
        // With no info for the index, BaseParamCount stays 0, so the first argument becomes U and
        // the rest are treated as extensions.
        if (DistributionInfo.GetDistributionInfo(IdDistribution, out di) && di != null)
            BaseParamCount = di.m_ParamsCount;
        else
            BaseParamCount = 0;

        int nParamCnt = parts.Length;
        int i;

        // Trace with BaseParamCount 2 and arguments "0","1","","LantarioShift(5)": BaseParams is 0
        // and 1, U is the empty third argument, and the fourth lands in OriginalShift. With fewer
        // arguments than BaseParamCount, BaseParams is simply shorter.
        for (i = 0; i < Math.Min(BaseParamCount, nParamCnt); i++)
            BaseParams.Add(parts[i]);

        if (nParamCnt > BaseParamCount)
        {
            U = parts[BaseParamCount];
            HasUSection = true;
        }

        for (i = BaseParamCount + 1; i < nParamCnt; i++)
        {
            // Blank extension slots are skipped, so they do not appear in the rebuilt call.
            string s = (parts[i] ?? "").Trim();

            if (s.Length == 0)
                continue;

            string name;
            string[] p;
            int pos;

            // Text GetFuncParams cannot read as a call is still kept in UnknownExt and written
            // back as is.
            if (!Utils.GetFuncParams(s, 0, out name, out p, out pos))
            {
                UnknownExt.Add(s);
                continue;
            }

            name = RemoveEqual(name);

            if (string.Equals(name, "LantarioPBounds", StringComparison.OrdinalIgnoreCase))
                OriginalPBounds = s;
            else if (string.Equals(name, "LantarioXBounds", StringComparison.OrdinalIgnoreCase))
                OriginalXBounds = s;
            else if (string.Equals(name, "LantarioShift", StringComparison.OrdinalIgnoreCase))
                OriginalShift = s;
            else if (string.Equals(name, "LantarioStatic", StringComparison.OrdinalIgnoreCase))
                OriginalStatic = s;
            else
                UnknownExt.Add(s);
        }

        return true;
    }

    /// <summary>
    /// Rebuilds the call from the name, the base parameters, then U and the extensions in a fixed
    /// order (bounds, shift, static, unknown), so the source's extension order is not kept.
    /// </summary>
    public string MakeDistribution()
    {
        if (IdDistribution < 0)
            return OriginalDistribution;

        // AltFormula replaces the whole call with the user's text when stress testing is on; an
        // empty alternative falls back to the original call rather than to a rebuild.
        if (StressOptions.StressType == ESAStressType.AltFormula)
        {
            if (UseStressTesting)
            {
                string alt = RemoveEqual((StressOptions.AltFormula ?? "").Trim());

                if (alt.Length != 0)
                    return alt;
            }

            return OriginalDistribution;
        }

        List<string> args = new List<string>();

        for (int i = 0; i < BaseParams.Count; i++)
            args.Add(BaseParams[i]);

        bool stress = UseStressTesting;
        bool extrasPresent = OriginalPBounds.Length != 0 || OriginalXBounds.Length != 0 || OriginalShift.Length != 0 || OriginalStatic.Length != 0 || UnknownExt.Count != 0;
        // Any extension forces U to be written, because extensions are positional after it; with
        // no U in the source an empty argument is emitted, e.g.
        // "LantarioNormal(0,1,,LantarioPBounds(0.05,0.95))".
        bool hasU = HasUSection || extrasPresent || stress;

        if (hasU)
        {
            args.Add(U);

            // With stress testing on, a bounds call built from StressOptions takes the place of
            // any source PBounds or XBounds; otherwise at most one source bounds call is kept,
            // with PBounds preferred over XBounds.
            if (UseStressTesting)
            {
                args.Add(MakeBoundsText(StressOptions.Min, StressOptions.Max, StressOptions.StressType));
            }
            else
            {
                if (OriginalPBounds.Length != 0)
                    args.Add(OriginalPBounds);
                else if (OriginalXBounds.Length != 0)
                    args.Add(OriginalXBounds);
            }

            if (OriginalShift.Length != 0)
                args.Add(OriginalShift);

            if (OriginalStatic.Length != 0)
                args.Add(OriginalStatic);

            for (int j = 0; j < UnknownExt.Count; j++)
                args.Add(UnknownExt[j]);
        }

        // FunctionNameOriginal still carries any leading '=' and the Object suffix, so the name is
        // written back as typed.
        return FunctionNameOriginal + "(" + JoinParams(args) + ")";
    }

    /// <summary>
    /// Yields the owner's whole formula with only this call rebuilt, or just the original call text
    /// when there is no owner.
    /// </summary>
    public string MakeOwnerFormula()
    {
        if (OwnerRange == null)
            return OriginalDistribution;

        return OwnerRange.MakeFormula_forInput(this);
    }

    public string GetDistributionFormula()
    {
        return OriginalDistribution;
    }

    /// <summary>
    /// A lone distribution is shown by the range name alone; otherwise the call text is appended,
    /// e.g. "Sales / LantarioNormal(0,1)".
    /// </summary>
    public string GetName()
    {
        if (OwnerRange != null && OwnerRange.Distributions.Count == 1)
        {
            return OwnerRange.NameGeneral;
        }
        else
        {
            string name = OwnerRange != null ? OwnerRange.NameGeneral : "";
            return name + " / " + GetDistributionFormula();
        }
    }

    /// <summary>
    /// Any stress type other than XBounds yields a PBounds call; e.g. min 0.05 and max 0.95 with
    /// PBounds give "LantarioPBounds(0.05,0.95)".
    /// </summary>
    public static string MakeBoundsText(double minV, double maxV, ESAStressType stressType)
    {
        string vmin = FormatLantarioVal(minV);
        string vmax = FormatLantarioVal(maxV);

        if (stressType == ESAStressType.XBounds)
            return "LantarioXBounds(" + vmin + "," + vmax + ")";

        return "LantarioPBounds(" + vmin + "," + vmax + ")";
    }

    public static string JoinParams(List<string> arr)
    {
        return string.Join(",", arr);
    }

    /// <summary>
    /// Invariant culture keeps '.' as the decimal separator, so commas only ever split arguments.
    /// G12 gives up to twelve significant digits. Exponent output such as "1E-05" for 0.00001 is
    /// rewritten in fixed notation with up to twelve decimals, so magnitudes below about 5e-13
    /// print as zero.
    /// </summary>
    public static string FormatLantarioVal(double v)
    {
        string s = v.ToString("G12", CultureInfo.InvariantCulture);

        if (s.IndexOf('E') >= 0 || s.IndexOf('e') >= 0)
            s = v.ToString("0.############", CultureInfo.InvariantCulture);

        return s;
    }

    /// <summary>
    /// Skips any mix of leading '=' and whitespace, e.g. " = =Normal" becomes "Normal"; null
    /// becomes an empty string.
    /// </summary>
    private static string RemoveEqual(string s)
    {
        if (string.IsNullOrEmpty(s))
            return s ?? "";

        int pos = 0;

        while (pos < s.Length && (s[pos] == '=' || char.IsWhiteSpace(s[pos])))
            pos++;

        return s.Substring(pos);
    }
}
