// Stand-in for the native TweakEngine COM server (type library TWEAKENGINELib): its TweakManager and
// Group, and the coclass interfaces of the four tweak kinds. Only the members SystemTweakUI calls
// (ManagedTweakEngine.cs, TweaksControl.xaml.cs). The manager loads nothing and answers no groups.
// The ITweak* interfaces themselves stay in SystemTweakUI/src/TWEAKENGINELib/TweakEngine.cs.
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace TWEAKENGINELib
{
    public class TweakManager
    {
        public void AddXML(IStream stream)
        {
        }

        public void GetGroup(int index, out Group group)
        {
            group = null;
        }

        public int GetGroupCount()
        {
            return 0;
        }
    }

    public interface Group
    {
        string GetName();
        int GetTweakCount();
        void GetTweak(int index, out object tweak);
    }

    // Coclass interfaces: each carries the GUID of its default ITweak* interface.
    [ComImport, Guid("0FF7862C-5389-4A59-975B-B39EA59A0C6B")]
    public interface TweakCheckBox : ITweakCheckBox { }

    [ComImport, Guid("23711104-4C2A-4FBD-818A-CE4B8A1D2016")]
    public interface TweakComboBox : ITweakComboBox { }

    [ComImport, Guid("C099F267-0C72-46E1-93CF-5A9979E4E274")]
    public interface TweakCustom : ITweakCustom { }

    [ComImport, Guid("0DC21FA8-50D2-4E84-B1B2-652CD8E31BFA")]
    public interface TweakSetFolder : ITweakSetFolder { }
}
