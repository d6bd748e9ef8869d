/*
 * Checks the file versions of several debugger libraries against fixed lists of accepted version
 * strings and turns each outcome into an InfoItem. Each public Check method passes a library name,
 * a path and its accepted versions to m_CheckLiblaryVersion. That method reads the version either
 * locally or through the remote computer's drive share, then hands the string to
 * m_GenerateInfoItem for exact matching. Two checks then refine the item from the numeric version
 * parts. The constructor that is called decides whether reads are local or remote.
 */
using System;
using System.Windows.Forms;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Debugger.Checker.PL
{
  internal sealed class FileVersionCheck
  {
    private string m_RemoteServerName;
    /// <summary>
    /// True only with the parameterless constructor; the remote constructor clears it, and
    /// m_CheckLiblaryVersion branches on it.
    /// </summary>
    private bool m_LocalComputer = true;

    public FileVersionCheck(string RemoteServerName)
    {
      m_RemoteServerName = RemoteServerName;
      m_LocalComputer = false;
    }

    public FileVersionCheck()
    {
      m_RemoteServerName = String.Empty;
    }

    public InfoItem CheckSQLDBREG2exe(string LibraryPath)
    {
      string[] CorrectVersions = { "7.11.2316", "7.11.3077"};
      System.Diagnostics.FileVersionInfo			FileVersion;
      return m_CheckLiblaryVersion("sqldbreg2.exe", LibraryPath, CorrectVersions, out FileVersion );
    }

    public InfoItem CheckSQLDBGdll(string LibraryPath)
    {
      string[] CorrectVersions = { "7.11.2316", "7.11.3077", "8.11.50727.42 (RTM.050727-4200)", "9.11.30729.1"};
      System.Diagnostics.FileVersionInfo			FileVersion;
      return m_CheckLiblaryVersion("sqldbg.dll", LibraryPath, CorrectVersions, out FileVersion);
    }

    public InfoItem CheckMSSDI98dll(string LibraryPath)
    {
      string[] CorrectVersions = { "8.11.40209.00", "8.11.41022.00" };
      System.Diagnostics.FileVersionInfo			FileVersion;
      InfoItem ii = m_CheckLiblaryVersion("mssdi98.dll", LibraryPath, CorrectVersions, out FileVersion);
      // FileVersion stays null when the remote lookup throws, so the warning item is returned
      // untouched. Otherwise the numeric parts replace the string match: 8.11.40209 or 8.11.41022
      // with any fourth part counts as success, even if the full string is not in the list.
      if (FileVersion != null)
        if ((FileVersion.FileBuildPart != 40209 && FileVersion.FileBuildPart != 41022) || FileVersion.FileMajorPart != 8 || FileVersion.FileMinorPart != 11)
        {
          ii.ErrorType = ErrorTypes.mssdi98VersionIncorrect;
          ii.Result = InfoItemResult.Error;
        }
        else
          ii.Result = InfoItemResult.Success;
      return ii;
    }

    private InfoItem m_CheckLiblaryVersion(string LibraryName, string LibraryPath, string[] ver, out System.Diagnostics.FileVersionInfo Version)
    {
      Version = null;
      // The local read has no catch, so an exception from GetVersionInfo reaches the caller
      // instead of becoming a warning item.
      if(m_LocalComputer)
      {
        System.Diagnostics.FileVersionInfo FileVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(LibraryPath);
        Version = FileVersion;
        return m_GenerateInfoItem(LibraryName, FileVersion.FileVersion, ver);
      }

      try
      {
        // Maps the local drive path onto the drive share of the remote computer, e.g. server DB1
        // and C:\Tools\x.dll give \\DB1\C$\Tools\x.dll.
        string RemotePath = String.Format(@"\\{0}\{1}", m_RemoteServerName, LibraryPath.Replace(":", "$"));
        System.Diagnostics.FileVersionInfo FileVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(RemotePath);
        Version = FileVersion;
        return m_GenerateInfoItem(LibraryName, FileVersion.FileVersion, ver);
      }
      catch
      {
        return new InfoItem(String.Format(Global.GetString(typeof(Quest.Toad.SqlServer.Debugger.Checker.PL.FileVersionCheck), "Cannot check {0} file version"), LibraryName), InfoItemResult.Warning, Global.GetString(typeof(Quest.Toad.SqlServer.Debugger.Checker.PL.FileVersionCheck), "You should specify correct login and password of remote computer"));
      }
    }

    private InfoItem m_GenerateInfoItem(string LibraryName, string FileVersion, string[] CorrectVersions)
    {
      // Matching is exact string equality with FileVersionInfo.FileVersion. The loop also builds
      // the hint list, e.g. {"7.11.2316", "7.11.3077"} becomes "7.11.2316, 7.11.3077" once the
      // trailing two characters are cut.
      bool IsCorrect = false;
      string ver = string.Empty;
      foreach(string str in CorrectVersions)
      {
        ver = ver + str + ", ";
        if(FileVersion == str)
          IsCorrect = true;
      }
      if(ver != string.Empty)
        ver = ver.Substring(0, ver.Length - 2);

      string ComputedResultString = Global.GetString(typeof(Quest.Toad.SqlServer.Debugger.Checker.PL.FileVersionCheck), "{0} version: {1}", LibraryName, FileVersion);
      return new InfoItem(ComputedResultString, (IsCorrect) ? InfoItemResult.Success : InfoItemResult.Error, Global.GetString(typeof(Quest.Toad.SqlServer.Debugger.Checker.PL.FileVersionCheck), "Correct version of {0} is: {1}.", LibraryName, ver));
    }

    public InfoItem CheckSDICLNT(string LibraryPath)
    {
      string[] CorrectVersions = {"2000.080.0944.00", "2000.080.2038.00", "2000.080.2039.00"};
      System.Diagnostics.FileVersionInfo FV;
      InfoItem rslt = m_CheckLiblaryVersion("sdiclnt.dll", LibraryPath, CorrectVersions, out FV);

      // Sets the error type when any single part is below 2000, 80 or 944, but keeps the Result
      // from the string match, so an unlisted newer version stays an Error without this error
      // type.
      if(FV != null && (FV.FileMajorPart < 2000 || FV.FileMinorPart < 80 || FV.FileBuildPart < 944))
        rslt.ErrorType = ErrorTypes.sdiclntVersionIncorrect;

      return rslt;
    }

  }
}
