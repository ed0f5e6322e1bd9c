/*
 * Holds the four display values of one list row and raises PropertyChanged on every set, naming
 * the property that changed, so a bound view refreshes whenever a value is replaced. A set raises
 * the event even when the new value equals the old one.
 */
using System;
using System.ComponentModel;

namespace MainUI.ProblemsPage
{
	/// <summary>
	/// One installed security program in the security tab's list.
	/// </summary>
	public class SimpleItem_class : INotifyPropertyChanged
	{
		private string m_DisplayName_string;
		private string m_DisplayNameTooltip_string;
		private string m_DisplayProgramType_string;
		private SecurityProgramStatus_enum m_SecurityProgramStatus_enum;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The null-conditional call skips raising when no handler is attached. The name passed
		/// must match the property name exactly, because bindings match on that string, so renaming
		/// a property means renaming its string too.
		/// </summary>
		private void NotifyPropertyChanged(String PropertyName_string)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyName_string));
		}

		public string mProp_DisplayName_string
		{
			get { return m_DisplayName_string; }
			set { m_DisplayName_string = value; NotifyPropertyChanged("mProp_DisplayName_string"); }
		}

		public string mProp_DisplayNameTooltip_string
		{
			get { return m_DisplayNameTooltip_string; }
			set { m_DisplayNameTooltip_string = value; NotifyPropertyChanged("mProp_DisplayNameTooltip_string"); }
		}

		public string mProp_DisplayProgramType_string
		{
			get { return m_DisplayProgramType_string; }
			set { m_DisplayProgramType_string = value; NotifyPropertyChanged("mProp_DisplayProgramType_string"); }
		}

		public SecurityProgramStatus_enum mProp_SecurityProgramStatus_enum
		{
			get { return m_SecurityProgramStatus_enum; }
			set { m_SecurityProgramStatus_enum = value; NotifyPropertyChanged("mProp_SecurityProgramStatus_enum"); }
		}
	}
}
