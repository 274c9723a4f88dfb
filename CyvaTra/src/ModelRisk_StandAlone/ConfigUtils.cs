/*
 * Reads app settings from the application config file on every property access, with fallbacks for
 * missing keys.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging.Abstractions;
using System.Configuration;



namespace ModelRisk_StandAlone
{
    public static class ConfigUtils
    {
        /// <summary>
        /// A missing or empty value gives false; any other value must parse as true or false, or
        /// Convert.ToBoolean throws.
        /// </summary>
        public static bool UseExternalPathToDll =>
            !string.IsNullOrEmpty(ConfigurationManager.AppSettings["UseExternalPathToDll"])
                ? Convert.ToBoolean(ConfigurationManager.AppSettings["UseExternalPathToDll"])
                : false;
        public static string ApplicationFolderPath => ConfigurationManager.AppSettings["ApplicationFolderPath"] ?? string.Empty;
        /// <summary>
        /// Only a missing key falls back to 5005; an empty or non-numeric value throws
        /// FormatException.
        /// </summary>
        public static int GRPCPort => Convert.ToInt32(ConfigurationManager.AppSettings["GRPCPort"] ?? "5005");
        public static string GRPCHost => ConfigurationManager.AppSettings["GRPCHost"] ?? "localhost";
    }
}
