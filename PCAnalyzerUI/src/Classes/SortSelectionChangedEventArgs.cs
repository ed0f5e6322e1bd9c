/*
 * Carries a sort description string and a ListSortDirection as data for a sort-selection event;
 * both are set by the constructor and stay writable through their properties.
 */
using System;
using System.ComponentModel;

namespace PCAnalyzerUI.Classes
{
	public class SortSelectionChangedEventArgs : EventArgs
	{
		private string m_sSortDescription;
		public string SortDescription
		{
			get { return m_sSortDescription; }
			set { m_sSortDescription = value; }
		}

		private ListSortDirection m_SortDirection;
		public ListSortDirection SortDirection
		{
			get { return m_SortDirection; }
			set { m_SortDirection = value; }
		}
		
		/* Constructor Begin */
		public SortSelectionChangedEventArgs( string sSortDescription, ListSortDirection lsd )
		{
			this.m_sSortDescription = sSortDescription;
			this.m_SortDirection = lsd;
		}
	}

}
