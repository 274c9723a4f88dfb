/*
 * Writes lists of CellFunc locations to disk in two formats, a binary stream and a UTF-8 text
 * file, and separately writes an integer index array as a count-prefixed binary file. Each
 * CellFunc contributes its own rectangle m_Location followed by the rectangles in
 * PrecedentRefsLocations, each written as a sheet index and two corner coordinates. The methods
 * share no state, and each one creates or overwrites its target file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;


namespace XLReaderLib.Cluster_optimization
{
    public static class CellFuncUtils
    {
        public static void SaveFuncsLocationsBinary(ref List<CellFunc> funcs, string fileName)
        {
            using (BinaryWriter writer = new BinaryWriter(File.Open(fileName, FileMode.Create)))
            {
                // The total function count comes first so a reader knows how many records follow.
                writer.Write(funcs.Count);
                foreach (var func in funcs)
                {
                    int precedentCount = 0;
                    // A null precedent list is treated as empty, so the record then holds only the
                    // function's own location.
                    if (func.PrecedentRefsLocations != null)
                        precedentCount = func.PrecedentRefsLocations.Count;
                    // The stored record length counts values, not bytes: six plus five for each
                    // precedent rectangle, so two precedents give 6 + 2 * 5 = 16.
                    int recordLength = 6 + precedentCount * 5;
                    writer.Write(recordLength);
                    CellFunc.TRect curr_loc = func.m_Location;
                    writer.Write(curr_loc.m_sheet_ind);
                    writer.Write(curr_loc.m_x1);
                    writer.Write(curr_loc.m_y1);
                    writer.Write(curr_loc.m_x2);
                    writer.Write(curr_loc.m_y2);
                    // Precedents follow in list order, each written with the same five fields as
                    // the location.
                    for (int ic = 0; ic < precedentCount; ic++)
                    {
                        curr_loc = func.PrecedentRefsLocations[ic];
                        writer.Write(curr_loc.m_sheet_ind);
                        writer.Write(curr_loc.m_x1);
                        writer.Write(curr_loc.m_y1);
                        writer.Write(curr_loc.m_x2);
                        writer.Write(curr_loc.m_y2);
                    }
                }
            }
        }

        public static bool SaveVolatileFuncsIndexes(int[] volatileFuncsIndexes, int cnt_indexes, string fileName)
        {
            // Each invalid argument returns false before the file is opened, so bad input creates
            // no file.
            if (volatileFuncsIndexes == null) // first parameter is null
                return false;
            if (cnt_indexes < 0) // second parameter less than zero
                return false;
            if (cnt_indexes > volatileFuncsIndexes.Length) // second parameter greater than array length
                return false; ;
            try
            {
                using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    using (BinaryWriter writer = new BinaryWriter(fs))
                    {
                        // Only the first cnt_indexes entries are written after the count, so with
                        // cnt_indexes zero the file holds just the count.
                        writer.Write(cnt_indexes);
                        for (int iWrite = 0; iWrite < cnt_indexes; iWrite++)
                        {
                            writer.Write(volatileFuncsIndexes[iWrite]);
                        }
                    }
                }
            }
            catch
            {
                // Any failure while creating or writing the file is reported as false instead of
                // being thrown.
                return false;
            }
            return true;
        }

        public static void SaveFuncsLocations(ref List<CellFunc> funcs, string fileName)
        {
            using (StreamWriter writer = new StreamWriter(fileName, false, System.Text.Encoding.UTF8))
            {
                foreach (var func in funcs)
                {
                    // Start of the location, store it as comma-separated values: sheet,x1,y1,x2,y2
                    CellFunc.TRect f_loc = func.m_Location;
                    var loc = string.Format(
                       $"{f_loc.m_sheet_ind},{f_loc.m_x1},{f_loc.m_y1},{f_loc.m_x2},{f_loc.m_y2}"); 
                    // saving function with multiple precedents as a multi-value string, ex: 1,1,1,1,1;1,2,2,2,2
                    var allPrec = new List<string>();
                    foreach (CellFunc.TRect prec in func.PrecedentRefsLocations) 
                    {
                        allPrec.Add(string.Format($"{prec.m_sheet_ind},{prec.m_x1},{prec.m_y1},{prec.m_x2},{prec.m_y2}"));
                    }

                    // With no precedents the joined string is empty and the line ends with the
                    // separator, for example "0,1,1,3,3 | ".
                    var precs = string.Join(";", allPrec); // <location> | <precedents>
                    writer.WriteLine(loc + " | " + precs);
                }
            }

        }




    }

}
