/*
 * Models one progress indicator as a bindable object: a range, a position and an optional caption.
 * The constructor and Reset both bring it back to a zero range and position with no text, going
 * through the setters so that only values that actually change raise notifications.
 */
using System;
using System.ComponentModel;

namespace WPFToolHost
{
	public class ProgressData : INotifyPropertyChanged
	{
		#region Constructors
		public ProgressData()
		{
			Reset();
		}
		#endregion
		#region Properties
		public double Minimum
		{
			get
			{
				return m_dMinimum;
			}
			set
			{
				if (m_dMinimum == value)
					return;
				m_dMinimum = value;
				OnPropertyChanged("IsProgressVisible");
				OnPropertyChanged("Minimum");
			}
		}
		public double Maximum
		{
			get
			{
				return m_dMaximum;
			}
			set
			{
				if (m_dMaximum == value)
					return;
				m_dMaximum = value;
				OnPropertyChanged("IsProgressVisible");
				OnPropertyChanged("Maximum");
			}
		}
		public double Value
		{
			get
			{
				return m_dValue;
			}
			set
			{
				if (m_dValue == value)
					return;
				m_dValue = value;
				// Only Value itself is announced here, since no derived property in this class
				// reads the position.
				OnPropertyChanged("Value");
			}
		}
		public string Text
		{
			get
			{
				return m_strText;
			}
			set
			{
				if (String.Equals(m_strText, value))
					return;
				m_strText = value;
				OnPropertyChanged("IsTextVisible");
				OnPropertyChanged("Text");
			}
		}

		/// <summary>
		/// This is computed from Text, which is why the Text setter announces this name as well.
		/// </summary>
		public bool IsTextVisible { get { return !String.IsNullOrEmpty(Text); } }
		#endregion

		#region Data Members

		private double m_dMinimum;
		private double m_dMaximum;
		private double m_dValue;
		private string m_strText;

		#endregion

		#region Methods

		/// <summary>
		/// On a new object the fields already hold 0 and null, so the call from the constructor
		/// changes nothing and raises no events. Later calls notify only the properties that
		/// differ.
		/// </summary>
		public void Reset()
		{
			Minimum = 0;
			Maximum = 0;
			Value = 0;
			// Setting null rather than an empty string has the same effect: IsTextVisible becomes
			// false.
			Text = null;
		}
		#endregion

		#region Events

		public event PropertyChangedEventHandler PropertyChanged;
		#endregion

		public virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
