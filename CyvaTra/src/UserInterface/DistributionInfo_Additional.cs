using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using CyvaTra;
using static UserInterface.Distribution;

namespace UserInterface
{
    // ------------------------------------------------------------
    // This class encapsulates distribution's info got from LantaRio
    // ------------------------------------------------------------

    public partial class DistributionInfo
    {
        public string       m_Name                      = "";
        public string       m_Description               = "";
        public int          m_ID                        = -1;

        public int                  m_ParamsCount;
        public List<DistributionParameterInfo>? m_ParameterInfo;
        public int                  m_Categories; // Can be combination of categoryID
        public bool                 m_IsDiscrete;
        public bool                 m_IsSupportedFrom_MainDialog;
        /// <summary>
        /// m_LeftU and m_RightU are filled directly by the native info call with no conversion.
        /// </summary>
        public double               m_LeftU;
        public double               m_RightU;

        // ----------------------------------------------------------------------------
        // Get info about specified distribution by reference directly on original data.
        // There are no any conversion.
        //
        // This function gets a distribution ID as parameter
        // ----------------------------------------------------------------------------
        public static bool GetDistributionInfo(int DistributionID, out DistributionInfo info)
        {
            info = new DistributionInfo();
            info.m_ID = DistributionID;

            IntPtr pstrName = IntPtr.Zero;
            IntPtr pstrDescription = IntPtr.Zero;
            // The dialog flag starts at 1 and the discrete flag at 0 in case the native call
            // leaves them unwritten.
            int IsSupportedFrom_MainDialog = 1;
            int IsDiscrete = 0;

            // The native call writes straight into the info fields by reference; on failure those
            // fields may be partly written.
            if(Utils.CYVATRA_GetDistributionInfo(
                                    DistributionID,
                                    ref pstrName,
                                    ref pstrDescription,
                                    ref info.m_ParamsCount,
                                    ref info.m_Categories,
                                    ref IsSupportedFrom_MainDialog,
                                    ref IsDiscrete,
                                    ref info.m_LeftU,
                                    ref info.m_RightU) == 0)
            {
                return false;
            }

            info.m_Name                     = Marshal.PtrToStringUni(pstrName) ?? "";
            info.m_Description              = Marshal.PtrToStringUni(pstrDescription) ?? "";
            info.m_IsSupportedFrom_MainDialog      = ((IsSupportedFrom_MainDialog == 0) ? false : true);
            info.m_IsDiscrete               = ((IsDiscrete == 0) ? false : true);

            info.m_ParameterInfo = new List<DistributionParameterInfo>();

            // Parameter info is built by index only, from 0 to m_ParamsCount-1; the distribution
            // ID is not passed to it.
            for(int i = 0 ; i < info.m_ParamsCount ; i++)
            {
                info.m_ParameterInfo.Add(new DistributionParameterInfo(i));
            }

            return true;
        }

        // ----------------------------------------------------------------------------
        // Get info about specified distribution by reference directly on original data.
        // There are no any conversion.
        //
        // This function gets a distribution NAME (from MATRIX 2003x, 4x or 5x) as 
        // parameter
        // ----------------------------------------------------------------------------
        public static bool GetDistributionInfo(string DistributionName, out DistributionInfo info)
        {
            // A negative index from the library means the name is unknown.
            int DistributionID = Utils.CYVATRA_GetDistributionIndex(DistributionName);

            if(DistributionID < 0)
            {
                // info is set to null on this path despite the non-nullable type, so callers must
                // check the return value first.
                info = null!;
                return false;
            }

            return GetDistributionInfo(DistributionID, out info);
        }


        // ----------------------------------------------------------------------------
        // distr is object that receives full distribution description. Let say,
        // if distr==null then that is FAIL: check the returned result
        // ----------------------------------------------------------------------------
        public bool GetDistribution(out Distribution? distr)
        {
            distr = new Distribution();

            if(false == DistributionInfo.GetDistributionInfo(this.m_ID, out distr.m_info))
            {
                return false;
            }
            distr.m_info.PopulateInitialValues(out distr.m_parameters);
            return true;
        }


        public static int GetDistributionsCount(CategoryID category = CategoryID.ALL, bool OnlySimpleDistributions = true)
        {
            return Utils.CYVATRA_GetDistributionsCount((int)category, OnlySimpleDistributions ? 1 : 0);
        }

        // ----------------------------------------------------------------------------
        // This function fills array DistrID[DistrCount] with distribution's IDs
        // ----------------------------------------------------------------------------
        public static int[]? GetDistributionIdList(CategoryID category = CategoryID.ALL, bool OnlySimpleDistributions = true)
        {
            int DistrCount = GetDistributionsCount(category, OnlySimpleDistributions);
            // A count of zero or less gives null rather than an empty array.
            if(DistrCount <= 0) return null;

            int[] DistrID = new int[DistrCount];

            // The array is sized from a separate count call, so the category and flag must match
            // the ones used for the count.
            Utils.CYVATRA_GetDistributionIds((int)category, DistrID, DistrCount, OnlySimpleDistributions ? 1 : 0);

            return DistrID;
        }

        // ----------------------------------------------------------------------------
        // Get distribution name changed synchronously with LantaRio acceptor
        // ----------------------------------------------------------------------------
        public static string GetDistributionName(int DistributionID)
        {
            IntPtr pstrName = IntPtr.Zero;
            // A failed lookup returns an empty string, not null.
            if(Utils.CYVATRA_GetDistributionName(DistributionID, ref pstrName) == 0)
            {
                return "";
            }

            return Marshal.PtrToStringUni(pstrName) ?? "";
        }

        // ----------------------------------------------------------------------------
        // This fanction writes all information to the string. This one is a result
        // string that should be printed
        // ----------------------------------------------------------------------------
        public string PrintToDiagnosticString()
        {
            // Info that was never filled gives an empty string rather than a partial report.
            if(m_ParameterInfo == null) return "";

            string strInfo = "";

            strInfo += "ID: " + m_ID.ToString() + "\n";
            strInfo += "Name: " + m_Name + "\n";
            strInfo += "Description: " + m_Description + "\n";
            strInfo += "Paramers Count: " + m_ParamsCount.ToString() + "\n";

            for(int i = 0 ; i < m_ParameterInfo.Count() ; i++)
            {
                strInfo += "  " + i.ToString() + ":Name = " +
                m_ParameterInfo[i].m_Name + "; Default Value = " +
                m_ParameterInfo[i].m_DefaultValue + "\n";
            }

            return strInfo;
        }


        // ----------------------------------------------------------------------------
        // Get number of parameters in all accordance with decription
        // ----------------------------------------------------------------------------
        public int GetParamCount()
        {
            if(m_ParameterInfo == null) return 0;
            return m_ParameterInfo.Count();
        }

        // ----------------------------------------------------------------------------
        // This function initialize params array with default values got from 
        // Distribution Info. Both out array and DEFAULT VALUES are defined in the
        // System Library (lantario_lib_*.dll)
        // ----------------------------------------------------------------------------
        public void PopulateInitialValues(out string[]? parameters)
        {
            // parameters is null when no parameter info was loaded, so callers that take Count()
            // of it will throw.
            if(m_ParameterInfo == null)
            {
                parameters = null;
                return;
            }

            parameters = new string[m_ParameterInfo.Count()];
            for(int i = 0 ; i < m_ParameterInfo.Count() ; i++)
            {
                parameters[i] = m_ParameterInfo[i].m_DefaultValue;
            }
        }
    };
}
