/*
 * Groups scanned files by name in a concurrent dictionary, one SmallGroupObject per key, and keeps
 * running byte totals per file category. AddFileObject takes the key from the file name, or the
 * name without extension when the setting asks for it, pushes the file into its group and adds its
 * size to one category total with Interlocked so several threads can add at once. GetNewKeys hands
 * out each non-empty group's key once by flagging it as indexed, and Clear empties both the groups
 * and the totals.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Numerics;
using System.Threading;

using SOLLATRA.Utilities;
using SOLLATRA.ViewModel;

namespace SOLLATRA.Data
{
  internal class NameDictionary : ConcurrentDictionary<string, SmallGroupObject>
  {
    #region Field
    private Int64 _largeFileSize = 0;
    #endregion

    #region Property
    public Int64 LargeFileSize { get { return _largeFileSize; } }

    private Int64 _musicSize = 0;
    private Int64 _imageSize = 0;
    private Int64 _videoSize = 0;
    private Int64 _appsSize = 0;
    private Int64 _documentsSize = 0;
    private Int64 _otherSize = 0;

    public Int64 MusicSize { get { return _musicSize; } }
    public Int64 ImagesSize { get { return _imageSize; } }
    public Int64 VideoSize { get { return _videoSize; } }
    public Int64 AppsSize { get { return _appsSize; } }
    public Int64 DocumentsSize { get { return _documentsSize; } }
    public Int64 OtherSize { get { return _otherSize; } }
    #endregion

    public NameDictionary()
    { }

    private void CheckSize(SmallFileObject sfObj)
    {
      // The file type comes back as an int and is matched against the enum values cast to int; any
      // value not listed is counted as other.
      var fileType = FileExtensionUtility.Utility.GetFileType(sfObj.FullPath);
      switch (fileType)
      {
        // music
        case (int)SOLLATRA.Utilities.FileExtensionUtility.FileType.Music:
          {
            Interlocked.Add(ref _musicSize, sfObj.Size);
            break;
          }

        // video
        case (int)SOLLATRA.Utilities.FileExtensionUtility.FileType.Video:
          {
            Interlocked.Add(ref _videoSize, sfObj.Size);
            break;
          }

        // Image
        case (int)SOLLATRA.Utilities.FileExtensionUtility.FileType.Image:
          {
            Interlocked.Add(ref _imageSize, sfObj.Size);
            break;
          }

        // APP
        case (int)SOLLATRA.Utilities.FileExtensionUtility.FileType.Application:
          {
            Interlocked.Add(ref _appsSize, sfObj.Size);
            break;
          }

        // Document
        case (int)SOLLATRA.Utilities.FileExtensionUtility.FileType.Document:
          {
            Interlocked.Add(ref _documentsSize, sfObj.Size);
            break;
          }

        // Others
        default:
          {
            Interlocked.Add(ref _otherSize, sfObj.Size);
            break;
          }
      };
    }

    // create/add new group
    public void AddFileObject(SmallFileObject sfObj)
    {
      string key = sfObj.Name;
      if (SettingsVM.VM.ExcludeFileExt)
      {
        key = sfObj.NameWithoutExt;
      }

      // Under contention GetOrAdd may run the factory more than once, but only one group is stored
      // per key, so every file with that key ends up in the same group.
      SmallGroupObject sgObj = GetOrAdd(key, NewValueFactory);
      sgObj.Push(sfObj);

      CheckSize(sfObj);
    }

    /// <summary>
    /// Adds only to a key that already exists; for an unknown key the file is dropped and its size
    /// is not counted.
    /// </summary>
    public void AddFileObject(string key, SmallFileObject sfObj)
    {
      SmallGroupObject sgObj;
      if (TryGetValue(key, out sgObj))
      {
        sgObj.Push(sfObj);
        CheckSize(sfObj);
      }
    }

    /// <summary>
    /// Like the keyed AddFileObject this ignores unknown keys, but it does not add the files' sizes
    /// to the category totals.
    /// </summary>
    public void AddFileGroup(string key, Collection<SmallFileObject> group)
    {
      SmallGroupObject sgObj;
      if (TryGetValue(key, out sgObj))
      {
        foreach (var n in group)
          sgObj.Push(n);
      }
    }

    // only add key with empty value
    public void AddKey(string key)
    {
      // The group receives a BigInteger built from the key's bytes in the system default encoding.
      var bigint = new BigInteger(System.Text.Encoding.Default.GetBytes(key));
      TryAdd(key, new SmallGroupObject(bigint));
    }

    SmallGroupObject NewValueFactory(string key)
    {
      return new SmallGroupObject();
    }

    // return newly added keys since last call
    public System.Collections.Generic.ICollection<string> GetNewKeys()
    {
      Collection<string> newKeys = new Collection<string>();
      foreach (var key in Keys)
      {
        if (this[key].IsIndexed == false && this[key].Count > 0)
        {
          this[key].IsIndexed = true;
          newKeys.Add(key);
        }
      }

      return newKeys.Count > 0 ? newKeys : null;
    }

    /// <summary>
    /// Each total is zeroed with Interlocked.Exchange to match the Interlocked additions.
    /// </summary>
    void InitSize()
    {
      Interlocked.Exchange(ref _largeFileSize, 0);
      Interlocked.Exchange(ref _musicSize, 0);
      Interlocked.Exchange(ref _imageSize, 0);
      Interlocked.Exchange(ref _videoSize, 0);
      Interlocked.Exchange(ref _appsSize, 0);
      Interlocked.Exchange(ref _documentsSize, 0);
      Interlocked.Exchange(ref _otherSize, 0);
    }

    /// <summary>
    /// Hides the base Clear so the totals are reset along with the entries; a call made through a
    /// ConcurrentDictionary reference reaches only the base Clear and leaves the totals as they
    /// were.
    /// </summary>
    public new void Clear()
    {
      base.Clear();

      InitSize();
    }
  }
}
