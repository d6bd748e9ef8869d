/*
 * Lists server media, files and folders over a connection, and deletes, renames or creates them by
 * running xp_cmdshell scripts. The last directory listing is kept in current, so file and folder
 * queries on one path share it; the changing calls also use it as the notification source. The key
 * of every listing goes into a static list shared by all helpers. Refresh invalidates those cache
 * entries and forgets current, so the next listing is rebuilt.
 */
using System.Collections.Generic;
using System.IO;
using Quest.Toad.Doe;
using Quest.Toad.Notification;
using Quest.Toad.Cache;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.ServerBrowse;

namespace Quest.Toad.SqlServer.Doe.Common.OpenDialogs
{
    public sealed class BrowseHelper
    {
        /// <summary>
        /// Static, so keys from every helper collect here until any instance calls Refresh; the
        /// same key can be added twice if a path is listed again after current moved elsewhere.
        /// </summary>
        private static readonly List<string> listOfTrlsToUpdate = new List<string>();

        private Quest.Toad.Db.IConnection con;
        /// <summary>
        /// Null until ListFiles or ListDirectories runs, and null again after Refresh; while it is
        /// null, Delete, Rename and Add do nothing.
        /// </summary>
        private BrowseDirTrl current;

        public BrowseHelper(Quest.Toad.Db.IConnection con)
        {
            this.con = con;
        }

        public string[] ListMedia()
        {
            BrowseMediaListTrl dl = new BrowseMediaListTrl(con);
            listOfTrlsToUpdate.Add(dl.ToString());
            return dl.MediaList;
        }

        public string[] ListFiles(string path)
        {
            // A listing is reused only on an exact path match, so paths that differ by case or a
            // trailing slash build a new one.
            if (current == null || current.Path != path)
            {
                current = new BrowseDirTrl(con, path);
                listOfTrlsToUpdate.Add(current.ToString());
            }

            return current.FileList;
        }

        public string[] ListDirectories(string path)
        {
            if (current == null || current.Path != path)
            {
                current = new BrowseDirTrl(con, path);
                listOfTrlsToUpdate.Add(current.ToString());
            }

            return current.DirectoryList;
        }

        internal void Delete(string path, bool folder)
        {
            if (current == null)
            {
                return;
            }

            // Double quotes are dropped so the path stays one quoted argument, and single quotes
            // are doubled for the T-SQL literal: a'b becomes a''b.
            path = path.Replace("\"", string.Empty).Replace("'", "''");

            NotificationInfo ni = new NotificationInfo(ObjectActivity.Other, current);
            ni.Append($"exec xp_cmdshell '{(folder ? "rmdir" : "del")} \"" + path + "\"'");

            ScriptInfo info = new ScriptInfo();
            info.NotificationInfo.Add(ni);

            DoeFormExecuteScript.ExecuteScript(info, con);
        }

        internal bool Rename(string path, string newName)
        {
            if (current == null)
            {
                return false;
            }

            path = path.Replace("\"", string.Empty).Replace("'", "''");
            newName = newName.Replace("\"", string.Empty).Replace("'", "''");

            NotificationInfo ni = new NotificationInfo(ObjectActivity.Other, current);
            ni.Append("exec xp_cmdshell 'rename \"" + path + "\" \"" + newName + "\"'");

            ScriptInfo info = new ScriptInfo();
            info.NotificationInfo.Add(ni);

            // False when no listing exists; otherwise the script result is returned.
            return DoeFormExecuteScript.ExecuteScript(info, con);
        }

        public void Add(string path, string folderName)
        {
            if (current == null)
            {
                return;
            }

            // The path is joined before it is cleaned, so quotes in either part are handled.
            path = Path.Combine(path, folderName).Replace("\"", string.Empty).Replace("'", "''");

            NotificationInfo ni = new NotificationInfo(ObjectActivity.Other, current);
            ni.Append("exec xp_cmdshell 'mkdir \"" + path + "\"'");

            ScriptInfo info = new ScriptInfo();
            info.NotificationInfo.Add(ni);

            DoeFormExecuteScript.ExecuteScript(info, con);
        }

        public void Refresh()
        {
            // The next listing then rebuilds, and each key recorded so far is invalidated once
            // before the list empties.
            current = null;
            foreach (string path in listOfTrlsToUpdate)
            {
                Cache.LiveCache.InvalidateCache(path, true);
            }
            listOfTrlsToUpdate.Clear();
        }
    }
}
