/*
 * Creates a folder tree under a caller-supplied root and hands each path to CyvaTra, logging each
 * step through LogHelper.Logger when one is set. InitPaths runs the sequence, and CreateDirectory
 * does the work for one folder. CreateDirectory catches and logs any exception, so one folder that
 * fails does not stop the later ones.
 */
using System;
using System.IO;
using Microsoft.Extensions.Logging;
using CyvaTra;

namespace CYVATRA
{
    public static class CyvaTraInit
    {
        /// <summary>
        /// Creates SimFolders, SimFolders\Sim and UsersFolder under AppDataFolder and registers
        /// each with CyvaTra. Each folder is created before it is registered, so the library is never
        /// pointed at a path this call failed to attempt.
        /// </summary>
        public static void InitPaths(string AppDataFolder, string SidLibraryFolder = null)
        {
            CreateDirectory(Path.Combine(AppDataFolder, "SimFolders"));
            LogHelper.Logger?.LogInformation("AppData Folder - " + AppDataFolder + @"\SimFolders");
            CyvaTra.CyvaTra.CYVATRA_SetAppDataFolder(Path.Combine(AppDataFolder, "SimFolders"));

            CreateDirectory(Path.Combine(AppDataFolder, "SimFolders", "Sim"));
            LogHelper.Logger?.LogInformation("Simulation Folder - " + AppDataFolder + @"\SimFolders\Sim");
            CyvaTra.CyvaTra.CYVATRA_SetSimulationFolder(Path.Combine(AppDataFolder, "SimFolders", "Sim"));


            CreateDirectory(Path.Combine(AppDataFolder, "UsersFolder"));
            LogHelper.Logger?.LogInformation("Users Folder - " + AppDataFolder + @"\UsersFolder");
            CyvaTra.CyvaTra.CYVATRA_SetFolder_UserDocs(Path.Combine(AppDataFolder, "UsersFolder"));

            // The SID library folder is only registered, never created here, and it is skipped
            // entirely when the argument is null or empty.
            if (!string.IsNullOrEmpty(SidLibraryFolder))
            {
                LogHelper.Logger?.LogInformation("SID's path - " + SidLibraryFolder);
                CyvaTra.CyvaTra.SIDLibrary_SetLibraryFolder(SidLibraryFolder);


            }

        }
        /// <summary>
        /// Returns true when the directory already exists or was just created, and false after
        /// logging any exception. Only a newly created folder gets the success log entry.
        /// </summary>
        private static bool CreateDirectory(string Path)
        {
            try
            {
                if (!Directory.Exists(Path))
                {
                    Directory.CreateDirectory(Path);
                    LogHelper.Logger?.LogInformation("Folder \"" + Path + "\" successfully created");
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Logger?.LogError(ex, "Folder creating");
                return false;
            }
        }




    }
}
