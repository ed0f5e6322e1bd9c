/*
 * Holds the name, publisher and recommendation text for one running program as plain settable
 * string properties, and declares the PropertyChanged event that WPF data binding listens for.
 */
using System;
using System.ComponentModel;

namespace DashboardPageWPFUI.Controls
{
    public class RunningProgramInfo_class : INotifyPropertyChanged
    {
        public RunningProgramInfo_class()
        {

        }
        public String mProp_ProgramName_string { get; set; }
        public String mProp_ProgramPublisher_string { get; set; }
        public String mProp_ProgramRecommendation_string { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
