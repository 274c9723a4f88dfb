/*
 * Holds a fixed catalogue of the distribution functions on offer, one row per function, giving its
 * name, its parameter names in call order, an example argument string and whether it can be fitted
 * to data. The code has no methods: other code reads the single static array and builds calls,
 * argument prompts or fitting lists from it. The array is filled once, by its field initializer,
 * before the class is first used, and no shown code changes it afterwards. The class holds no
 * instance state, so creating an instance of it gives access to nothing more.
 */
namespace CyvaTra
{
    /// <summary>
    /// Every row has between one and six parameters; GTU and SplitTriangle are the only
    /// six-parameter rows. No two rows share a name, even ignoring case, so an exact lookup finds
    /// at most one row. A prefix or StartsWith match can pick the wrong row, though: "LantarioBeta"
    /// is a prefix of "LantarioBeta4" and five other names, and "LantarioChi" is a prefix of
    /// "LantarioChiSq". The nested calls in the Deduct and RiskEvent example values use names
    /// ending in "Object", such as "LantarioBeta4Object", and no row has that name.
    /// </summary>
    class DistrDecls
    {
        /// <summary>
        /// One catalogue row. The compiler does not tie count to args, so every row must keep count
        /// equal to args.Length. Parameter names are kept exactly as written, some with a leading
        /// space such as " Lambda2", so a trimmed or case-sensitive comparison of these names would
        /// behave differently from the raw text. values is the example argument list as one
        /// comma-separated string, e.g. "3,4,-3,5" for four parameters. It is not always plain
        /// numbers: it can hold a nested call such as "LantarioLognormalObject(100,30)" or an array
        /// literal in braces, so splitting it on commas will not always give count pieces. HaveFit
        /// marks whether the distribution may be fitted to data; rows with false, such as the PERT,
        /// triangle and "Alt" forms, must be left out wherever fitting is offered.
        /// </summary>
        public struct Distr { public string name; public int count; public string[] args; public string values; public bool HaveFit; }
        /// <summary>
        /// The array is readonly but its elements are mutable structs, so code holding the array
        /// can still overwrite a row or one of its fields. Each element read out of the array is a
        /// copy, and changing that copy leaves the table as it was. Rows are in rough alphabetical
        /// order, but the zero-inflated (ZI) and zero-truncated (ZT) forms are grouped at the end,
        /// so nothing may assume the array is sorted by name. The position of a row in the array
        /// carries no meaning that the code relies on.
        /// </summary>
        public static readonly Distr[] distrs = new Distr[] {
            new Distr {HaveFit=true, name= "LantarioBernoulli", count= 1, args=new string[1]{ "p"}, values= "0.5"},
            new Distr {HaveFit=true, name= "LantarioBeta", count= 2, args=new string[2]{ "alpha", "beta"}, values= "3,4"},
            new Distr {HaveFit=true, name= "LantarioBeta4", count= 4, args=new string[4]{ "alpha", "beta", "minimum", "maximum"}, values= "3,4,-3,5"},
            new Distr {HaveFit=true, name= "LantarioBetaBinomial", count= 3, args=new string[3]{ "n", "alpha", "beta"}, values= "5,3,4"},
            new Distr {HaveFit=true, name= "LantarioBetaGeometric", count= 2, args=new string[2]{ "alpha", "beta"}, values= "2,2.5"},
            new Distr {HaveFit=true, name= "LantarioBetaNegBin", count= 3, args=new string[3]{ "s", "alpha", "beta"}, values= "1,1,3"},
            new Distr {HaveFit=true, name= "LantarioBetaSubj", count= 4, args=new string[4]{ "mode", "mean", "minimum", "maximum"}, values= "3.2,3,0,5"},
            new Distr {HaveFit=true, name= "LantarioBinomial", count= 2, args=new string[2]{ "n", "p"}, values= "5,0.5"},
            new Distr {HaveFit=true, name= "LantarioBradford", count= 3, args=new string[3]{ "theta", "minimum", "maximum"}, values= "3,0,4"},
            new Distr {HaveFit=true, name= "LantarioBurntFingerPoisson", count= 2, args=new string[2]{ "Lambda1", " Lambda2"}, values= "5,2"},
            new Distr {HaveFit=true, name= "LantarioBurr", count= 4, args=new string[4]{ "a", "b", "c", "d"}, values= "0,1,4,1"},
            new Distr {HaveFit=true, name= "LantarioCauchy", count= 2, args=new string[2]{ "a", "b"}, values= "1,0.1"},
            new Distr {HaveFit=true, name= "LantarioChi", count= 1, args=new string[1]{ "nu"}, values= "2"},
            new Distr {HaveFit=true, name= "LantarioChiSq", count= 1, args=new string[1]{ "nu"}, values= "3"},
            new Distr {HaveFit=true, name= "LantarioDagum", count= 3, args=new string[3]{ "a", "b", "p"}, values= "4,1,1"},
            new Distr {HaveFit=false, name= "LantarioDeduct", count= 4, args=new string[4]{ "distribution", "deductible", "maxlimit", "zeros"}, values= "LantarioLognormalObject(100,30),50,70,0"},
            new Distr {HaveFit=true, name= "LantarioDelaporte", count= 3, args=new string[3]{ "alpha", "beta", "lambda"}, values= "0,1,2"},
            new Distr {HaveFit=true, name= "LantarioErf", count= 1, args=new string[1]{ "h"}, values= "1"},
            new Distr {HaveFit=true, name= "LantarioErlang", count= 2, args=new string[2]{ "m", "beta"}, values= "1,0.5"},
            new Distr {HaveFit=true, name= "LantarioError", count= 3, args=new string[3]{ "mu", "sigma", "nu"}, values= "1,1,5"},
            new Distr {HaveFit=true, name= "LantarioExpon", count= 1, args=new string[1]{ "beta"}, values= "1"},
            new Distr {HaveFit=true, name= "LantarioExtValueMax", count= 2, args=new string[2]{ "a", "b"}, values= "1,1"},
            new Distr {HaveFit=true, name= "LantarioExtValueMin", count= 2, args=new string[2]{ "a", "b"}, values= "1,1"},
            new Distr {HaveFit=true, name= "LantarioF", count= 2, args=new string[2]{ "nu1", "nu2"}, values= "4,40"},
            new Distr {HaveFit=true, name= "LantarioFatigue", count= 3, args=new string[3]{ "alpha", "beta", "gamma"}, values= "0,1,0.5"},
            new Distr {HaveFit=true, name= "LantarioGamma", count= 2, args=new string[2]{ "alpha", "beta"}, values= "2,0.4"},
            new Distr {HaveFit=true, name= "LantarioGeometric", count= 1, args=new string[1]{ "p"}, values= "0.5"},
            new Distr {HaveFit=true, name= "LantarioGEV", count= 3, args=new string[3]{ "a", "b", "c"}, values= "8,3,0.4"},
            new Distr {HaveFit=true, name= "LantarioGLogistic", count= 3, args=new string[3]{ "alpha", "beta", "gamma"}, values= "2,1,10"},
            new Distr {HaveFit=true, name= "LantarioGPD", count= 3, args=new string[3]{ "a", "b","c"}, values= "0,2,0.3"},
            new Distr {HaveFit=false, name= "LantarioGTU", count= 6, args=new string[6]{ "min", "leftmode", "rightmode","max", "m", "n"}, values= "1,3,4,10,2,2"},
            new Distr {HaveFit=true, name= "LantarioHS", count= 2, args=new string[2]{ "mu", "sigma"}, values= "1,1"},
            new Distr {HaveFit=false, name= "LantarioHypergeo", count= 3, args=new string[3]{ "n", "D", "M"}, values= "5,6,12"},
            new Distr {HaveFit=false, name= "LantarioHypergeoD", count= 3, args=new string[3]{ "s", "n", "M"}, values= "1,3,10"},
            new Distr {HaveFit=false, name= "LantarioHypergeoM", count= 4, args=new string[4]{ "s", "n", "M", " max"}, values= "1,3,5,60"},
            new Distr {HaveFit=true, name= "LantarioInvGauss", count= 2, args=new string[2]{ "mu", "lambda"}, values= "1,2"},
            new Distr {HaveFit=false, name= "LantarioInvHypergeo", count= 3, args=new string[3]{ "s", "D", "M"}, values= "4,8,12"},
            new Distr {HaveFit=true, name= "LantarioJohnsonB", count= 4, args=new string[4]{ "alpha1", "alpha2", "minimum", "maximum"}, values= "0.1,1,0.01,2"},
            new Distr {HaveFit=true, name= "LantarioJohnsonU", count= 4, args=new string[4]{ "alpha1", "alpha2", "beta", "gamma"}, values= "1,3,2,1"},
            new Distr {HaveFit=false, name= "LantarioKernelCU", count= 1, args=new string[1]{ "Data"}, values= "{0.635259302,0.593423265,0.415528742,3.764346878,11.03009399}"},
            new Distr {HaveFit=true, name= "LantarioKumaraswamy", count= 2, args=new string[2]{ "alpha", "beta"}, values= "1.5,3"},
            new Distr {HaveFit=true, name= "LantarioKumaraswamy4", count= 4, args=new string[4]{ "alpha", "beta", "min","max"}, values= "5,2,-3,5"},
            new Distr {HaveFit=true, name= "LantarioLaplace", count= 2, args=new string[2]{ "mu", "sigma"}, values= "1,1"},
            new Distr {HaveFit=true, name= "LantarioLevy", count= 2, args=new string[2]{ "c", "a"}, values= "0.1,0.1"},
            new Distr {HaveFit=true, name= "LantarioLifetime2", count= 2, args=new string[2]{ "a", "b"}, values= "1,2"},
            new Distr {HaveFit=true, name= "LantarioLifetime3", count= 3, args=new string[3]{ "a", "b", "c"}, values= "0.55,-0.2,0.02"},
            new Distr {HaveFit=true, name= "LantarioLifetimeExp", count= 2, args=new string[2]{ "a", "b"}, values= "-6,5"},
            new Distr {HaveFit=true, name= "LantarioLogarithmic", count= 1, args=new string[1]{ "theta"}, values= "0.5"},
            new Distr {HaveFit=true, name= "LantarioLogGamma", count= 3, args=new string[3]{ "alpha", "beta", "lambda"}, values= "10,0.01,0"},
            new Distr {HaveFit=true, name= "LantarioLogistic", count= 2, args=new string[2]{ "alpha", "beta"}, values= "1,0.5"},
            new Distr {HaveFit=true, name= "LantarioLogLaplace", count= 3, args=new string[3]{ "alpha", "beta", "delta"}, values= "3,2,1"},
            new Distr {HaveFit=true, name= "LantarioLogLogistic", count= 2, args=new string[2]{ "alpha", "beta"}, values= "10,4"},
            new Distr {HaveFit=false, name= "LantarioLogLogisticAlt", count= 5, args=new string[5]{ "value1", "probability1", "value2", "probability2", "minimum"}, values= "10,0.01,17,0.95,0"},
            new Distr {HaveFit=true, name= "LantarioLognormal", count= 2, args=new string[2]{ "mu", "sigma"}, values= "5,2"},
            new Distr {HaveFit=false, name= "LantarioLognormalAlt", count = 5, args = new string[5]{ "value1", "probability1", "value2", "probability2", "minimum"}, values = "10,0.01,17,0.95,0"},
            new Distr {HaveFit=true, name= "LantarioLognormalB", count= 3, args=new string[3]{ "mu", "sigma","Base"}, values= "0.5,0.05,10"},
            new Distr {HaveFit=true, name= "LantarioLognormalE", count= 2, args=new string[2]{ "mu", "sigma"}, values= "1,0.3"},
            new Distr {HaveFit=true, name= "LantarioLogTriangle", count= 3, args=new string[3]{ "min", "mode", "max"}, values= "1,2,3"},
            new Distr {HaveFit=true, name= "LantarioLogUniform", count= 2, args=new string[2]{ "min", "max"}, values= "1,3"},
            new Distr {HaveFit=true, name= "LantarioMaxwell", count= 1, args=new string[1]{ "a"}, values= "1"},
            new Distr {HaveFit=false, name= "LantarioModPERT", count= 4, args=new string[4]{ "minimum", "mode", "maximum","gamma"}, values= "0,2,4,2"},
            new Distr {HaveFit=true, name= "LantarioNCChiSq", count= 2, args=new string[2]{ "nu", "NCP"}, values= "5,2"},
            new Distr {HaveFit=true, name= "LantarioNCF", count= 3, args=new string[3]{ "nu1", "nu2", "NCP"}, values= "10,20,15"},
            new Distr {HaveFit=true, name= "LantarioNegBin", count= 2, args=new string[2]{ "s", "p"}, values= "6,0.8"},
            new Distr {HaveFit=true, name= "LantarioNormal", count= 2, args=new string[2]{ "mu", "sigma"}, values= "0,1"},
            new Distr {HaveFit=false, name= "LantarioNormalAlt", count= 4, args=new string[4]{ "Value1", "Prob1", "Value2","Prob2"}, values= "1,0.5,2,0.85"},
            new Distr {HaveFit=true, name= "LantarioNormalMix", count= 3, args=new string[3]{ "mu", "sigma","excesskurt"}, values= "1,2,2"},
            new Distr {HaveFit=true, name= "LantarioPareto", count= 2, args=new string[2]{ "theta", "a"}, values= "5,2"},
            new Distr {HaveFit=true, name= "LantarioPareto2", count= 2, args=new string[2]{ "b", "q"}, values= "12,6"},
            new Distr {HaveFit=true, name= "LantarioPearson5", count= 2, args=new string[2]{ "alpha", "beta"}, values= "3,2"},
            new Distr {HaveFit=true, name= "LantarioPearson6", count= 3, args=new string[3]{ "alpha1", "alpha2", "beta"}, values= "2,5,1"},
            new Distr {HaveFit=false, name= "LantarioPERT", count= 3, args=new string[3]{ "minimum", "mode", "maximum"}, values= "1,4,6"},
            new Distr {HaveFit=false, name= "LantarioPERTAlt", count= 5, args=new string[5]{ "low", "mode", "high", "lowP","highP"}, values= "1,2,3,0.49,0.99"},
            new Distr {HaveFit=true, name= "LantarioPoisson", count= 1, args=new string[1]{ "lambda"}, values= "2"},
            new Distr {HaveFit=true, name= "LantarioPoissonUniform", count= 2, args=new string[2]{ "Min", " Max"}, values= "1,2"},
            new Distr {HaveFit=true, name= "LantarioPolya", count= 2, args=new string[2]{ "alpha", "beta"}, values= "2,0.5"},
            new Distr {HaveFit=true, name= "LantarioRayleigh", count= 1, args=new string[1]{ "b"}, values= "1"},
            new Distr {HaveFit=true, name= "LantarioReciprocal", count= 2, args=new string[2]{ "a", "b"}, values= "0.5,2"},
            new Distr {HaveFit=false, name= "LantarioRiskEvent", count= 2, args=new string[2]{ "probability", "Impact"}, values= "0.5,LantarioBeta4Object(3,4,0,20)"},
            new Distr {HaveFit=true, name= "LantarioSkellam", count= 2, args=new string[2]{ "Lambda1", " Lambda2"}, values= "20,10"},
            new Distr {HaveFit=true, name= "LantarioSkewNormal", count= 3, args=new string[3]{ "mu", " sigma", " alpha"}, values= "0,1,1"},
            new Distr {HaveFit=true, name= "LantarioSlash", count= 2, args=new string[2]{ "mode", "scale"}, values= "4,4"},
            new Distr {HaveFit=false, name= "LantarioSplitTriangle", count= 6, args=new string[6]{ "low", "medium", "high","lowP","mediumP","highP"}, values= "2,3,5,0.1,0.5,0.9"},
            new Distr {HaveFit=false, name= "LantarioStepUniform", count= 3, args=new string[3]{ "min", "max", "step"}, values= "1,6,1"},
            new Distr {HaveFit=true, name= "LantarioStudent", count= 1, args=new string[1]{ "nu"}, values= "3"},
            new Distr {HaveFit=true, name= "LantarioStudent3", count= 3, args=new string[3]{ "mu", "sigma", "nu"}, values= "2,3,10"},
            new Distr {HaveFit=false, name= "LantarioThreePointEstimate", count= 4, args=new string[4]{ "minimum", "mode", "X", "P"}, values= "2,5,7,0.9"},
            new Distr {HaveFit=false, name= "LantarioTriangle", count= 3, args=new string[3]{ "minimum", "mode", "maximum"}, values= "1,3,5"},
            new Distr {HaveFit=false, name= "LantarioTriangleAlt", count= 5, args=new string[5]{ "low", "mode", "high", "lowP","highP"}, values= "1,2,6,0.05,0.95"},
            new Distr {HaveFit=false, name= "LantarioUniform", count= 2, args=new string[2]{ "minimum", "maximum"}, values= "1,5"},
            new Distr {HaveFit=true, name= "LantarioWeibull", count= 2, args=new string[2]{ "alpha", "beta"}, values= "2,2"},
            new Distr {HaveFit=true, name= "LantarioWeibull3", count= 3, args=new string[3]{ "alpha", "beta","theta"}, values= "2,2,0"},
            new Distr {HaveFit=false, name= "LantarioWeibullAlt", count= 5, args=new string[5]{ "value1", "probability1", "value2","probability2","minimum"}, values= "10,0.01,17,0.95,0"},
            new Distr {HaveFit=true, name= "LantarioZIBetaBinomial", count= 4, args=new string[4]{ "n", "alpha","beta","pi"}, values= "5,3,4,0.7"},
            new Distr {HaveFit=true, name= "LantarioZTBetaBinomial", count= 3, args=new string[3]{ "n", "alpha", "beta"}, values= "5,3,4"},
            new Distr {HaveFit=true, name= "LantarioZIBetaGeometric", count= 3, args=new string[3]{ "alpha", "beta","pi"}, values= "2,2.5,0.7"},
            new Distr {HaveFit=true, name= "LantarioZTBetaGeometric", count= 2, args=new string[2]{ "alpha", "beta"}, values= "2,2.5"},
            new Distr {HaveFit=true, name= "LantarioZIBetaNegBin", count= 4, args=new string[4]{ "s", "alpha","beta","pi"}, values= "5,10,12,0.7"},
            new Distr {HaveFit=true, name= "LantarioZTBetaNegBin", count= 3, args=new string[3]{ "s", "alpha", "beta"}, values= "5,10,12"},
            new Distr {HaveFit=true, name= "LantarioZIBinomial", count= 3, args=new string[3]{ "n", "p","pi"}, values= "5,0.5,0.7"},
            new Distr {HaveFit=true, name= "LantarioZTBinomial", count= 2, args=new string[2]{ "n", "p"}, values= "5,0.5"},
            new Distr {HaveFit=true, name= "LantarioZIDelaporte", count= 4, args=new string[4]{ "alpha", "beta","lambda","pi"}, values= "0,1,2,0.7"},
            new Distr {HaveFit=true, name= "LantarioZTDelaporte", count= 3, args=new string[3]{ "alpha", "beta","lambda"}, values= "0,1,2"},
            new Distr {HaveFit=true, name= "LantarioZIGeometric", count= 2, args=new string[2]{ "p", "pi"}, values= "0.5,0.7"},
            new Distr {HaveFit=true, name= "LantarioZTGeometric", count= 1, args=new string[1]{ "p"}, values= "0.5"},
            new Distr {HaveFit=false, name= "LantarioZIHypergeo", count= 4, args=new string[4]{ "n", "d","m","pi"}, values= "5,6,12,0.7"},
            new Distr {HaveFit=false, name= "LantarioZTHypergeo", count= 3, args=new string[3]{ "n", "d","m"}, values= "5,6,12"},
            new Distr {HaveFit=false, name= "LantarioZIInvHypergeo", count= 4, args=new string[4]{ "s", "d","m","pi"}, values= "5,10,20,0.7"},
            new Distr {HaveFit=false, name= "LantarioZTInvHypergeo", count= 3, args=new string[3]{ "s", "d","m"}, values= "5,10,20"},
            new Distr {HaveFit=true, name= "LantarioZILogarithmic", count= 2, args=new string[2]{ "theta", "pi"}, values= "0.5,0.7"},
            new Distr {HaveFit=true, name= "LantarioZINegBin", count= 3, args=new string[3]{ "s", "p","pi"}, values= "5,0.5,0.7"},
            new Distr {HaveFit=true, name= "LantarioZTNegBin", count= 2, args=new string[2]{ "s", "p"}, values= "5,0.5"},
            new Distr {HaveFit=true, name= "LantarioZISkellam", count= 3, args=new string[3]{ "Lambda1", " Lambda2"," P"}, values= "4,4,0.8"},
            new Distr {HaveFit=true, name= "LantarioZIPoisson", count= 2, args=new string[2]{ "lambda", "pi"}, values= "0.5,0.7"},
            new Distr {HaveFit=true, name= "LantarioZTPoisson", count= 1, args=new string[1]{ "lambda"}, values= "0.5"},
            new Distr {HaveFit=true, name= "LantarioZIPolya", count= 3, args=new string[3]{ "alpha", "beta","pi"}, values= "2,2.5,0.7"},
            new Distr {HaveFit=true, name= "LantarioZTPolya", count= 2, args=new string[2]{ "alpha", "beta"}, values= "2,2.5"},
        };
    }
}
