/*
 * Holds the tool's options in memory and mirrors them to an INI-style file under a single section.
 * The shared instance is created on first access from the user data folder. The constructor reads
 * every key, and each property setter stores the new value in its field and then writes that key
 * back.
 */
using System;
using System.IO;
using BELVIVEL.Common;

namespace SOLLATRA.ViewModel
{
    /// <summary>
    /// The tool's options, kept in the user's Product.cfg, section SOLLATRA. Values are read once
    /// and each change is written at once, since the scan threads read them per file.
    /// </summary>
    public class SettingsVM
    {
        public enum EmNameSimilar { Loose, Medium, Strict }

        public enum EmSizeSimilar { Nosimilar, Loose, Medium, Strict }

        private const string Section = "SOLLATRA";

        /// <summary>
        /// Created lazily by VM, and the internal setter lets an instance built from another file
        /// replace it.
        /// </summary>
        private static SettingsVM _vm;

        private readonly string _path;
        private readonly IniFile _file;
        private bool _hideSystemFolder;
        private bool _excludeFileExt;
        private EmNameSimilar _nameSimilar;
        private EmSizeSimilar _sizeSimilar;
        private int _savedCleanCategories;
        private bool _shredDeleteFiles;
        private bool _webCleanIE;
        private bool _webCleanFirefox;
        private bool _webCleanChrome;

        public static SettingsVM VM
        {
            get
            {
                if (_vm == null)
                    _vm = new SettingsVM(Path.Combine(Config.UserDataFolder, "Product.cfg"));
                return _vm;
            }
            internal set { _vm = value; }
        }

        internal SettingsVM(string file)
        {
            _path = file;
            _file = new IniFile(file);
            _hideSystemFolder = _file.Read(Section, "HideSystemFolder", true);
            _excludeFileExt = _file.Read(Section, "ExcludeFileExt", false);
            // Enums are read as text and parsed by ReadEnum, so an empty or unusable entry gives
            // Strict.
            _nameSimilar = ReadEnum(_file.Read(Section, "NameSimilar", ""), EmNameSimilar.Strict);
            _sizeSimilar = ReadEnum(_file.Read(Section, "SizeSimilar", ""), EmSizeSimilar.Strict);
            _savedCleanCategories = _file.Read(Section, "SavedCleanCategories", 0x7818);
            _shredDeleteFiles = _file.Read(Section, "ShredDeleteFiles", false);
            _webCleanIE = _file.Read(Section, "WebCleanIE", true);
            _webCleanFirefox = _file.Read(Section, "WebCleanFirefox", true);
            _webCleanChrome = _file.Read(Section, "WebCleanChrome", true);
        }

        private static T ReadEnum<T>(string text, T defaultValue) where T : struct
        {
            T value;
            // TryParse here is case-sensitive and also accepts numbers, so IsDefined is needed as
            // well. For example, "Medium" gives Medium, "1" gives the member numbered 1, and
            // "medium" or "9" fall back to the default.
            return Enum.TryParse(text, out value) && Enum.IsDefined(typeof(T), value) ? value : defaultValue;
        }

        private void Write(string key, object value)
        {
            // Creates the file's folder first, so the first change on a new profile does not fail
            // on a missing directory. This does nothing when the folder already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_path)));
            _file.Write(Section, key, value);
        }

        public bool HideSystemFolder
        {
            get { return _hideSystemFolder; }
            // The field changes before the write, so readers see the new value even if writing
            // then throws.
            set { _hideSystemFolder = value; Write("HideSystemFolder", value); }
        }

        public bool ExcludeFileExt
        {
            get { return _excludeFileExt; }
            set { _excludeFileExt = value; Write("ExcludeFileExt", value); }
        }

        public EmNameSimilar NameSimilar
        {
            get { return _nameSimilar; }
            set { _nameSimilar = value; Write("NameSimilar", value); }
        }

        public EmSizeSimilar SizeSimilar
        {
            get { return _sizeSimilar; }
            set { _sizeSimilar = value; Write("SizeSimilar", value); }
        }

        public int SavedCleanCategories
        {
            get { return _savedCleanCategories; }
            set { _savedCleanCategories = value; Write("SavedCleanCategories", value); }
        }

        public bool ShredDeleteFiles
        {
            get { return _shredDeleteFiles; }
            set { _shredDeleteFiles = value; Write("ShredDeleteFiles", value); }
        }

        public bool WebCleanIE
        {
            get { return _webCleanIE; }
            set { _webCleanIE = value; Write("WebCleanIE", value); }
        }

        public bool WebCleanFirefox
        {
            get { return _webCleanFirefox; }
            set { _webCleanFirefox = value; Write("WebCleanFirefox", value); }
        }

        public bool WebCleanChrome
        {
            get { return _webCleanChrome; }
            set { _webCleanChrome = value; Write("WebCleanChrome", value); }
        }
    }
}
