/*
 * Keeps the history records and the per-table scan targets in one XDocument, loaded lazily from an
 * XML file in Config.AppDataPath and saved back in full after each change. Every public method
 * takes the same lock before touching Root, so calls from several threads run one at a time on the
 * shared document. Targets are matched by table and case-insensitive path. A missing or malformed
 * file yields an empty root, which is written out on the first change.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BELVIVEL.Common;
using SOLLATRA.Data;

namespace SOLLATRA.Utilities
{
    /// <summary>
    /// Keeps the space-saved history and the scan targets of the large-file (table 0) and
    /// duplicate (table 1) finders in one XML file:
    /// &lt;SOLLATRA&gt;&lt;History Time LF DF JF WF/&gt;...&lt;Target Table Type Name Path Selected/&gt;...&lt;/SOLLATRA&gt;.
    /// The file is read on first use; every change writes it back.
    /// </summary>
    class DSSDBHelper
    {
        /// <summary>
        /// Created on the first read of Helper, unless the internal setter has already assigned
        /// one.
        /// </summary>
        private static DSSDBHelper _helper;

        private readonly string _file;
        /// <summary>
        /// Null until Root first runs; after that, no shown code sets it back to null.
        /// </summary>
        private XDocument _doc;
        /// <summary>
        /// Guards _doc and the file; every public method takes it.
        /// </summary>
        private readonly object _lock = new object();

        public static DSSDBHelper Helper
        {
            get
            {
                if (_helper == null)
                    _helper = new DSSDBHelper(Path.Combine(Config.AppDataPath, "SOLLATRA.xml"));
                return _helper;
            }
            internal set { _helper = value; }
        }

        internal DSSDBHelper(string file)
        {
            _file = file;
        }

        private XElement Root
        {
            get
            {
                if (_doc == null)
                {
                    try
                    {
                        // Only XmlException is caught, so an I/O error while reading propagates to
                        // the caller.
                        _doc = File.Exists(_file) ? XDocument.Load(_file) : null;
                    }
                    catch (System.Xml.XmlException)
                    {
                        _doc = null;
                    }
                    // A missing file, malformed XML and a document without a root all give a fresh
                    // SOLLATRA root; the old file stays untouched until the next Save.
                    if (_doc == null || _doc.Root == null)
                        _doc = new XDocument(new XElement("SOLLATRA"));
                }
                return _doc.Root;
            }
        }

        /// <summary>
        /// Each caller touches Root first, so _doc is set here; the whole document is rewritten on
        /// each change.
        /// </summary>
        private void Save()
        {
            string dir = Path.GetDirectoryName(_file);
            // Path.GetDirectoryName returns null or an empty string for a root or a bare file
            // name, and then no folder is created.
            if (!string.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);
            _doc.Save(_file);
        }

        public bool OpenConnnection()
        {
            lock (_lock)
            {
                // Forces the load. Root never returns null, so this returns true unless loading
                // throws.
                return Root != null;
            }
        }

        public void LoadDB(List<DBHistoryItem> list)
        {
            lock (_lock)
            {
                foreach (XElement e in Root.Elements("History"))
                {
                    // RoundtripKind restores the DateTimeKind that the "o" format wrote. A History
                    // element missing any attribute makes Parse or the long cast throw, which
                    // leaves list holding only the earlier items.
                    list.Add(new DBHistoryItem(
                        DateTime.Parse((string)e.Attribute("Time"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind),
                        (long)e.Attribute("LF"), (long)e.Attribute("DF"), (long)e.Attribute("JF"), (long)e.Attribute("WF")));
                }
            }
        }

        public void InsertRecord(DBHistoryItem item)
        {
            lock (_lock)
            {
                // Appended at the end, so LoadDB returns the history in insertion order.
                Root.Add(new XElement("History",
                    new XAttribute("Time", item.historyTimestamp.ToString("o", CultureInfo.InvariantCulture)),
                    new XAttribute("LF", item.LFSize), new XAttribute("DF", item.DFSize),
                    new XAttribute("JF", item.JFSize), new XAttribute("WF", item.WFSize)));
                Save();
            }
        }

        private IEnumerable<XElement> Targets(int table)
        {
            // The int cast throws for a Target element that has no Table attribute.
            return Root.Elements("Target").Where(e => (int)e.Attribute("Table") == table);
        }

        private XElement FindTarget(int table, string path)
        {
            // Example: "C:\Data" and "c:\data" match the same row; only the first match is
            // returned.
            return Targets(table).FirstOrDefault(e => string.Equals((string)e.Attribute("Path"), path, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Every stored target of the table and type, selected or not.
        /// </summary>
        public void GetSelectedTarget(int table, int type, List<ScanTarget> list)
        {
            lock (_lock)
            {
                // Filters on the stored Type attribute; the int passed in is cast back to
                // ScanTargetType for each result.
                foreach (XElement e in Targets(table).Where(e => (int)e.Attribute("Type") == type))
                {
                    list.Add(new ScanTarget((string)e.Attribute("Name"), (string)e.Attribute("Path"), (ScanTargetType)type, (bool)e.Attribute("Selected")));
                }
            }
        }

        public void AddTarget(int table, ScanTarget target)
        {
            lock (_lock)
            {
                // Matched by table and path only, so a target whose type or name changed
                // overwrites the existing row.
                XElement e = FindTarget(table, target.FullPath);
                if (e == null)
                {
                    e = new XElement("Target", new XAttribute("Table", table));
                    Root.Add(e);
                }
                e.SetAttributeValue("Type", target.TargetType);
                // SetAttributeValue with null would remove the attribute, so a null name is stored
                // as empty to keep the Name attribute present.
                e.SetAttributeValue("Name", target.Name ?? string.Empty);
                e.SetAttributeValue("Path", target.FullPath);
                // A null IsSelected is stored as false.
                e.SetAttributeValue("Selected", target.IsSelected == true);
                Save();
            }
        }

        public void RemoveTarget(int table, ScanTarget target)
        {
            lock (_lock)
            {
                XElement e = FindTarget(table, target.FullPath);
                if (e != null)
                {
                    // Removes only the first matching row; nothing is saved when no row matched.
                    e.Remove();
                    Save();
                }
            }
        }

        public void SetScanTargetStatus(int table, string path, bool selected)
        {
            lock (_lock)
            {
                XElement e = FindTarget(table, path);
                if (e != null)
                {
                    // An unknown path is ignored and nothing is saved.
                    e.SetAttributeValue("Selected", selected);
                    Save();
                }
            }
        }
    }
}
