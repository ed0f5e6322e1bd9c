namespace SystemTweakUI.Classes {
    
    /// <summary>
    /// Enum of Types of tweak
    /// </summary>
    public enum TweakType {
        CheckBox,
        ComboBox,
        SetPath,
        /// <summary>
        /// Custom tweaks show their own UI through ITweakCustom.ShowUI instead of a control built
        /// here.
        /// </summary>
        Custom
    }

    /// <summary>
    /// Enum of Tweak Change Status
    /// </summary>
    public enum TweakStatus {
        NoChange,
        /// <summary>
        /// Pending marks a change that has been made in the UI but not yet applied or cancelled.
        /// </summary>
        Pending
    }

    /// <summary>
    /// Enum of Tweak Change Reason
    /// </summary>
    public enum ChangeReason {
        StatusChanged,
        ValueChanged
    }
}
