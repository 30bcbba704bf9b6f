/*
 * Keeps user names and passwords from login.properties in the settings directory; the constructor
 * loads them, taking the first name read as DefaultUsername, and Save writes them back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace Rennetor.Util
{
  public class FileUserManager
  {
    public string DefaultUsername;
    public Dictionary<string, string> UserToPassword = new Dictionary<string, string>();
    private string filename = SystemUtil.getSettingsDirName() + "/login.properties";

    public FileUserManager()
    {
      if (File.Exists(filename))
      {
        // Turns a backslash plus any character into that character, reversing Save's escaping,
        // e.g. a\=b\\c reads as a=b\c.
        Regex r = new Regex("\\\\(.)");
        try
        {
          foreach (string l in File.ReadAllLines(filename))
          {
            if (!l.StartsWith("#"))
            {
              // The first '=' splits name from password; lines without one, or starting with '#',
              // are skipped, and a repeated name keeps its last password. An IOException keeps the
              // entries read so far.
              int ix = l.IndexOf('=');
              if (ix >= 0)
              {
                string username = l.Substring(0, ix);
                string password = l.Substring(ix + 1);
                password = r.Replace(password, "$1");
                UserToPassword[username] = password;
                if (DefaultUsername == null)
                {
                  DefaultUsername = username;
                }
              }
            }
          }
        }
        catch (IOException)
        {
        }
      }
    }

    public void Save()
    {

      List<string> l = new List<string>();

      l.Add("#User database " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

      foreach (KeyValuePair<string,string> pair in UserToPassword)
      {
        String key = pair.Key;
        String value = pair.Value.Replace("\\", "\\\\").Replace("=", "\\=");
        String a = key + "=" + value;
        if (key == DefaultUsername)
        {
          // The default user's line goes right after the header, so it is read first on the next
          // load and stays the default.
          l.Insert(1, a);
        }
        else
        {
          l.Add(a);
        }
      }

      File.WriteAllLines(filename, l.ToArray());
    
    }
  }
}
