using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.Threading;
using System.Diagnostics;

namespace DashboardData
{
    /// <summary>
    /// This class contains logic for things like hiding/showing controls on the view, i.e. elements
    /// of the UserInfo view.
    /// </summary>
    public class DashboardPage
    {
        #region Observable properties
        // mProp – Mutating property
        // tProp – Tracking property
        // pProp – Publishing property

        /// <summary>
        /// If SpecType is Follow, make this visible only
        /// </summary>
        public Visibility FollowSpecVisibility { get; private set; }

        /// <summary>
        /// The Follow visibility must be the inverse of this value, so that only one or the other is
        /// visible at any given time.
        /// </summary>
        public Visibility NonSpecVisibility { get; private set; }

        /// <summary>
        /// Set this to Visible if we are running on a laptop
        /// </summary>
        public Visibility BatteryVisibility { get; private set; }

        /// <summary>
        /// Set this to Visible if it is not a laptop.
        /// </summary>
        public Visibility ExpandedSysInfoVisibility { get; private set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the DashboardPage class.  Simply calls the method to update
        /// the data.
        /// </summary>
        private DashboardPage()
        {
            // Runs during the static initialization at m_oDashboardPage, so the laptop check
            // happens once, when the type is first used.
            UpdateData();
        }
        #endregion

        #region Public data members

        /// <summary>
        /// This is the singleton instance for DashboardPage
        /// </summary>
        public static DashboardPage DataInstance
        {
            get{ return m_oDashboardPage; }
        }

        /// <summary>
        /// Checks if the tasks that are running behind the UI should be cancelled because
        /// the item they are grabbing information about (i.e. a hard drive may be removed)
        /// </summary>
        /// <param name="oCancellationToken">Task Cancellation token provided by the caller,
        /// who likely removed the item from the screen</param>
        /// <returns>True if we're expected to bail out.  Otherwise, false.</returns>
        public static bool HaveWeBeenCancelled(CancellationToken oCancellationToken)
        {
            // Only reports the state. Callers must return themselves, and work done before the
            // check is not undone.
            if (oCancellationToken.IsCancellationRequested)
            {
                Trace.WriteLine("We were cancelled before we could finish.");
                return true;
            }
            return false;
        }
        #endregion
        #region Private implementation

        /// <summary>
        /// Updates the data that is associated with the controls on the page.  Mainly hides or shows
        /// items that are not applicable in a given situation.
        /// </summary>
        public void UpdateData()
        {
            //Follow must be visible at all times, and NonSpec must be the inverse of this to avoid
            //weird things display-wise on the Dashboard.
            FollowSpecVisibility = Visibility.Visible;
            // Set before the design-mode branch so that both fixed values also hold in the
            // designer.
            NonSpecVisibility = Visibility.Collapsed;

            // The designer always gets the laptop layout without querying Power.
            if (IsInDesignMode)
            {
                BatteryVisibility = Visibility.Visible;
                ExpandedSysInfoVisibility = Visibility.Collapsed;
                return;
            }
            bool IsLaptop = Power.IsThisALaptop();

            // BatteryVisibility and ExpandedSysInfoVisibility are always set opposite, so exactly
            // one of the two panels shows.
            if (IsLaptop)
            {
                BatteryVisibility = Visibility.Visible;
                ExpandedSysInfoVisibility = Visibility.Collapsed;
            }
            else
            {
                BatteryVisibility = Visibility.Collapsed;
                ExpandedSysInfoVisibility = Visibility.Visible;
            }
        }
        #endregion
        #region Private members
        private bool IsInDesignMode
        {
            get
            {
                return (bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue;
            }
        }
        /// <summary>
        /// An exception from the constructor surfaces here as a TypeInitializationException on
        /// first access, and the type stays unusable after that.
        /// </summary>
        private static DashboardPage m_oDashboardPage = new DashboardPage();
        #endregion
    }
}
