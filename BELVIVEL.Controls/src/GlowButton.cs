using System.Windows.Controls;

namespace BELVIVEL.Controls
{
    /// <summary>
    /// The big call-to-action button of the tool pages; it keeps Button's look.
    /// </summary>
    public class GlowButton : Button
    {
    }
}
