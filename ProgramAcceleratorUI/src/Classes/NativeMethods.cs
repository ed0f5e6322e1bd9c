/*
 * Empty class kept out of COM visibility by its attribute.
 */
using System.Runtime.InteropServices;

namespace ProgramAcceleratorUI.Classes
{
    [ComVisible(false)]
    class NativeMethods
    {
    }
}
