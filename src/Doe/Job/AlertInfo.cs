using System;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Job {
  /// <summary>
  /// One alert in a job's alert list. Action tells where the row came from: Alter for an alert
  /// loaded from the server, Create/CreateLike for one added while the job form is open (only those
  /// are bound to the job by the job's script).
  /// </summary>
  public class AlertInfo {
    private EnumActionType m_action;
    private string m_name;
    private bool m_enabled;
    private string m_type;
    private bool m_notBindToJob;

    public AlertInfo(EnumActionType action, string name, bool enabled, string type, bool notBindToJob) {
      m_action = action;
      m_name = name;
      m_enabled = enabled;
      m_type = type;
      m_notBindToJob = notBindToJob;
    }

    public EnumActionType Action {
      get {
        return m_action;
      }
    }

    public string Name {
      get {
        return m_name;
      }
    }

    public bool Enabled {
      get {
        return m_enabled;
      }
      set {
        m_enabled = value;
      }
    }

    /// <summary>
    /// The enabled state as the alert grid shows it.
    /// </summary>
    public string EnabledText {
      get {
        return m_enabled ? Global.GetString(typeof(AlertInfo), "Yes") : Global.GetString(typeof(AlertInfo), "No");
      }
    }

    public string Type {
      get {
        return m_type;
      }
      set {
        m_type = value;
      }
    }

    /// <summary>
    /// True for an alert created from the job form without being tied to this job; such alerts
    /// stay in the list when the server does not report them for the job.
    /// </summary>
    public bool NotBindToJob {
      get {
        return m_notBindToJob;
      }
    }

    public override string ToString() {
      return m_name;
    }
  }
}
