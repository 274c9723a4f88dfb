/*
 * Holds one cell's formula and the distribution calls found in it, and rebuilds the formula with
 * those calls regenerated. ParseCell must run after OriginalFormula is set. It locates each call,
 * skips calls nested inside one already taken, and records each ESADistributionFormula with its
 * span. The Make methods then splice rebuilt call text into OriginalFormula over those spans,
 * either for every call or for a single one.
 */
using System.Collections.Generic;
using UserInterface;

namespace CyvaTra;

public class ESARangeFormula
{
    public string Ref = "";
    public string OriginalFormula = "";
    public string NameGeneral = "";
    public int IdDistribution = -1;

    public List<ESADistributionFormula> Distributions = new List<ESADistributionFormula>();

    public string GetNameGeneral()
    {
        return NameGeneral;
    }

    public void Clear()
    {
        Distributions.Clear();
        OriginalFormula = "";
        Ref = "";
        IdDistribution = -1;
    }

    /// <summary>
    /// Returns false only for an empty formula; a formula with no keys, or whose calls all fail to
    /// parse, still returns true with an empty list.
    /// </summary>
    public bool ParseCell()
    {
        Distributions.Clear();

        string expr = OriginalFormula;

        if (string.IsNullOrEmpty(expr))
        {
            return false;
        }

        Utils.LantarioKeyInfo[] keys;

        if (!Utils.FindLantarioKeys_In_Expression(expr, out keys) || keys == null)
        {
            return true;
        }

        foreach (Utils.LantarioKeyInfo k in keys)
        {
            int pos = k.m_PosInExpression;

            if (pos < 0 || pos >= expr.Length)
            {
                continue;
            }

            string fn;
            string[] args;
            int posEnd;

            if (!Utils.GetFuncParams(expr, pos, out fn, out args, out posEnd) || posEnd < pos)
            {
                continue;
            }

            int start = pos;
            // Adding one to posEnd makes end exclusive, matching how Start and End are used by
            // Substring in the Make methods; it is clipped to the formula length.
            int end = posEnd + 1;

            if (end > expr.Length)
                end = expr.Length;

            bool skip = false;
            int j;

            // A call lying wholly inside an accepted span, such as one passed as an argument to
            // another, is not taken separately and stays part of the outer call's text.
            for (j = 0; j < Distributions.Count; j++)
                if (start >= Distributions[j].Start && end <= Distributions[j].End)
                {
                    skip = true;
                    break;
                }

            if (skip)
            {
                continue;
            }

            string token = expr.Substring(start, end - start);
            ESADistributionFormula item = new ESADistributionFormula();

            if (item.Parse(token, this, start, end))
                Distributions.Add(item);
        }

        return true;
    }

    public string MakeFormula_forAll()
    {
        string s = OriginalFormula;

        // Splicing from the last entry back keeps the Start and End of earlier entries valid when
        // entries are in increasing position order, since each replacement only shifts text after
        // its own start.
        for (int i = Distributions.Count - 1; i >= 0; i--)
        {
            ESADistributionFormula item = Distributions[i];

            if (item == null)
            {
                continue;
            }

            string head = s.Substring(0, item.Start);
            string rep = item.MakeDistribution();
            string tail = s.Substring(item.End);
            s = head + rep + tail;
        }

        return s;
    }

    public string MakeFormula_forInput(ESADistributionFormula input)
    {
        string s = OriginalFormula;

        if (input == null)
            return s;

        // A call parsed for another range carries offsets into a different formula, so the formula
        // is returned unchanged.
        if (input.OwnerRange != this)
            return s;

        string head = s.Substring(0, input.Start);
        string rep = input.MakeDistribution();
        string tail = s.Substring(input.End);
        return head + rep + tail;
    }

    public string MakeFormula()
    {
        return MakeFormula_forAll();
    }
}
