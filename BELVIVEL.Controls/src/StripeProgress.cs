using System.Windows.Controls;

namespace BELVIVEL.Controls
{
    /// <summary>
    /// The scan progress bar of the problems page; it keeps ProgressBar's look.
    /// </summary>
    public class StripeProgress : ProgressBar
    {
    }
}
