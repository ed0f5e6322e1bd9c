/*
 * Models one update as an observable object for WPF binding, where every property setter raises
 * PropertyChanged only when the value actually changes. The constructor maps a type string to
 * UpdateType and formats the size, and ModifyUpdateState moves the state forward while keeping the
 * prior one in PreviousState. The two concrete classes hand the work to the singleton
 * ProductUpdater or AntivirusUpdater, passing the update itself to DoUpdate.
 */
using System;
using System.IO.Compression;
using System.Windows;

namespace UpdaterUI
{
    public abstract class Update : System.ComponentModel.INotifyPropertyChanged
    {
        public abstract void DoUpdate();
        public abstract void Cancel();

        /// <summary>
        /// The type of update to be performed.
        /// </summary>
        public UpdateType Type
        {
            get { return _type; }
            set
            {
                if (_type == value)
                    return;

                _type = value;
                OnPropertyChanged("Type");
            }
        }

        public uint Id
        {
            get { return _id; }
            set
            {
                if (_id == value)
                    return;

                _id = value;
                OnPropertyChanged("Id");
            }
        }

        public string Name
        {
            get { return _name; }

            set
            {
                if (string.Equals(_name, value))
                    return;

                _name = value;
                OnPropertyChanged("Name");
            }
        }

        public string Description
        {
            get { return _description; }

            set
            {
                if (string.Equals(_description, value))
                    return;

                _description = value;
                OnPropertyChanged("Description");
            }
        }

        public string Version
        {
            get { return _version; }

            set
            {
                if (string.Equals(_version, value))
                    return;

                _version = value;
                OnPropertyChanged("Version");
            }
        }

        public string Size
        {
            get { return _size; }

            set
            {
                if (string.Equals(_size, value))
                    return;

                _size = value;
                OnPropertyChanged("Size");
            }
        }

        /// <summary>
        /// Private setter, so state changes go only through the constructor or ModifyUpdateState.
        /// </summary>
        public UpdateState CurrentState
        {
            get { return _currentState; }

            private set
            {
                if (_currentState == value)
                    return;

                _currentState = value;
                OnPropertyChanged("CurrentState");
            }
        }

        public UpdateState PreviousState
        {
            get { return _previousState; }

            private set
            {
                if (_previousState == value)
                    return;

                _previousState = value;
                OnPropertyChanged("PreviousState");
            }
        }

        public uint Error
        {
            get { return _error; }

            set
            {
                if (_error == value)
                    return;

                _error = value;
                OnPropertyChanged("Error");
            }
        }

        /// <summary>
        /// Events raised by these assignments reach no handler, as none can be attached yet. A size
        /// of 0 leaves Size null; as size is a uint, the largest value formats as "4.00" under the
        /// gigabyte string.
        /// </summary>
        public Update(uint id, string type, string name, string description, string version, uint size)
        {
            Id = id;
            Name = name;
            Description = description;
            Version = version;

            if (0 < size)
                Size = Global.FormatBytes(size);

            CurrentState = UpdateState.Pending;
            PreviousState = UpdateState.Pending;
            Error = 0;

            // Matching ignores case: "Antivirus" and "antivirus" both give Antivirus,
            // "PerformanceDefinitions" gives PerformanceDefinitions, and any other string,
            // including an empty one, gives Product.
            switch (type.ToLower())
            {
                case "antivirus":
                    Type = UpdateType.Antivirus;
                    break;

                case "performancedefinitions":
                    Type = UpdateType.PerformanceDefinitions;
                    break;

                default:
                    Type = UpdateType.Product;
                    break;
            }
        }

        /// <summary>
        /// PreviousState is set on the calling thread, while CurrentState is set synchronously on
        /// the UI dispatcher, so the caller waits until the UI thread has applied it. Example:
        /// moving from Pending to a new state X sets PreviousState to Pending and CurrentState to
        /// X, and repeating X does nothing. Application.Current must exist.
        /// </summary>
        public void ModifyUpdateState(UpdateState newState)
        {
            if (CurrentState != newState)
            {
                PreviousState = CurrentState;
                Application.Current.Dispatcher.Invoke(new Action(() => CurrentState = newState));
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        private UpdateType _type;
        private uint _id;
        private string _name;
        private string _description;
        private string _version;
        private string _size;
        private UpdateState _currentState;
        private UpdateState _previousState;
        private uint _error;
    }

    /// <summary>
    /// The type string passes through unchanged, so a ProductUpdate built with "antivirus" reports
    /// Type Antivirus while still updating through ProductUpdater.
    /// </summary>
    public class ProductUpdate : Update
    {
        public ProductUpdate(uint id, string type, string name, string description, string version, uint size)
            : base(id, type, name, description, version, size)
        {
        }

        public override void DoUpdate()
        {
            ProductUpdater.Instance.DoUpdate(this);
        }

        public override void Cancel()
        {
            ProductUpdater.Instance.Cancel();
        }
    }

    /// <summary>
    /// Always reports Type Antivirus, as the constructor fixes the type string.
    /// </summary>
    public class AntivirusUpdate : Update
    {
        public AntivirusUpdate(uint id, string name, string description, string version, uint size)
            : base(id, "Antivirus", name, description, version, size)
        {
        }

        public override void DoUpdate()
        {
            AntivirusUpdater.Instance.DoUpdate(this);
        }

        public override void Cancel()
        {
            AntivirusUpdater.Instance.Cancel();
        }
    }
}
