using System;
using System.Reflection.PortableExecutable;

namespace UserInterface
{
    //----------------------------------------------------------------------------------
    // enum DISTRIBUTION_CATEGORIES category filter for calling CYVATRA_GetDistributionsCount
    // and CYVATRA_GetDistributionIds
    //----------------------------------------------------------------------------------
    public partial class DistributionInfo
    {
        /// <summary>
        /// The positive values are single bits and can be OR-ed into m_Categories; ALL and COMMON
        /// are negative filter values, not flags.
        /// </summary>
        public enum CategoryID
        {
            /// <summary>
            /// Passed to the library as -1 to mean no category filter.
            /// </summary>
            ALL         = -1, // All categories are included 
            /// <summary>
            /// A negative filter value, so it never collides with the bit flags below.
            /// </summary>
            COMMON      = -100, // distributions that do not belong to other groups below 

            /// <summary>
            /// Each value below is a distinct power of two, from 1 up to 1024.
            /// </summary>
            DISCRETE        = 1024,  // discrete 
            CONTINUOUS      = 512,  // continuous 
            CLAIMSIZE       = 256,  // "Event size" 
            FREQUENCY       = 128,  // "Event frequency" 
            UNBOUNDED       = 64,   // "Unbounded" 
            LEFTBOUNDED     = 32,   // left bounded 
            BOTHBOUNDED     = 16,   // left and right bounded 
            SUBJECTIVE      = 8,    // Subjective 
            WAITINGTIME     = 4,    // "Waiting time" 
            ZEROINFLATED    = 2,    // "Zero-inflated" 
            ZEROTRUNCATED   = 1     // "Zero-truncated" 
        };


        // ----------------------------------------------------------------------------
        // Code order MUST be equal to LantaRio Library order. The collection mast return
        // all flags set for said distribution
        // ----------------------------------------------------------------------------
        public struct DistributionCategory
        {
            /// <summary>
            /// The field name is misspelled; any code that initializes it must use this exact
            /// spelling.
            /// </summary>
            public CategoryID   m_CategotyID;
            public string       m_CategoryName;
        };

        // ----------------------------------------------------------------------------
        // Create Array of categories
        // ----------------------------------------------------------------------------
        public static readonly DistributionCategory[] m_AllCategories =
        {
            new DistributionCategory(){ m_CategotyID=CategoryID.ALL,                m_CategoryName="All univariate" },
            new DistributionCategory(){ m_CategotyID=CategoryID.COMMON,             m_CategoryName="Common" },
            new DistributionCategory(){ m_CategotyID=CategoryID.SUBJECTIVE,         m_CategoryName="Subjective" },
            new DistributionCategory(){ m_CategotyID=CategoryID.DISCRETE,           m_CategoryName="Discrete" },
            new DistributionCategory(){ m_CategotyID=CategoryID.CONTINUOUS,         m_CategoryName="Continuous" },
            new DistributionCategory(){ m_CategotyID=CategoryID.CLAIMSIZE,          m_CategoryName="Event size" },
            new DistributionCategory(){ m_CategotyID=CategoryID.FREQUENCY,          m_CategoryName="Event frequency" },
            new DistributionCategory(){ m_CategotyID=CategoryID.UNBOUNDED,          m_CategoryName="Unbounded" },
            new DistributionCategory(){ m_CategotyID=CategoryID.LEFTBOUNDED,        m_CategoryName="Left bounded" },
            new DistributionCategory(){ m_CategotyID=CategoryID.BOTHBOUNDED,        m_CategoryName="Left and right bounded" },
            new DistributionCategory(){ m_CategotyID=CategoryID.WAITINGTIME,        m_CategoryName="Waiting time" }
        };

    };
}
