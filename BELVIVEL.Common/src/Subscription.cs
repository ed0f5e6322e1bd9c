/*
 * Defines the shared vocabulary for licensing and subscription code: activation states, result
 * codes, string-transform flags, URL keys, tool UI interfaces, and two structs that carry
 * registration and serial-number data across native interop. The structs have no explicit layout,
 * so C# lays them out sequentially, and their field order and SizeConst values form the marshalled
 * memory image. SubscriptionResult mixes success codes below 0x80000000 with failure codes that
 * set the high bit, and several of its members share values.
 */
using System;
using System.Runtime.InteropServices;

namespace BELVIVEL.Common {
    // Type of device activation with the subscription server
    public enum ACTIVATION : int {
        ERROR        = -1,
        NEVER        = 0,
        GOOD         = 1,
        BAD          = 2,
    };

    // Registration data for OEM one-click registration
public struct INTEROP_REGISTRATIONDATA
    {
        /// <summary>
        /// ByValTStr embeds a fixed 260-character buffer inline, and longer strings are cut to fit
        /// with room for the terminator. No CharSet is given, so the default ANSI character width
        /// applies.
        /// </summary>
        [MarshalAs (UnmanagedType.ByValTStr, SizeConst=260)]
        public string             sEmail;
        [MarshalAs (UnmanagedType.ByValTStr, SizeConst=50)]
        public string             sPassword;
        [MarshalAs (UnmanagedType.ByValTStr, SizeConst=25)]
        public string             sFirstName;
        [MarshalAs (UnmanagedType.ByValTStr, SizeConst=25)]
        public string             sMiddleName;
        [MarshalAs (UnmanagedType.ByValTStr, SizeConst=50)]
        public string             sLastName;
        [MarshalAs (UnmanagedType.ByValTStr, SizeConst=50)]
        public string             sCompany;
        [MarshalAs (UnmanagedType.ByValTStr, SizeConst=50)]
        public string             sPostal1;
        [MarshalAs (UnmanagedType.ByValTStr, SizeConst=50)]
        public string             sPostal2;
        [MarshalAs (UnmanagedType.ByValTStr, SizeConst=25)]
        public string             sCity;
        [MarshalAs (UnmanagedType.ByValTStr, SizeConst=25)]
        public string             sState;
        [MarshalAs (UnmanagedType.ByValTStr, SizeConst=10)]
        public string             sPostalCode;
        [MarshalAs (UnmanagedType.ByValTStr, SizeConst=4)]
        public string             sCountry;
    };

    // Capture an OEM serial number
    public struct INTEROP_SERIALNUMBERDATA
    {
       /// <summary>
       /// The same inline fixed-buffer rule as the registration struct applies here: 50 characters
       /// for the number and 256 for the account, terminator included.
       /// </summary>
       [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
       public string	    sNumber;
       public int           nTrialDaysLeft;
       public int           nSubDaysLeft;
       /// <summary>
       /// Marshals as a 4-byte int because ACTIVATION is declared with int as its base type; -1
       /// marks the error state.
       /// </summary>
       public ACTIVATION	nActivationState;
       public int           nMaxActivations;
       public int           nCurrentActivations;
       [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
       public string		sAccount;
       public int           nSerialState;
       /// <summary>
       /// A bool field marshals by default as a 4-byte Win32 BOOL, and any nonzero value reads back
       /// as true.
       /// </summary>
       public bool          bAutoRenewalOn;
    };

   public interface IToolUI
   {
      // Refresh the currently display object, called by app framework when something interesting happens
      void Refresh();
   }

   public interface IToolUI2 : IToolUI
   {
       void TriggerButton(UInt32 eButton);        // MT_BUTTON_OK | MT_BUTTON_CANCEL | MT_BUTTON_DONE | MT_BUTTON_PRINT
   }

   /// <summary>
   /// Stands apart from IToolUI, so a tool may implement it without providing Refresh or
   /// TriggerButton.
   /// </summary>
   public interface IToolUI3
   {
       bool UnloadTool(bool bForce);
   }

   // ref ids to be used with MessageTimer CMC feauture
   public enum RefId : UInt32
   {
        /// <summary>
        /// Members after the first take consecutive values, so TrialCountdownControl is 6 and
        /// BUNDLE_SDK_APP is 7; inserting a member shifts every later value.
        /// </summary>
        MainUIHomePage = 0,
        MainUIExpiredWindow,
        SubscriptionReminder,
        UpdaterUISubscriptionExpired,
        UpdaterUIMessageWindow,
        SubscriptionUIMessageWindow,
        TrialCountdownControl,
        BUNDLE_SDK_APP,
    }; 

    public enum SubscriptionResult : UInt32
    {
       S_OK = 0,
       S_FALSE = 1,
       S_OEM_LOGIN_SUCCESS = 2,
              
       /// <summary>
       /// Each failure value is a base plus an offset, and all of them fit in the UInt32 base type;
       /// for example, E_ACCESSDENIED is 0x80070005 and E_INVALID_ARG is 0x80070057.
       /// </summary>
       E_PENDING                 = (0x80000000 + 10),
       E_NOINTERFACE             = (0x80004000 + 2),
       E_ACCESSDENIED            = (0x80070000 + 5),
       E_NOSERIAL                = (0x80070000 + 0x103),
       E_BADSERIAL               = (0x80070000 + 0x17),
       E_EXPIRED                 = (0x80070000 + 0x26e),
       E_ACTIVATION              = (0x80070000 + 0x1b93),
       E_TRIALSERIAL             = (0x80070000 + 0xb7),
       E_BUSY                    = (0x80070000 + 0xaa),
       E_INVALID_ARG             = (0x80070000 + 0x57),
       E_INVALID_PASSWORD        = (0x80070000 + 0x56),
       E_INVALID_SERVICE_ACCOUNT = (0x80070000 + 0x523),

       E_FAIL              = (0x80004000 + 5),
       /// <summary>
       /// E_CRC equals E_BADSERIAL (both 0x80070017), so the two cannot be told apart at run time,
       /// ToString may print either name, and a switch cannot list both as separate cases.
       /// </summary>
       E_CRC               = (0x80070000 + 0x17),
       E_OEM_LOGIN_FAILURE = (0x80070000 + 0x52e),
       E_NOINTERNET        = (0x80070000 + 0x4c6),

       // Return codes of the licence module's serial, e-mail and registration calls (SS, RC, RG).
       S_ALREADY_INITIALIZED = 3,
       HR_SC_NO_SERVER       = (0x80040000 + 0x201),
       HR_SS_INVALID_SERIAL  = (0x80040000 + 0x202),

       /// <summary>
       /// An alias of S_OK with value 0; success codes here are small positive numbers, such as 4
       /// for EmailAccountFound.
       /// </summary>
       SubscriptionResult_OK                  = S_OK,
       SubscriptionResult_EmailAccountFound   = 4,
       /// <summary>
       /// These values run consecutively from 0x80040301 to 0x8004030A.
       /// </summary>
       SubscriptionResult_NoServer            = (0x80040000 + 0x301),
       SubscriptionResult_AlreadyActivated    = (0x80040000 + 0x302),
       SubscriptionResult_PendingActivation   = (0x80040000 + 0x303),
       SubscriptionResult_InvalidEmailAddress = (0x80040000 + 0x304),
       SubscriptionResult_InvalidSerialNumber = (0x80040000 + 0x305),
       SubscriptionResult_PasswordMismatch    = (0x80040000 + 0x306),
       SubscriptionResult_Expired             = (0x80040000 + 0x307),
       SubscriptionResult_MaxActivations      = (0x80040000 + 0x308),
       SubscriptionResult_Blacklisted         = (0x80040000 + 0x309),
       SubscriptionResult_UnableToRegister    = (0x80040000 + 0x30a),

       /// <summary>
       /// These run consecutively from 0x80040401 to 0x80040408, a range separate from the 0x802xx
       /// and 0x803xx groups.
       /// </summary>
       E_SERVER_UNAVAILABLE         = (0x80040000 + 0x401),
       E_SERIALNUMBER_NOT_PUBLISHED = (0x80040000 + 0x402),
       E_USER_RECORD_NOT_FOUND      = (0x80040000 + 0x403),
       E_USER_ALREADY_EXISTS        = (0x80040000 + 0x404),
       E_LICENSE_THRESHOLD_REACHED  = (0x80040000 + 0x405),
       E_SERIALNUMBER_DUPLICATED    = (0x80040000 + 0x406),
       E_WEB_REQUEST_PROTOCOL_ERROR = (0x80040000 + 0x407),
       E_REGISTRATION_FAILED        = (0x80040000 + 0x408),

       // The wizard's message cases, each the result that leads to it.
       IDS_E_SUBSCRIPTION_INVALID_SERIAL_NUMBER = S_ALREADY_INITIALIZED,
       IDS_E_SUBSCRIPTION_API_FAILED            = HR_SC_NO_SERVER,
       IDS_E_SUBSCRIPTION_ACTIVATED_MAX         = SubscriptionResult_MaxActivations,
       IDS_E_SUBSCRIPTION_PRODUCT_NOT_FOUND     = E_SERIALNUMBER_NOT_PUBLISHED,
       IDS_E_SUBSCRIPTION_ALREADY_ACTIVATED     = E_SERIALNUMBER_DUPLICATED,
       IDS_E_SUBSCRIPTION_INVALID_PASSWORD      = SubscriptionResult_PasswordMismatch,

    };

    /// <summary>
    /// Marked Flags, so values combine by OR: Upper | NoShortcut is 18, and ToString lists the
    /// names that are set.
    /// </summary>
    [Flags]
    public enum LoadStringTransform
    {
        None = 0,
        Lower = 1,
        Upper = 2,
        Title = 4,
        NoShortcut = 16,
    }

    // These need to be kept in sync with SubKeys.h and AQProduct.h
    public static class UrlType
    {
        public const string Home = "HOME";
        public const string Product = "PRODUCT";
        public const string Support = "SUPPORT";
        public const string NewsFeed = "NEWSFEED";
        public const string Renewal = "RENEWAL";
        public const string Upgrade = "UPGRADE";
        public const string Portal = "PORTAL";
        public const string Help = "HELP";
        public const string InAppMessaging = "InAppMessaging";
        public const string GetDeviceState = "GetDeviceState";
        public const string Login = "Login";
        public const string AddDevice = "AddDevice";
    }
}
