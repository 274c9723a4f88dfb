/*
 * Reads up to four optional extra arguments that follow a distribution's base parameters and
 * records the bounds, shift, static value or name they encode in public fields. The constructor
 * fixes the four argument positions. ReflectDistribBounds then walks them and passes each string
 * to ProcessSlotString, which decodes it with CEncodeBoundsAndShift and routes it to SetXBounds,
 * SetPBounds, SetShift, SetStaticValue or the name fields. A setting given twice fails the whole
 * call and leaves its message in Error. MakeString later turns the recorded bounds, shift and
 * static value back into formula argument text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    internal class CDistrExtendedParams
    {
        public int m_BaseParametersCount = 0;
        /// <summary>
        /// First of four consecutive argument positions scanned by ReflectDistribBounds; m_ind2 to
        /// m_ind4 follow it directly.
        /// </summary>
        public int m_ind1 = -1;
        public int m_ind2;
        public int m_ind3;
        public int m_ind4;

        /// <summary>
        /// Message of the last failed check; it is set only on failure and never cleared, so read
        /// it only after a false return.
        /// </summary>
        public string Error = "";

        /// <summary>
        /// -1 means no bounds. 3 means PBounds, or XBounds with both limits infinite. Other values
        /// mean XBounds, where the value 2 flags an infinite minimum and the value 1 an infinite
        /// maximum, so 0 means both limits are finite. Only element 0 is used, as in the other
        /// one-element arrays here.
        /// </summary>
        public int[] pBoundsMode = new int[1] { -1 };               //for XBounds/PBounds
        public double[] pMin = new double[1];                       //for XBounds/PBounds
        public double[] pMax = new double[1];                       //for XBounds/PBounds
        public bool UseShiftValue = false;                          //for LantarioShift
        public double[] pShift = new double[1];                     //for LantarioShift
        public bool UseStaticValue = false;                         //for LantarioStatic
        public double[] pStaticValue = new double[1];               //for LantarioStatic
        public bool UseName = false;                                //for LantarioName
        public string m_Name = "";                                  //for LantarioName

        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "CyvaTra_GetAllowFixedTwister", CallingConvention = CallingConvention.Cdecl)]
        private static extern int CyvaTra_GetAllowFixedTwister();
        
        /// <summary>
        /// Keeps a reference to the caller's parameter list, not a copy; allow_truncations false
        /// makes any bounds slot fail.
        /// </summary>
        public CDistrExtendedParams(IList<ParameterValue> parameters, int BaseParametersCount, bool IsObject = false, bool allow_truncations = true)
        {
            m_parameters = parameters;                              
            m_allow_truncations = allow_truncations;
            m_BaseParametersCount = BaseParametersCount;
            // Slots start right after the base parameters, or one position further when IsObject
            // is false. Example: 2 base parameters with IsObject false give slots 3, 4, 5 and 6;
            // with IsObject true they give 2 to 5.
            m_ind1 = m_BaseParametersCount + ((IsObject) ? 0 : 1); 
            m_ind2 = m_ind1 + 1;                                       
            m_ind3 = m_ind1 + 2;
            m_ind4 = m_ind1 + 3;
        }

        public IList<ParameterValue> m_parameters { get; set; } = null;       //modifiable
        private bool m_allow_truncations = true;                    //false: XBounds/PBounds are refused

        /// <summary>
        /// Scans the four slots in order and stops at the first one ProcessSlotString rejects,
        /// returning false with Error set; settings from earlier slots stay recorded. Slots past
        /// the end of the list are skipped, so a call with no extra arguments returns true.
        /// </summary>
        public bool ReflectDistribBounds()
        {
            int[] arrPosIndex = new int[] { m_ind1, m_ind2, m_ind3, m_ind4 };
            foreach (int nPos in arrPosIndex)
            {
                if (nPos < 0 || nPos >= m_parameters.Count)
                    continue;           //skipp arguments        
                string s = "";
                if (!Utils.coerce_to_string(m_parameters[nPos], ref s))       //argument is optional - empty string is OK
                    continue;
                if (!ProcessSlotString(s))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Tries the decoders in a fixed order: bounds, then shift, then static value, then name. A
        /// string that matches none of them is ignored and still returns true. Duplicate checks
        /// rely on the fields set by earlier slots of the same instance.
        /// </summary>
        private bool ProcessSlotString(string s)
        {
            bool isXBounds; //XBounds or PBounds
            double x, y;
            if (CEncodeBoundsAndShift.decode_bounds(out isXBounds, out x, out y, s))
            {
                if (!m_allow_truncations)
                {
                    Error = "Error: Truncations are not allowed for this distribution";
                    return false;
                }
                // Any earlier bounds, XBounds or PBounds, block a second one.
                if (pBoundsMode[0] != -1)
                {
                    Error = "Error: Duplicating bounds is not allowed";
                    return false;
                }
                if (isXBounds)  //XBounds
                {
                    if (!SetXBounds(x, y))
                    {
                        Error = "Error: XBounds arguments are incorrect";
                        return false;
                    }
                }
                else            //PBounds
                {
                    if (!SetPBounds(x, y))
                    {
                        Error = "Error: PBounds arguments are incorrect";
                        return false;
                    }
                }
            }
            else
            {
                double shift;
                if (CEncodeBoundsAndShift.decode_shift(out shift, s))
                {
                    // UseShiftValue stays false for a zero shift, so a zero shift never counts as
                    // a duplicate.
                    if (UseShiftValue)
                    {
                        Error = "Error: Duplicating shift is not allowed";
                        return false;
                    }
                    SetShift(shift);
                }
                else
                {
                    double StaticValue;
                    if (CEncodeBoundsAndShift.decode_static(out StaticValue, s))
                    {
                        // As with the shift, a zero static value leaves the flag false and is not
                        // treated as a duplicate.
                        if (UseStaticValue)
                        {
                            Error = "Error: Duplicating Static value is not allowed";
                            return false;
                        }
                        SetStaticValue(StaticValue);
                    }
                    else 
                    {
                        string strName;
                        if (CEncodeBoundsAndShift.decode_name(out strName, s))
                        {
                            if (UseName)
                            {
                                Error = "Error: Duplicating name is not allowed";
                                return false;
                            }
                            m_Name = strName;
                            UseName = true;
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Working limits: probabilities default to the full range 0 to 1 and x limits to the whole
        /// double range. SetXBounds and SetPBounds overwrite only the sides they set.
        /// </summary>
        public double local_fMinP = 0.0;
        public double local_fMaxP = 1.0;
        public double local_fMinX = double.MinValue;
        public double local_fMaxX = double.MaxValue;
        /// <summary>
        /// Marks the bounds unset first, so a rejection (a finite minimum above a finite maximum)
        /// leaves pBoundsMode at -1. A limit that Utils.is_infinity reports is stored as its
        /// probability end (0 for min, 1 for max) and flagged in pBoundsMode, instead of being
        /// stored as an x value. Example: an infinite minimum with a maximum of 10 gives mode 2,
        /// pMin 0.0 and pMax 10.
        /// </summary>
        public bool SetXBounds(double x_min, double x_max)
        {
            pBoundsMode[0] = -1;
            bool bInfMin = Utils.is_infinity(x_min);
            bool bInfMax = Utils.is_infinity(x_max);

            if (bInfMin)
                local_fMinP = 0.0;
            if (bInfMax)
                local_fMaxP = 1.0;
            if (!bInfMin && !bInfMax)
            {
                if (x_min > x_max)
                    return false;
            }
            pBoundsMode[0] = 0;              
            if (bInfMin)
            {
                pBoundsMode[0] |= 2;
                pMin[0] = local_fMinP;
            }
            else
            {
                local_fMinX = x_min;
                pMin[0] = local_fMinX;
            }
            if (bInfMax)
            {
                pBoundsMode[0] |= 1;
                pMax[0] = local_fMaxP;
            }
            else
            {
                local_fMaxX = x_max;
                pMax[0] = local_fMaxX;
            }
            return true;
        }

        /// <summary>
        /// An infinite limit becomes 0 or 1. Finite limits must lie in 0 to 1, with min not above
        /// max; equal values are allowed. Example: (0.25, infinite) gives pMin 0.25, pMax 1.0 and
        /// mode 3, while (0.7, 0.3) returns false with mode -1.
        /// </summary>
        public bool SetPBounds(double p_min, double p_max)
        {
            pBoundsMode[0] = -1;
            if (Utils.is_infinity(p_min)) p_min = 0.0;
            else
            {
                if (p_min < 0.0)
                    return false;
                if (p_min > 1.0)
                    return false;
            }
            if (Utils.is_infinity(p_max)) p_max = 1.0;
            else
            {
                if (p_max < 0.0)
                    return false;
                if (p_max > 1.0)
                    return false;
            }
            if (p_min > p_max)
                return false;
            else
            {
                local_fMinP = p_min;
                local_fMaxP = p_max;
                pBoundsMode[0] = 3;
                pMin[0] = local_fMinP;
                pMax[0] = local_fMaxP;
                return true;
            }
        }

        private void SetShift(double ShiftValue)
        {
            // The value is always stored, but zero leaves UseShiftValue false, so MakeString
            // writes no shift for it.
            if (ShiftValue == 0)
            {
                pShift[0] = ShiftValue;
                UseShiftValue = false;
            }
            else
            {
                pShift[0] = ShiftValue;
                UseShiftValue = true;
            }
        }

        public double GetShift()
        {
            return pShift[0];
        }

        private void SetStaticValue(double StaticValue)
        {
            // Zero leaves UseStaticValue false, so IsStaticValue reports no static value and
            // MakeString skips it.
            if (StaticValue == 0)
            {
                pStaticValue[0] = StaticValue;
                UseStaticValue = false;
            }
            else
            {
                pStaticValue[0] = StaticValue;
                UseStaticValue = true;
            }
        }

        public double GetStaticValue()
        {
            return pStaticValue[0];
        }

        public bool IsStaticValue()
        {
            return UseStaticValue;
        }

        public bool IsName()
        {
            return UseName;
        }

        public string GetName()
        {
            return m_Name;
        }

        /// <summary>
        /// Rebuilds the settings as formula argument text, each part preceded by the list
        /// delimiter, for example with shift 2 and delimiter "," the result is
        /// ",,LantarioShift(2)". The name is never written back.
        /// </summary>
        public string MakeString()
        {
            string strBase = "";
            string strBase1;
            
            // Items are written in the order bounds, shift, static value, and each one gets its
            // own delimiter prefix.
            if (pBoundsMode[0] != -1)
            {
                string local_dbl_to_cell_str1 = "";
                string local_dbl_to_cell_str2 = "";
                // Mode 3 also comes from XBounds with both limits infinite, which is then written
                // back as LantarioPBounds with 0 and 1.
                if (pBoundsMode[0] == 3)
                {
                    Utils.dbl_to_str_no_lastzeros(ref local_dbl_to_cell_str1, pMin[0], 15);
                    local_dbl_to_cell_str1.Trim();
                    Utils.dbl_to_str_no_lastzeros(ref local_dbl_to_cell_str2, pMax[0], 15);
                    local_dbl_to_cell_str2.Trim();
                    strBase1 = string.Format("{0}", "LantarioPBounds(");           //inner list delimiter - for the time being
                    strBase1 += local_dbl_to_cell_str1;
                    strBase1 += Utils.list_delimiter;
                    strBase1 += local_dbl_to_cell_str2;
                    strBase1 += ")";
                }
                else
                {
                    // An infinite limit is written as an empty argument, e.g.
                    // "LantarioXBounds(,10)".
                    if ((pBoundsMode[0] & 2) != 0)  //min inf
                        local_dbl_to_cell_str1 = "";
                    else
                    {
                        Utils.dbl_to_str_no_lastzeros(ref local_dbl_to_cell_str1, pMin[0], 15);
                        local_dbl_to_cell_str1.Trim();
                    }
                    if ((pBoundsMode[0] & 1) != 0)  //max inf
                        local_dbl_to_cell_str2 = "";
                    else
                    {
                        Utils.dbl_to_str_no_lastzeros(ref local_dbl_to_cell_str2, pMax[0], 15);
                        local_dbl_to_cell_str2.Trim();
                    }
                    strBase1 = string.Format("{0}", "LantarioXBounds(");
                    strBase1 += local_dbl_to_cell_str1;
                    strBase1 += Utils.list_delimiter;
                    strBase1 += local_dbl_to_cell_str2;
                    strBase1 += ")";
                }
                strBase += Utils.list_delimiter;
                strBase += strBase1;
            }

            if (GetShift() != 0)
            {
                string local_dbl_to_cell_str = "";
                Utils.dbl_to_str_no_lastzeros(ref local_dbl_to_cell_str, pShift[0], 15);
                local_dbl_to_cell_str.Trim();
                strBase1 = string.Format("{0}", "LantarioShift(");
                strBase1 += local_dbl_to_cell_str;
                strBase1 += ")";

                strBase += Utils.list_delimiter;
                strBase += strBase1;
            }
            if (IsStaticValue())
            {
                string local_dbl_to_cell_str = "";
                Utils.dbl_to_str_no_lastzeros(ref local_dbl_to_cell_str, pStaticValue[0], 15);
                local_dbl_to_cell_str.Trim();
                strBase1 = string.Format("{0}", "LantarioStatic(");
                strBase1 += local_dbl_to_cell_str;
                strBase1 += ")";

                strBase += Utils.list_delimiter;
                strBase += strBase1;
            }

            // One more delimiter is prepended whenever anything was written, so the text starts
            // with two delimiters; with nothing recorded the result is an empty string.
            if (strBase.Length > 0)
            {
                strBase = strBase.Insert(0, Utils.list_delimiter);
            }
            return strBase;
        }

        /// <summary>
        /// Asks the native core library on every call; any non-zero answer means allowed.
        /// </summary>
        public bool IsAllowedFixedTwister()
        {
            int iIsAllowed = CyvaTra_GetAllowFixedTwister();
            bool result = (iIsAllowed != 0);
            return result;
        }
    }
}
