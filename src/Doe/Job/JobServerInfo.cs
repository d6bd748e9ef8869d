/*
 * Holds one server's numeric ID, display name and a mutable checked flag. Equality and hashing use
 * the ID alone, so instances with the same ID compare equal even when their names or checked
 * states differ.
 */
using System;

namespace Quest.Toad.SqlServer.Doe.Job {
  internal class JobServerInfo : ICloneable {
    private int m_serverId;
    private string m_name;
    private bool m_checked;

    internal JobServerInfo(int serverId, string name) {
      m_serverId = serverId;
      m_name = name;
    }

    public int ServerID {
      get {
        return m_serverId;
      }
    }

    public string Name {
      get {
        return m_name;
      }
    }

    public bool Checked {
      get {
        return m_checked;
      }
      set {
        m_checked = value;
      }
    }

    /// <summary>
    /// Any object that is not a JobServerInfo falls back to reference equality and so never
    /// matches.
    /// </summary>
    public override bool Equals(object obj) {
      if (obj is JobServerInfo) {
        return ((JobServerInfo)obj).m_serverId == m_serverId;
      }

      return base.Equals(obj);
    }

    public override string ToString() {
      return m_name;
    }

    public override int GetHashCode() {
      return m_serverId.GetHashCode();
    }

    public object Clone() {
      return new JobServerInfo(m_serverId, m_name) { Checked = m_checked };
    }
  }

}
