/*
 * Models a tree of registry key paths with a lock status on each node, read from and written to
 * the "User Locks" section of regkeys.txt in the program's base directory. Root builds a fresh
 * tree from that section. It passes each stored path to the public Add, which validates the path
 * and walks or creates one node per segment. Views bind through change notifications; OnClick and
 * the *All methods change status and expansion recursively, and Save on the root rewrites the
 * whole section from the current statuses.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace RegistryFixer.Settings.Data
{
    class RegNode : INotifyPropertyChanged
    {
        public RegNode Parent
        {
			get { return parent; }
            private set 
            {
				if (parent == value) return;
				parent = value; OnPropertyChanged("IsRoot"); OnPropertyChanged("Root"); OnPropertyChanged("Path"); OnPropertyChanged("Parent");
            }
        }
        public ObservableCollection<RegNode> Children
        {
			get { return childs; }
            private set 
            {
                if (childs == value) return;
				childs = value; OnPropertyChanged("HasChildren"); OnPropertyChanged("IsLeafNode"); OnPropertyChanged("Root"); OnPropertyChanged("Children");
            }
        }

        public bool IsRoot { get { return null == Parent; } }
        public bool HasChildren { get { return 0 < Children.Count; } }
        public bool IsLeafNode { get { return !HasChildren; } }

        public string Name
        {
            get { return name; }
            private set
            {
                if (string.Equals(name, value)) return;
                name = value; OnPropertyChanged("Path"); OnPropertyChanged("Name");
            }
        }
        /// <summary>
        /// The path is built from the ancestors, each segment followed by a backslash, and the root
        /// contributes nothing. A node named Software under HKEY_CURRENT_USER has the path
        /// "HKEY_CURRENT_USER\Software\".
        /// </summary>
        public string Path
        {
            get { return null != Parent ? Parent.Path + Name + '\\' : ""; }
        }
        public KeyStatus Status
        {
            get { return status; }
            set
            {
                if (status == value) return;
                status = value; OnPropertyChanged("Status");
            }
		}
		public bool IsExpanded
		{
			get { return expanded; }
			set
			{
				if (expanded == value) return;
				expanded = value; OnPropertyChanged("IsExpanded");
			}
		}

		public override string ToString()
		{
			return string.Format("{0}={1}", Path, Status);
		}

		/// <summary>
		/// Nodes start expanded with an empty child list, and Status keeps its default of None
		/// until it is set.
		/// </summary>
		private RegNode(string strName, RegNode oParent)
        {
            Parent = oParent;
			Children = new ObservableCollection<RegNode>();
            Name = strName;
			IsExpanded = true;
        }

        /// <summary>
        /// Returns false without touching the tree when the path fails IsValidKey. Trailing
        /// backslashes are trimmed before splitting so the last segment is not empty;
        /// "HKEY_USERS\Foo\" becomes the queue HKEY_USERS, Foo.
        /// </summary>
        public bool Add(string strPath, KeyStatus eStatus = KeyStatus.Locked)
        {
            if (!IsRoot) throw new Exception("This method should only be called on the root node");            

            if (!IsValidKey(strPath))
                return false;

            string strTemp = strPath.TrimEnd('\\');
            string[] strParts = strTemp.Split('\\');

            Queue<string> queue = new Queue<string>(strParts);

            Add(queue, eStatus);

            return true;
        }

        /// <summary>
        /// Consumes one segment per level. It finds a child with that name, ignoring case, or
        /// creates one, then either sets the status on the last segment or recurses into that child
        /// with the rest. Nodes passed on the way keep their status, and new ones start at None.
        /// </summary>
        private void Add(Queue<string> oQueue, KeyStatus eStatus)
        {
            if (0 == oQueue.Count)
                throw new ArgumentException("Queue cannot be empty", "oQueue");
            
            string strName = oQueue.Dequeue();
            if (String.IsNullOrEmpty(strName))
                throw new Exception("Strings in the queue cannot be null or empty");

            RegNode node = Children.FirstOrDefault(p => 0 == String.Compare(strName, p.Name, true));
            if (null == node)
            {
                node = new RegNode(strName, this);
                Children.Add(node);
            }

            if (0 == oQueue.Count)
                node.Status = eStatus;
            else
                node.Add(oQueue, eStatus);
        }

        /// <summary>
        /// This one file is shared by every node and by Root.
        /// </summary>
        static BELVIVEL.Common.IniFile m_oIniFile = new BELVIVEL.Common.IniFile(
            System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "regkeys.txt"));

        private const string m_strIniSection = "User Locks";

        private RegNode parent;
        private ObservableCollection<RegNode> childs;
        private string name;
        private KeyStatus status;
        private bool expanded;

        /// <summary>
        /// The root clears the section first so removed keys vanish. Then one entry is written per
        /// node whose Status is not None, inner nodes included.
        /// </summary>
        public void Save()
        {
            // Each entry's key is the node's Path, so it keeps a trailing backslash, which
            // IsValidKey accepts when Root reads it back.
            if (IsRoot) // write ini header
                m_oIniFile.DeleteSection(m_strIniSection);
            else if (KeyStatus.None != Status) // write path to ini
                m_oIniFile.Write(m_strIniSection, Path, Status.ToString());

            // process childs
            foreach (RegNode child in Children)
                child.Save();
        }

		public void ExpandAll()
		{
			IsExpanded = true;
			foreach (RegNode child in Children)
				child.ExpandAll();
		}

		/// <summary>
		/// The root is left expanded so that the hive nodes stay visible.
		/// </summary>
		public void CollapseAll()
		{
			if (!IsRoot)
				IsExpanded = false;
			foreach (RegNode child in Children)
				child.CollapseAll();
		}

		/// <summary>
		/// Only leaves with no status get locked; inner nodes, and leaves already Locked or
		/// Blocked, keep their status.
		/// </summary>
		public void LockAll()
		{
			if (IsLeafNode && (KeyStatus.None == Status))
				Status = KeyStatus.Locked;

			foreach (RegNode child in Children)
				child.LockAll();
		}

		public void UnlockAll()
		{
			Status = KeyStatus.None;
			foreach (RegNode child in Children)
				child.UnlockAll();
		}

		public void OnClick()
		{
			// Any status, Blocked included, toggles to None, and only None toggles to Locked.
			// Every descendant and every ancestor up to the root is then cleared, so after a click
			// no node above or below this one holds a status.
			Status = (KeyStatus.None != Status) ? KeyStatus.None : KeyStatus.Locked;

			foreach (RegNode child in Children)
				child.UnlockAll();

			for (RegNode node = Parent; null != node; node = node.Parent)
				node.Status = KeyStatus.None;

		}

		/// <summary>
		/// Each access rereads the file and returns a new tree, so two reads give two separate
		/// objects.
		/// </summary>
		public static RegNode Root
		{
			get
			{
				RegNode root = new RegNode("", null);

				string[] strKeys =  m_oIniFile.GetKeys(m_strIniSection);
				foreach (string strKey in strKeys)
				{
					if (String.IsNullOrEmpty(strKey))
						continue;
					
					string strValue = m_oIniFile.Read(m_strIniSection, strKey, "");
					KeyStatus eStatus = KeyStatus.None;
					// When the stored value is not a KeyStatus name, TryParse leaves eStatus at
					// None.
					Enum.TryParse<KeyStatus>(strValue, out eStatus);

					// Keys that fail IsValidKey are skipped, because Add returns false for them.
					root.Add(strKey, eStatus);
				}

				return root;
			}
		}

        public static bool IsValidKey(string strKey)
        {
            if (String.IsNullOrEmpty(strKey))
                return false;

            // The pattern accepts one of the six hive names in any case, then zero or more
            // segments of a backslash and non-empty text, then an optional single trailing
            // backslash. "hkey_local_machine\Software\" passes, while "HKLM\Software" or a key
            // with a doubled backslash does not.
            string strRegExp = @"^(?:HKEY_LOCAL_MACHINE|HKEY_CURRENT_USER|HKEY_CLASSES_ROOT|HKEY_USERS|HKEY_CURRENT_CONFIG|HKEY_DYN_DATA)(?:\\{1}[^\\]+)*\\?$";
            return Regex.IsMatch(strKey, strRegExp, RegexOptions.IgnoreCase);
        }

        public enum KeyStatus
        {
            None,       // no lock
            Locked,     // manual lock
            Blocked     // auto lock, i.e. in use
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
