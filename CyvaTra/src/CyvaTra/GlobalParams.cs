namespace CyvaTra
{
    /// <summary>
    /// The name of the native core library, for the DllImport attributes that name it through a
    /// constant.
    /// </summary>
    public static class GlobalParams
    {
        public const string CoreDLLName = "ModelRisk_CoreForLIB.dll";
    }

    /// <summary>
    /// The library the sampling functions are imported from: the same native core.
    /// </summary>
    public static class InitDLLib
    {
        public const string DllName = "ModelRisk_CoreForLIB.dll";
    }

    /// <summary>
    /// The copula families of the multivariate copula fits, in the order of Utils.CopulaTypes
    /// (0 = Clayton ... 4 = T).
    /// </summary>
    public enum copula_type : int
    {
        clayton,
        frank,
        gumbel,
        normal,
        t_copula
    }
}
