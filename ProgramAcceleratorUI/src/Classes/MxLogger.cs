/*
 * Reports start and finish milestones for this tool to a native logging library through two Cdecl
 * P/Invoke entry points. Each event ID is the entity ID plus a fixed offset. LogStart and
 * LogFinish pass the info severity, the entity ID and that event ID. Any exception from the native
 * call is discarded so callers carry on.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace ProgramAcceleratorUI.Classes
{
    public class MxLogger
    {
        public const int LOG_ID_ENTITY_TOOL_PROGRAM_ACCELERATOR_ENGINE = 167247872;                      // This is the ENTITY, i.e. the TOOL, ID for logging
        public const int LOG_ID_EVENT_MILESTONE_OFFSET_IAmTotallyFinished = 14849;
        public const int LOG_ID_EVENT_MILESTONE_OFFSET_MyStart = 5121;

        // Log Severity levels available to us
        public const int LOG_SEVERITY_INFO = 1;

        // These are ParamIDs from the logging Database...use an offsett
        public const int LOG_EVENT_PROGRAM_ACCELERATOR_START = (LOG_ID_ENTITY_TOOL_PROGRAM_ACCELERATOR_ENGINE + LOG_ID_EVENT_MILESTONE_OFFSET_MyStart);
        /// <summary>
        /// With the constants above, start is 167247872 + 5121 = 167252993 and finish is 167247872
        /// + 14849 = 167262721, both fixed at compile time.
        /// </summary>
        public const int LOG_EVENT_PROGRAM_ACCELERATOR_FINISHED = (LOG_ID_ENTITY_TOOL_PROGRAM_ACCELERATOR_ENGINE + LOG_ID_EVENT_MILESTONE_OFFSET_IAmTotallyFinished);

        [DllImport("MXlogger.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?LogHelper_LogMyStart@@YAXW4ENUM_LOG_SEVERITY@@W4ENUM_LOG_ID@@1@Z")]
        protected static extern void LogMyStart(int eLogSeverity, int eIAmEntityID, int eUniqueEventId);
        [DllImport("MXlogger.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?LogHelper_LogMyFinish@@YAXW4ENUM_LOG_SEVERITY@@W4ENUM_LOG_ID@@1@Z")]
        protected static extern void LogMyFinish(int eLogSeverity, int eIAmEntityID, int eUniqueEventId);

        public static void LogStart()
        {
            try
            {
                // A missing MXlogger.dll or entry point surfaces here as an exception, which the
                // empty catch drops.
                LogMyStart(LOG_SEVERITY_INFO, LOG_ID_ENTITY_TOOL_PROGRAM_ACCELERATOR_ENGINE, LOG_EVENT_PROGRAM_ACCELERATOR_START);
            }
            catch (Exception)
            {
            }
        }

        public static void LogFinish()
        {
            try
            {
                LogMyFinish(LOG_SEVERITY_INFO, LOG_ID_ENTITY_TOOL_PROGRAM_ACCELERATOR_ENGINE, LOG_EVENT_PROGRAM_ACCELERATOR_FINISHED);
            }
            catch (Exception)
            {
            }
        }
    }
}
