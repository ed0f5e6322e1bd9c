using BELVIVEL.Controls;

namespace SOLLATRA.Controls
{
    /// <summary>
    /// The part of a grid row a click hit.
    /// </summary>
    enum GridElementType { Unknown, ExpandIcon, PreviewIcon }

    /// <summary>
    /// Scan-target table of each finder in DSSDBHelper's file.
    /// </summary>
    enum LargeFileTab { LargeFile = 0, Duplicates = 1 }

    static class Util
    {
        public const BUTTONS BackRescanClose = BUTTONS.BACK | BUTTONS.RE_SCAN | BUTTONS.DONE;
    }
}
