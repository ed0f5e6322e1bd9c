/*
 * Declares four COM interfaces for calling native tweak objects through runtime-callable wrappers.
 * Each interface is imported by its GUID, so the GUID must equal the native interface ID, or the
 * query for that interface fails and the cast throws InvalidCastException. Strings cross the
 * boundary as BSTRs, and flags and indexes as 32-bit ints. Warning 1591, for missing XML
 * documentation, is turned off for these declarations and restored after them.
 */
#pragma warning disable 1591

namespace TWEAKENGINELib {
    
    
    /// <summary>
    /// With no InterfaceType attribute, the interface is treated as dual. Early-bound calls go
    /// through vtable slots in declaration order, and the DispIds apply only to late-bound
    /// IDispatch calls. Reordering or inserting a member shifts every later slot.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("0FF7862C-5389-4A59-975B-B39EA59A0C6B")]
    public interface ITweakCheckBox {
        
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetName();
        
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetDesc();
        
        /// <summary>
        /// Returns the raw int, not a bool, so the caller decides how a nonzero result is read.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        int IsSupportedOS([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strOS, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strPlatform);
        
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        int IsEnabled();
        
        /// <summary>
        /// The flag goes in as an int, like IsEnabled's return value, not as a bool.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        void Enable([System.Runtime.InteropServices.InAttribute()] int Enable);
    }

    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("23711104-4C2A-4FBD-818A-CE4B8A1D2016")]
    public interface ITweakComboBox {
        
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetName();
        
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetDesc();
        
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        int IsSupportedOS([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strOS, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strPlatform);
        
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        int GetComboItemCount();
        
        /// <summary>
        /// The dispatch IDs jump from 4 to 6 here. That affects only late binding, since the vtable
        /// position still follows declaration order, which makes SetSelItem the interface's fifth
        /// method.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        void SetSelItem([System.Runtime.InteropServices.InAttribute()] int lItem);
        
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetComboItem([System.Runtime.InteropServices.InAttribute()] int lItem);
        
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        int GetSelItem();
    }

    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("C099F267-0C72-46E1-93CF-5A9979E4E274")]
    public interface ITweakCustom {
        
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetName();
        
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetDesc();
        
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        int IsSupportedOS([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strOS, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strPlatform);
        
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetButtonText();
        
        /// <summary>
        /// The two coordinates are passed as plain ints and nothing is returned, so this interface
        /// reports no outcome from the UI that is shown.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        void ShowUI([System.Runtime.InteropServices.InAttribute()] int x, [System.Runtime.InteropServices.InAttribute()] int y);
    }

    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("0DC21FA8-50D2-4E84-B1B2-652CD8E31BFA")]
    public interface ITweakSetFolder {
        
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetName();
        
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetDesc();
        
        /// <summary>
        /// The folder is passed in and read back as a BSTR, so the managed string is converted on
        /// each call.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        void SetFolder([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strFolder);
        
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetFolder();
        
        /// <summary>
        /// IsSupportedOS is the fifth method here but the third in the other three interfaces. The
        /// four interfaces therefore share no common vtable layout and cannot be folded into one
        /// base interface without changing the slots.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        int IsSupportedOS([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strOS, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strPlatform);
    }
}

#pragma warning restore 1591
