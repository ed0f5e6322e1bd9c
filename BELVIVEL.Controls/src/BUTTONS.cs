using System;

namespace BELVIVEL.Controls
{
    /// <summary>
    /// The wizard bar buttons, one bit each. The first fifteen follow the native tool control's
    /// order (WPFToolHost ToolHost IDC_MX*). The other names are the parts' own spellings of these bits.
    /// </summary>
    [Flags]
    public enum BUTTONS : int
    {
        NONE = 0,
        OK = 0x1,
        CANCEL = 0x2,
        APPLY = 0x4,
        BACK = 0x8,
        NEXT = 0x10,
        FINISH = 0x20,
        STOP = 0x40,
        DONE = 0x80,
        SETTINGS = 0x100,
        HELP = 0x200,
        PRINT = 0x400,
        SAVE = 0x800,
        UNDO = 0x1000,
        PAUSE = 0x2000,
        RESUME = 0x4000,
        EXIT = 0x8000,
        SKIP = 0x10000,
        DONE_READMORE = 0x20000,
        RE_SCAN = 0x40000,
        HOME_FIX = 0x80000,

        wbHelp = HELP,
        wbCancel = CANCEL,
        wbBack = BACK,
        BUTTON_APPLY = APPLY,
        BUTTON_DONE = DONE,
        BUTTON_HELP = HELP,
        BUTTON_BACK = BACK,
        BUTTON_FAQ = HELP,
        ButtonHelp = HELP,
        ButtonOption = SETTINGS,
        ButtonCancel = CANCEL,
        OPTIONS = SETTINGS,
        CUSTOM_CONTROL4 = PAUSE,
        CUSTOM_CONTROL5 = RESUME,

        BUTTON_BACK_END = BACK | DONE,
        ALLBACK_NEXT_CANCEL = BACK | NEXT | CANCEL,
        ALLBACK_NEXT_CANCEL_CHECKMARK = BACK | NEXT | CANCEL,
        ALLBACK_NEXT_FINISH_CHECKMARK = BACK | NEXT | FINISH,
    }
}
