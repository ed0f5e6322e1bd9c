/*
 * Singleton data source for a battery details view. UpdateData reads the charge fraction, power
 * source and remaining time from Power, turns them into display strings and flags, and raises
 * PropertyChanged once per changed property so bound views refresh. In the designer it fills fixed
 * sample values and returns before raising any notification. State lives only in the properties of
 * the one instance from DataInstance, so each UpdateData call overwrites the results of the
 * previous one.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Resources;
using System.Reflection;
using DashboardData.Properties;
using System.Windows;
using System.Threading.Tasks;

namespace DashboardData
{
    /// <summary>
    /// This class contains the implementation of the data class that backs the Battery Details popup
    /// in Dashboard.
    /// </summary>
    public class BatteryInfo: INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members

        /// <summary>
        /// This event is raised when a property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        #region Observable properties
        // mProp – Mutating property
        // tProp – Tracking property
        // pProp – Publishing property
        
        public string mProp_BatteryStateDisplay_string { get; private set; }
        public string mProp_BatteryCurrentChargePercentageDisplay_string { get; private set; }
        public float mProp_BatteryCurrentChargeRemainingValue_0_To_1_float { get; private set; }
        public string mProp_EstimatedTimeRemainingLabel_string { get; private set; }
        public double mProp_BatteryRemainingMinutes_double { get; private set; }
        public string mProp_BatteryTimeRemainingDisplay_string { get; private set; }
        public bool mProp_LightningBoltVisible_bool { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// The private constructor leaves the static field below as the only way to get an
        /// instance.
        /// </summary>
        private BatteryInfo()
        {
        }
        #endregion

        #region Public data member accessors
        
        /// <summary>
        /// This property provides access to the singleton instance of this class.
        /// </summary>
        public static BatteryInfo DataInstance
        {
            get { return m_oBatteryInfo; }
        }
        #endregion

        #region Private implementation

        /// <summary>
        /// PropertyChanged is null while nothing is subscribed, so the check avoids a
        /// NullReferenceException. The name passed must match the property name exactly, or
        /// bindings on that property will not refresh.
        /// </summary>
        private void NotifyPropertyChanged(string PropertyName_string)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName_string));
        }

        /// <summary>
        ///  This method is expected to be called on a Task, if possible.
        /// </summary>
        public void UpdateData()
        {
            System.Resources.ResourceManager oResourceManager = new ResourceManager("DashboardData.Properties.Resources", Assembly.GetExecutingAssembly());

            // The designer branch sets sample values only. Because it returns early, Power is
            // never queried there.
            if (IsInDesignMode)
            {
                mProp_BatteryStateDisplay_string = oResourceManager.GetString("IDS_BATTERY_CURRENT_CHARGE");
                mProp_BatteryCurrentChargePercentageDisplay_string = "36%";
                mProp_BatteryRemainingMinutes_double = 80;
                mProp_BatteryCurrentChargeRemainingValue_0_To_1_float = 0.36f;
                mProp_EstimatedTimeRemainingLabel_string = oResourceManager.GetString("IDS_ESTIMATED_TIME_REMAINING");
                mProp_BatteryTimeRemainingDisplay_string = "1:20 minutes";
                mProp_LightningBoltVisible_bool = false;
                return;
            }
            mProp_BatteryCurrentChargeRemainingValue_0_To_1_float = Power.BatteryRemaining;
            NotifyPropertyChanged("mProp_BatteryCurrentChargeRemainingValue_0_To_1_float");

            // The fraction is scaled to a whole percentage, e.g. 0.874 becomes 87.4, which rounds
            // to 87. The same rounded value is reused below to decide between charged and
            // charging.
            int BatteryChargeRounded_int = (int)Math.Round(mProp_BatteryCurrentChargeRemainingValue_0_To_1_float * 100);
            mProp_BatteryCurrentChargePercentageDisplay_string = string.Format(Resources.IDS_BATTERY_CHARGE_PERCENTAGE, BatteryChargeRounded_int);
            NotifyPropertyChanged("mProp_BatteryCurrentChargePercentageDisplay_string");

            // On battery, the view shows the current-charge label with no bolt. On external power,
            // the rounded percentage picks charged (100 or more, no bolt) or charging (below 100,
            // bolt). Because of rounding, 0.996 counts as charged.
            if (Power.IsRunningOnBattery)
            {
                mProp_BatteryStateDisplay_string = oResourceManager.GetString("IDS_BATTERY_CURRENT_CHARGE");
                mProp_LightningBoltVisible_bool = false;
            }
            else
            {
                if (BatteryChargeRounded_int >= 100)
                {
                    mProp_BatteryStateDisplay_string = oResourceManager.GetString("IDS_BATTERY_CHARGED");
                    mProp_LightningBoltVisible_bool = false;
                }
                else
                {
                    mProp_BatteryStateDisplay_string = oResourceManager.GetString("IDS_BATTERY_CHARGING");
                    mProp_LightningBoltVisible_bool = true;
                }
            }
            // Both notifications come after the branches, so each is raised exactly once whichever
            // branch ran.
            NotifyPropertyChanged("mProp_BatteryStateDisplay_string");
            NotifyPropertyChanged("mProp_LightningBoltVisible_bool");
            mProp_EstimatedTimeRemainingLabel_string = oResourceManager.GetString("IDS_ESTIMATED_TIME_REMAINING");
            NotifyPropertyChanged("mProp_EstimatedTimeRemainingLabel_string");
            TimeSpan BatteryRemaining = Power.BatteryTime;
            mProp_BatteryRemainingMinutes_double = BatteryRemaining.TotalMinutes;

            // A remaining time that is zero, negative, NaN, infinite or at double.MaxValue shows
            // the localized unknown string instead of a duration. For example, a zero TimeSpan
            // gives 0 minutes and therefore shows unknown.
            if ((mProp_BatteryRemainingMinutes_double <= 0) || (mProp_BatteryRemainingMinutes_double >= (double.MaxValue))
                 || double.IsPositiveInfinity(mProp_BatteryRemainingMinutes_double)
                 || double.IsNaN(mProp_BatteryRemainingMinutes_double)
                 )
            {
                mProp_BatteryTimeRemainingDisplay_string = oResourceManager.GetString("IDS_UNKNOWN_VALUE");
            }
            else
            {
                // TimeSpan.ToString uses the constant format, so 80 minutes displays as
                // "01:20:00".
                mProp_BatteryTimeRemainingDisplay_string = BatteryRemaining.ToString();
            }
            NotifyPropertyChanged("mProp_BatteryTimeRemainingDisplay_string");
        }
        #endregion

        #region Private members
        private bool IsInDesignMode
        {
            get
            {
                // WPF designers override the default metadata of IsInDesignModeProperty, so this
                // default reads true inside a designer and false at runtime.
                return (bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue;
            }
        }
        /// <summary>
        /// Created during static initialization, before DataInstance first returns it.
        /// </summary>
        private static BatteryInfo m_oBatteryInfo = new BatteryInfo();
        #endregion
    }
}
