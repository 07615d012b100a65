using System;

namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFileFunction
{
    /// <summary>
    /// CLP-XML Interface function definition.
    /// </summary>
    public enum ClpXmlDefine : int
    {
        /// <summary>
        /// Members after this one count up by one from 0 without explicit values. Inserting or
        /// reordering a member changes every later number, for example CLP_XMLERR_NOT_INIT = 1
        /// through CLP_XMLERR_REG_UNDISCBARY_KEY = 17.
        /// </summary>
        CLP_XMLERR_SUCCESS = 0,				    // SUCCESS
        CLP_XMLERR_NOT_INIT,			        // Not initialized
        CLP_XMLERR_NOT_LOAD,			        // Load is not performed
        CLP_XMLERR_NOTENOUGH_SIZE,		        // memory insufficiency
        CLP_XMLERR_NOTEXIST_PATH,		        // Path does not exist
        CLP_XMLERR_NOTEXIST_VALUE,		        // Value does not exist
        CLP_XMLERR_INVALID_PATH,		        // Path is illegal
        CLP_XMLERR_INVALID_XML,			        // XML is illegal
        CLP_XMLERR_INVALID_HANDLE,		        // Handles illegal
        CLP_XMLERR_INVALID_CONTENTS,	        // XML information illegal
        CLP_XMLERR_OTHER,				        // Other error
        CLP_XMLERR_RELOAD_NOSET,		        // It is not set to enable reload
        CLP_XMLERR_RELOAD_NOTYPE,		        // XML file type of reload is not set
        CLP_XMLERR_REG_NORIGHR_ACCCESS,		    // Registry Access insufficient.
        CLP_XMLERR_REG_OPENKEY,			        // Registry open failure of.
        CLP_XMLERR_REG_GETVALUE,		        // Registry acquisition error.
        CLP_XMLERR_REG_SETVALUE,		        // Registry set error.
        CLP_XMLERR_REG_UNDISCBARY_KEY,	        // Registry to ensure that the key array is not closed.
        /// <summary>
        /// These explicit values repeat numbers already used by the error codes, 0 and 1.
        /// Converting the number 0 or 1 back to a name therefore does not tell you which member was
        /// meant.
        /// </summary>
        CLP_XMLCOF_TYPE_NORELOAD    = 0,	    //Settings not valid for reload.
        CLP_XMLCOF_TYPE_RELOAD      = 1,	    //Valid setting reload.
        /// <summary>
        /// This is a length of 256, not an error code. Any comparison against return values must
        /// not treat it as one.
        /// </summary>
        CLP_VALUE_LEN               = 256       //Length
    };

    /// <summary>
    /// ClpXML Define(#define) definition.
    /// </summary>
    public enum ClpDefDefine : int
    {
        /// <summary>
        /// This is the only member and its value is 0.
        /// </summary>
        CLP_CHAR = 0	/* char Length of */
    };

    /// <summary>
    /// analysis setting value limit enum class
    /// </summary>
    public enum ParameterCheckError
    {
        /// <summary>
        /// no error
        /// </summary>
        None,
        /// <summary>
        /// default parameter
        /// </summary>
        Default,
        /// <summary>
        /// minimum
        /// </summary>
        Min,
        /// <summary>
        /// maximum
        /// </summary>
        Max,
        /// <summary>
        /// minimum + one
        /// </summary>
        MinPlusOne,
        /// <summary>
        /// drive check
        /// </summary>
        Drive
    }

    /// <summary>
    /// no process kill default enum class
    /// </summary>
    public enum NoProcessKillDefault
    {
        /// <summary>
        /// system limit default value
        /// </summary>
        SYSTEM_LIMIT,
        /// <summary>
        /// process number limit default value
        /// </summary>
        PROC_COUNT_LIMITED,
        /// <summary>
        /// fragment default value
        /// </summary>
        FRAGMENT,
        /// <summary>
        /// disk capacity default value
        /// </summary>
        DISKCAPACITY
    }

    /// <summary>
    /// XML initial flag class
    /// </summary>
    public enum XmlInitFlag
    {
        /// <summary>
        /// XML initialization flag
        /// </summary>
        HASRM_XML_INIT                  = 0x00000001,
        /// <summary>
        /// SG policy file reading flag
        /// </summary>
        HASRM_XML_LOAD_POLICY_SRAW      = 0x00000002,
        /// <summary>
        /// configuration file for analysis setting file reading flag
        /// </summary>
        HASRM_XML_LOAD_CONFIG           = 0x00000004,
        /// <summary>
        /// policy file analysis flag
        /// </summary>
        HASRM_XML_LOAD_POLICY_PSRW      = 0x00000008,
        /// <summary>
        /// HA|SRM Analysis setting file reading flag
        /// </summary>
        HASRM_XML_LOAD_POLICY_SRA       = 0x00000010
    }

    /// <summary>
    /// CLP Define(#define) definition.
    /// </summary>
    public enum MonitorOptionParameter
    {
        /// <summary>
        /// FragmentCheckList name.
        /// </summary>
        FRAGMENT,

        /// <summary>
        /// DiskCapacity.
        /// </summary>
        DISKCAPACITY
    }

    /// <summary>
    /// no default parameter.
    /// </summary>
    public enum NoDefaultParameter
    {
        /// <summary>
        /// Values come from position (0, 1, 2), so the order must not change if the numbers are
        /// stored or compared.
        /// </summary>
        FRAGMENT_CHECK_LIST,                                                  //fragment check list path.
        MOUNT_POINT,                                                          //mount point.
        NAME                                                                  //name.
    }

    /// <summary>
    /// analysis parameter of the no default value.
    /// </summary>
    public enum NoAnalyzeParameter
    {
        /// <summary>
        /// Values come from position, starting at 0. For example, CPU_LOAD_CHECK_COUNT = 3 and
        /// FRAGMENT_CHECK_COUNT = 11, so inserting a member renumbers everything after it.
        /// </summary>
        MEMORY_LEAK_CHECK_RATE = 0, 	    //Checked Memory leak Rate.
        MEMORY_LEAK_CHECK_COUNT,    	    //Checked Memory leak Count.
        FILE_LEAK_CHECK_COUNT,      	    //Checked file Count.
        CPU_LOAD_CHECK_COUNT,
        CPU_LOAD_CHECK_RATE,
        THREAD_LEAK_CHECK_COUNT,    	    // Checked thread Count.
        SYS_MEMORY_CHECK_RATE,      	    // Checked memory Rate.
        SYS_CPU_CHECK_RATE,         	    // Checked CPU Rate.
        SYS_SWAP_CHECK_RATE,        	    // Checked swap Rate.
        PROC_COUNT_LIMITED_NUM,     	    // Checked process count.
        FRAGMENT_CHECK_RATE,        	    // Fragment check rate.
        FRAGMENT_CHECK_COUNT        	    //Fragment check count.
    };

    /// <summary>
    /// CheckType enum class.
    /// </summary>
    public enum CheckType
    {
        /// <summary>
        /// Ratio determination.
        /// </summary>
        RATE,

        /// <summary>
        /// Capacity is determined.
        /// </summary>
        SIZE
    }

    /// <summary>
    /// Matching pattern enum class.
    /// </summary>
    public enum MatchingPattern
    {
        /// <summary>
        /// Complete match.
        /// </summary>
        PERFECT_MATCH,

        /// <summary>
        /// Before match.
        /// </summary>
        FORWARD_MATCH,

        /// <summary>
        /// Backward match.
        /// </summary>
        BACKWARD_MATCH,

        /// <summary>
        /// Partial match.
        /// </summary>
        PARTICAL_MATCH
    }
}
