//For portability
namespace EltaLin.Classes
{
    class PropertyManagerTypes
    {
        internal enum AppExecutionState : uint { LES_INVALID, LES_INSTALLED, LES_INSTALLED_PORTABLE, LES_PORTABLE }
        internal enum PMKEYS : uint
        {
            PMKEY_CURRENT_USER = 0x0,
            PMKEY_LOCAL_MACHINE = 0x1,
            /// <summary>
            /// PMKEY_MACHINE and PMKEY_USER_ROAMING reuse the values 1 and 0, so they compare equal
            /// to PMKEY_LOCAL_MACHINE and PMKEY_CURRENT_USER.
            /// </summary>
            PMKEY_MACHINE = 0x1,
            PMKEY_USER_ROAMING = 0x0,
            PMKEY_USER_LOCAL = 0x2
        };
    }
}
