using System;

namespace SubscriptionUI.ClassObjects
{
    /// <summary>
    /// Singleton class used to share information between Wizard controls.
    /// </summary>
    public class DataManager
    {
        #region Member Variables

        /// <summary>
        /// All fields are read and written only under m_SyncRoot, the same lock Instance uses when
        /// it creates the object.
        /// </summary>
        private string m_SubscriberEmailAddress;
        private string m_SubscriberPassword;
        private uint m_SubsriptionDaysRemaining;
        private uint m_PCLicensesAvaliable;
        private string m_SubscriberCountryRegion;
        private string m_SubscriberFirstName;
        private string m_SubscriberLastName;
        /// <summary>
        /// Both opt-ins start true and stay on unless a caller clears them; strings start null and
        /// the counts start at 0.
        /// </summary>
        private bool m_SendProductUpdates = true;
        private bool m_SendProductOffers = true;

        #endregion // Member Variables

        #region Constructor / Initialization

        /// <summary>
        /// Private, so the only instance is the one Instance creates.
        /// </summary>
        private DataManager()
        {
        }

        #endregion // Constructor / Initialization

        #region Private Static Variables

        // Seed has to be initialized before m_Instance or the CLR freaks out.
        private static volatile object m_SyncRoot = new Object();
        /// <summary>
        /// Stays null until the first read of Instance; after that it is never reassigned.
        /// </summary>
        private static volatile DataManager m_Instance = null;

        #endregion // Private Static Variables

        #region Properties

        /// <summary>
        /// The only way to get a reference to this class is through this property.
        /// </summary>
        public static DataManager Instance
        {
            // Every read takes the lock, even after the instance exists, so callers in tight loops
            // can keep the returned reference.
            get
            {
                // The 'lock' statement creates a critical region to ensure that only 1
                // thread versus multiple threads can access m_Instance at the same time.
                lock (m_SyncRoot)
                {
                    // The null check sits inside the lock, so two threads calling at once can't
                    // each create an instance; later callers get the first one.
                    if (m_Instance == null)
                    { m_Instance = new DataManager(); }
                    return m_Instance;
                }
            }
            private set
            {
            }
        }

        /// <summary>
        /// Each property takes the lock on its own, so values written by separate setters, such as
        /// days remaining and licence count, are not read back as one consistent pair.
        /// </summary>
        public string SubscriberEmailAddress
        {
            get
            {
                // The 'lock' statement creates a critical region to ensure that only 1
                // thread versus multiple threads can access m_SubscriberEmailAddress at the same time.
                lock (m_SyncRoot)
                { return this.m_SubscriberEmailAddress; }
            }
            set
            {
                // The 'lock' statement creates a critical region to ensure that only 1
                // thread versus multiple threads can access m_SubscriberEmailAddress at the same time.
                lock (m_SyncRoot)
                { this.m_SubscriberEmailAddress = value; }
            }
        }

        public string SubscriberPassword
        {
            get
            {
                // The 'lock' statement creates a critical region to ensure that only 1
                // thread versus multiple threads can access m_SubscriberPassword at the same time.
                lock (m_SyncRoot)
                { return this.m_SubscriberPassword; }
            }
            set
            {
                // The 'lock' statement creates a critical region to ensure that only 1
                // thread versus multiple threads can access m_SubscriberPassword at the same time.
                lock (m_SyncRoot)
                { this.m_SubscriberPassword = value; }
            }
        }

        /// <summary>
        /// Unsigned, so never negative; stays 0 until set from serial number data.
        /// </summary>
        public uint SubscriptionDaysRemaining
        {
            get
            {
                // The 'lock' statement creates a critical region to ensure that only 1
                // thread versus multiple threads can access m_SubsriptionDaysRemaining at the same time.
                lock (m_SyncRoot)
                { return this.m_SubsriptionDaysRemaining; }
            }
            set
            {
                // The 'lock' statement creates a critical region to ensure that only 1
                // thread versus multiple threads can access m_SubsriptionDaysRemaining at the same time.
                lock (m_SyncRoot)
                { this.m_SubsriptionDaysRemaining = value; }
            }
        }

        public uint PCLicensesAvailable
        {
            get
            {
                // The 'lock' statement creates a critical region to ensure that only 1
                // thread versus multiple threads can access m_PCLicensesAvaliable at the same time.
                lock (m_SyncRoot)
                { return this.m_PCLicensesAvaliable; }
            }
            set
            {
                // The 'lock' statement creates a critical region to ensure that only 1
                // thread versus multiple threads can access m_PCLicensesAvaliable at the same time.
                lock (m_SyncRoot)
                { this.m_PCLicensesAvaliable = value; }
            }
        }

        public string SubscriberCountryRegion
        {
            get
            {
                // The 'lock' statement creates a critical region to ensure that only 1
                // thread versus multiple threads can access m_SubscriberCountryRegion at the same time.
                lock (m_SyncRoot)
                { return this.m_SubscriberCountryRegion; }
            }
            set
            {
                // The 'lock' statement creates a critical region to ensure that only 1
                // thread versus multiple threads can access m_SubscriberCountryRegion at the same time.
                lock (m_SyncRoot)
                { this.m_SubscriberCountryRegion = value; }
            }
        }

        public bool SendProductUpdates
        {
            get
            {
                // The 'lock' statement creates a critical region to ensure that only 1
                // thread versus multiple threads can access m_SendProductUpdates at the same time.
                lock (m_SyncRoot)
                { return this.m_SendProductUpdates; }
            }
            set
            {
                // The 'lock' statement creates a critical region to ensure that only 1
                // thread versus multiple threads can access m_SendProductUpdates at the same time.
                lock (m_SyncRoot)
                { this.m_SendProductUpdates = value; }
            }
        }

        public bool SendProductOffers
        {
            get
            {
                // The 'lock' statement creates a critical region to ensure that only 1
                // thread versus multiple threads can access m_SendProductOffers at the same time.
                lock (m_SyncRoot)
                { return this.m_SendProductOffers; }
            }
            set
            {
                // The 'lock' statement creates a critical region to ensure that only 1
                // thread versus multiple threads can access m_SendProductOffers at the same time.
                lock (m_SyncRoot)
                { this.m_SendProductOffers = value; }
            }
        }

        /// <summary>
        /// First and last names are set independently; either may still be null when the other is
        /// set.
        /// </summary>
        public string SubscriberFirstName
        {
            get
            {
                // The 'lock' statement creates a critical region to ensure that only 1
                // thread versus multiple threads can access m_SubscriberFirstName at the same time.
                lock (m_SyncRoot)
                { return this.m_SubscriberFirstName; }
            }
            set
            {
                // The 'lock' statement creates a critical region to ensure that only 1
                // thread versus multiple threads can access m_SubscriberFirstName at the same time.
                lock (m_SyncRoot)
                { this.m_SubscriberFirstName = value; }
            }
        }

        public string SubscriberLastName
        {
            get
            {
                // The 'lock' statement creates a critical region to ensure that only 1
                // thread versus multiple threads can access m_SubscriberLastName at the same time.
                lock (m_SyncRoot)
                { return this.m_SubscriberLastName; }
            }
            set
            {
                // The 'lock' statement creates a critical region to ensure that only 1
                // thread versus multiple threads can access m_SubscriberLastName at the same time.
                lock (m_SyncRoot)
                { this.m_SubscriberLastName = value; }
            }
        }

        #endregion // Properties
    }
}
