// Stands in for the native property manager (CPropertyManager, outside code) that PropMgrProxy's
// CPropMgrProxy wraps. It really stores the values: per scope (0 user, 1 machine, 2 user-local),
// file, key and name, in a plain text file under ApplicationData, CommonApplicationData or
// LocalApplicationData\PropMgr (a rooted file name is used as given). Returns HRESULTs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// Create gives a handle on the unmanaged heap that only Destroy frees, and an Open on it appends a
/// new path, scope and key entry to the shared s_Stores list, so opening the same handle twice
/// moves it to the newer entry. Each value is saved with a type letter in front: D for a number, S
/// for base64 UTF-8 text and B for a base64 block. A Get that finds a different letter reports not
/// found. Every Set re-reads and rewrites the whole file while holding s_Lock, and names match
/// without regard to case.
/// </summary>
unsafe struct CPropertyManager
{
    const int S_OK = 0;
    const int E_NOTFOUND = unchecked((int)0x80070002);	// HRESULT_FROM_WIN32(ERROR_FILE_NOT_FOUND)
    const int E_INVALIDARG = unchecked((int)0x80070057);

    int m_nStore;	// 1-based index into s_Stores; 0 until Open

    static readonly List<string[]> s_Stores = new List<string[]>();	// { path, scope, key }
    static readonly object s_Lock = new object();

    public static CPropertyManager* Create()
    {
        CPropertyManager* p = (CPropertyManager*)Marshal.AllocHGlobal(sizeof(CPropertyManager));
        p->m_nStore = 0;
        return p;
    }

    public static void Destroy(CPropertyManager* p)
    {
        Marshal.FreeHGlobal((IntPtr)p);
    }

    public int Open(string strFile, string strKey, uint nScope)
    {
        Environment.SpecialFolder root;
        switch (nScope)
        {
            case 0: root = Environment.SpecialFolder.ApplicationData; break;
            case 1: root = Environment.SpecialFolder.CommonApplicationData; break;
            case 2: root = Environment.SpecialFolder.LocalApplicationData; break;
            default: return E_INVALIDARG;
        }
        string path = Path.Combine(Environment.GetFolderPath(root), "PropMgr", strFile ?? "PropMgr.stg");
        lock (s_Lock)
        {
            s_Stores.Add(new[] { path, nScope.ToString(), strKey ?? "" });
            m_nStore = s_Stores.Count;
        }
        return S_OK;
    }

    public int GetDWORD(string strName, ref uint dwValue)
    {
        string v = Get(strName, 'D');
        if (v == null)
            return E_NOTFOUND;
        dwValue = uint.Parse(v);
        return S_OK;
    }

    public int SetDWORD(string strName, uint dwValue)
    {
        return Set(strName, "D" + dwValue);
    }

    public int GetString(string strName, ref string strValue)
    {
        string v = Get(strName, 'S');
        if (v == null)
            return E_NOTFOUND;
        strValue = Encoding.UTF8.GetString(Convert.FromBase64String(v));
        return S_OK;
    }

    public int SetString(string strName, string strValue)
    {
        return Set(strName, "S" + Convert.ToBase64String(Encoding.UTF8.GetBytes(strValue ?? "")));
    }

    // Copies at most nSize bytes of a stored block.
    public int GetStruct(string strName, byte* pBuffer, uint nSize)
    {
        string v = Get(strName, 'B');
        if (v == null)
            return E_NOTFOUND;
        byte[] data = Convert.FromBase64String(v);
        for (int i = 0; i < data.Length && i < nSize; i++)
            pBuffer[i] = data[i];
        return S_OK;
    }

    public int RemoveName(string strName)
    {
        return Set(strName, null);
    }

    string Get(string strName, char cType)
    {
        lock (s_Lock)
        {
            if (m_nStore == 0)
                return null;
            string v;
            if (!Load(s_Stores[m_nStore - 1][0]).TryGetValue(Id(strName), out v) || v[0] != cType)
                return null;
            return v.Substring(1);
        }
    }

    int Set(string strName, string strValue)
    {
        lock (s_Lock)
        {
            if (m_nStore == 0)
                return E_NOTFOUND;
            string path = s_Stores[m_nStore - 1][0];
            try
            {
                Dictionary<string, string> values = Load(path);
                if (strValue == null)
                {
                    if (!values.Remove(Id(strName)))
                        return E_NOTFOUND;
                }
                else
                    values[Id(strName)] = strValue;

                Directory.CreateDirectory(Path.GetDirectoryName(path));
                StringBuilder sb = new StringBuilder();
                foreach (KeyValuePair<string, string> kv in values)
                    sb.Append(kv.Key).Append('\t').Append(kv.Value).Append('\n');
                File.WriteAllText(path, sb.ToString());
                return S_OK;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return Marshal.GetHRForException(e);
            }
        }
    }

    // scope \t key \t name: scopes stay apart even where two scopes name the same rooted file.
    string Id(string strName)
    {
        string[] store = s_Stores[m_nStore - 1];
        return store[1] + "\t" + store[2] + "\t" + strName;
    }

    static Dictionary<string, string> Load(string path)
    {
        Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        if (File.Exists(path))
        {
            foreach (string line in File.ReadAllLines(path))
            {
                int i = line.LastIndexOf('\t');
                if (i > 0)
                    values[line.Substring(0, i)] = line.Substring(i + 1);
            }
        }
        return values;
    }
}
