/*
 * Indexes file names by their prefixes and suffixes, so names that share enough characters at
 * either end are filed under the same key string. Key lengths start at GetMinLen of the name
 * length and the NameSimilarPercent setting. Prefixes go into BeginKeyDict and suffixes into
 * EndKeyDict, and GetDupStacks then collects the groups held in both.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using SOLLATRA.ViewModel;

namespace SOLLATRA.Data
{
    class FuzzyDictionary
    {
        public NameDictionary BeginKeyDict { get; private set; }
        public NameDictionary EndKeyDict { get; private set; }

        public FuzzyDictionary()
        {
            BeginKeyDict = new NameDictionary();
            EndKeyDict = new NameDictionary();
        }

        public void Clear()
        {
            BeginKeyDict.Clear();
            EndKeyDict.Clear();
        }

        public void AddKey(string filename)
        {
            if (!string.IsNullOrEmpty(filename)) 
            {
                // Only the shortest prefix and suffix are added here. Example: a 10-character name
                // with percent 0.8 gives 8-character keys.
                int minLen = GetMinLen(filename.Length, ScanManager.ScanMgr.NameSimilarPercent);
                string beginKey = filename.Substring(0, minLen);
                string endKey = filename.Substring(filename.Length - minLen, minLen);
                BeginKeyDict.AddKey(beginKey);
                EndKeyDict.AddKey(endKey);
            }
        }

        public void AddFileGroup(SmallGroupObject sfGroup)
        {
            if (sfGroup.Count < 1)
                return;
            if(sfGroup.Count == 1)
            {
                if (sfGroup.TryPop(out SmallFileObject? item))
                {
                    string name = item.Name;
                    // With ExcludeFileExt set, keys are taken from the name without its extension.
                    if (SettingsVM.VM.ExcludeFileExt)
                        name = item.NameWithoutExt;
                    int filenameLen = name.Length;
                    int minLen = GetMinLen(filenameLen, ScanManager.ScanMgr.NameSimilarPercent);
                    // Adds every prefix and suffix from minLen up to the whole name. Example: a
                    // 10-character name at 0.8 adds lengths 8, 9 and 10 to each dictionary.
                    for (int i = minLen; i <= filenameLen; i++)
                    {
                        string fileKey = name.Substring(0, i);
                        BeginKeyDict.AddFileObject(fileKey, item);
                        fileKey = name.Substring(filenameLen - i, i);
                        EndKeyDict.AddFileObject(fileKey, item);
                    }
                }
                return;
            }
            // With several files, all are drained into one list and keyed by the first file's
            // name, so the whole list goes under each of that name's keys.
            Collection<SmallFileObject> items = new Collection<SmallFileObject>();
            while (sfGroup.TryPop(out SmallFileObject? item))
                items.Add(item);
            if (items.Count < 1)
                return;
            string filename = items[0].Name;
            if(SettingsVM.VM.ExcludeFileExt)
                filename = items[0].NameWithoutExt;
            int len = filename.Length;
            int min = GetMinLen(len, ScanManager.ScanMgr.NameSimilarPercent);
            for (int i = min; i <= len; i++)
            {
                string fileKey = filename.Substring(0, i);
                BeginKeyDict.AddFileGroup(fileKey, items);
                fileKey = filename.Substring(len - i, i);
                EndKeyDict.AddFileGroup(fileKey, items);
            }
        }

        /// <summary>
        /// Gathers the groups from both dictionaries whose IsMultiple is true and that are not
        /// empty. Returns null, not an empty collection, when none qualify.
        /// </summary>
        public ICollection<SmallGroupObject>? GetDupStacks()
        {
            Collection<SmallGroupObject> dupStacks = new Collection<SmallGroupObject>();
            foreach (SmallGroupObject item in BeginKeyDict.Values)
            {
                if (item.IsMultiple)
                {
                    if (item.Count > 0)
                        dupStacks.Add(item);
                }
            }
            foreach (SmallGroupObject item in EndKeyDict.Values)
            {
                if (item.IsMultiple)
                {
                    if (item.Count > 0)
                        dupStacks.Add(item);
                }
            }
            if (dupStacks.Count > 0)
                return dupStacks;
            return null;
        }

        /// <summary>
        /// 计算字符串最小保留的长度
        /// </summary>
        /// <param name="len">字符串原长度</param>
        /// <param name="percent">小数表示的字符串的占比</param>
        private int GetMinLen(int len, double percent)
        {
            // Rounds up, so any nonzero fraction keeps at least one character. Example: 0.75 of 5
            // gives 4.
            return (int)Math.Ceiling(percent * len);
        }
    }
}
