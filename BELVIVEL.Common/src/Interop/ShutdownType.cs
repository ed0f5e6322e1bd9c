/*
 * Shutdown request codes: apart from logoff at 0, each is a distinct bit, so codes can be combined
 * by OR.
 */
using BELVIVEL.Common.Interop;

namespace BELVIVEL.Common.Interop
{
   public enum ShutdownType
   {
      ST_LOGOFF      = 0,
      ST_SHUTDOWN    = 1,
      ST_REBOOT      = 2,
      ST_FORCE       = 4,
      ST_POWEROFF    = 8,
      ST_FORCEIFHUNG = 0x10
   }
}
