/*
 * Builds the text and renewal choices shown by the subscription reminder view, and opens the
 * purchase page on request. The constructor reads SubscriptionDaysLeft from
 * WPFData.ProgramData.Current and sets MainText and SubText from string keys chosen by the sign
 * and size of that count, after filling ComboOptions with a now and a later choice. Each property
 * setter raises PropertyChanged only when the value actually changes, so assignments refresh any
 * bindings. Renew compares ComboSelection against the later choice's text, so the selection and
 * the options must come from the same LoadString keys.
 */
using System;
using BELVIVEL.Common;

namespace SubscriptionReminder {
    
    
    /// <summary>
    /// ViewModel that is use on SubRemind main user control
    /// </summary>
    internal class SubscriptionReminderViewModel : global::System.ComponentModel.INotifyPropertyChanged {
        
        /// <summary>
        /// ViewModel Constructor
        /// </summary>
        public SubscriptionReminderViewModel() {
            // load our combo box of renewal choices
            this.ComboOptions = new System.Collections.ObjectModel.ObservableCollection<string>();
            // The default selection below and the test in Renew both use these loaded strings, so
            // the keys here must stay in step with them.
            this.ComboOptions.Add(Global.LoadString("IDS_RENEW_NOW", LoadStringTransform.None));
            this.ComboOptions.Add(Global.LoadString("IDS_RENEW_LATER", LoadStringTransform.None));
            // choose a default option
            this.ComboSelection = Global.LoadString("IDS_RENEW_NOW", LoadStringTransform.None);
            
            // choose the appropriate messaging
            if (0 < WPFData.ProgramData.Current.SubscriptionDaysLeft) {
                // A count of exactly 1 uses the singular message; for example, 5 days left formats
                // IDS_EXPIRES_PLURAL with 5.
                if (WPFData.ProgramData.Current.SubscriptionDaysLeft == 1) {
                    this.MainText = String.Format(SubscriptionReminder.Global.LoadString("IDS_EXPIRES_SINGULAR", LoadStringTransform.None), WPFData.ProgramData.Current.SubscriptionDaysLeft);
                }
                else {
                    this.MainText = string.Format(SubscriptionReminder.Global.LoadString("IDS_EXPIRES_PLURAL", LoadStringTransform.None), WPFData.ProgramData.Current.SubscriptionDaysLeft);
                }
                this.SubText = SubscriptionReminder.Global.LoadString("IDS_EXPIRES_MESSAGE", LoadStringTransform.None);
            }
            else if (WPFData.ProgramData.Current.SubscriptionDaysLeft == 0) {
                // A count of 0 uses IDS_EXPIRED formatted with 0, and shares IDS_EXPIRED_MESSAGE
                // with the negative branch.
                this.MainText = String.Format(SubscriptionReminder.Global.LoadString("IDS_EXPIRED", LoadStringTransform.None), WPFData.ProgramData.Current.SubscriptionDaysLeft);
                this.SubText = SubscriptionReminder.Global.LoadString("IDS_EXPIRED_MESSAGE", LoadStringTransform.None);
            }
            else if (0 > WPFData.ProgramData.Current.SubscriptionDaysLeft) {
                // A negative count is the number of days expired; negating it gives the positive
                // number to show. For example, -3 becomes 3 and picks IDS_EXPIRED_PLURAL, while -1
                // becomes 1 and picks the singular text.
                int difference = -1 * WPFData.ProgramData.Current.SubscriptionDaysLeft;
                if (difference == 1) {
                    this.MainText = String.Format(SubscriptionReminder.Global.LoadString("IDS_EXPIRED_SINGULAR", LoadStringTransform.None), difference);
                }
                else {
                    this.MainText = String.Format(SubscriptionReminder.Global.LoadString("IDS_EXPIRED_PLURAL", LoadStringTransform.None), difference);
                }
                this.SubText = SubscriptionReminder.Global.LoadString("IDS_EXPIRED_MESSAGE", LoadStringTransform.None);
            }
        }
    
        /// <summary>
        /// Property Backing Variable - Main Text
        /// </summary>
        private string _mainText;
    
        /// <summary>
        /// Message that communicates the number of days until expiration, or days expired
        /// </summary>
        public string MainText {
            get {
                return this._mainText;
            }
            set {
                // String.Equals treats two nulls as equal, so reassigning the same text, or null
                // over null, raises no notification.
                if (String.Equals(this._mainText, value))
                {
                    return;
                }
                this._mainText = value;
                this.OnPropertyChanged("MainText");
            }
        }
        
        /// <summary>
        /// Property Backing Variable - SubText
        /// </summary>
        private string _subText;
        
        /// <summary>
        /// Subtext for MainText message
        /// </summary>
        public string SubText {
            get {
                return this._subText;
            }
            set {
                if (String.Equals(this._subText, value))
                {
                    return;
                }
                this._subText = value;
                this.OnPropertyChanged("SubText");
            }
        }
        
        /// <summary>
        /// Property Backing Variable - Comboboxes
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<string> _comboOptions;
        
        /// <summary>
        /// Renewal options for combobox
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<string> ComboOptions {
            get {
                return this._comboOptions;
            }
            set {
                // Uses reference comparison, so a different collection with identical items still
                // notifies. Edits inside the current collection are reported by
                // ObservableCollection itself, not here.
                if (object.ReferenceEquals(this._comboOptions, value))
                {
                    return;
                }
                this._comboOptions = value;
                this.OnPropertyChanged("ComboOptions");
            }
        }
        
        /// <summary>
        /// Property Backing Variable - Combobox options
        /// </summary>
        private string _comboSelection;
        
        /// <summary>
        /// Control binding for the selected combo option
        /// </summary>
        public string ComboSelection {
            get {
                return this._comboSelection;
            }
            set {
                if (String.Equals(this._comboSelection, value))
                {
                    return;
                }
                this._comboSelection = value;
                this.OnPropertyChanged("ComboSelection");
            }
        }
        
        /// <summary>
        /// Primary method for initiating a renewal
        /// </summary>
        public void Renew() {
            // Any selection other than the later string, including null or a value not in the
            // list, opens Purchase through Process.Start.
            if (ComboSelection != Global.LoadString("IDS_RENEW_LATER", LoadStringTransform.None)) {
                System.Diagnostics.Process.Start(BELVIVEL.Common.Url.Purchase);
            }
        }
        
        /// <summary>
        /// Property changed event
        /// </summary>
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Handler for property change notifications
        /// </summary>
        /// <param name="propertyName">Property Changed</param>
        public virtual void OnPropertyChanged(string propertyName) {
            // Copying the delegate to a local means that a handler removed on another thread,
            // between the null check and the call, cannot cause a null invocation.
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if ((null != handler)) {
                handler(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        
    }
}
