/*
 * Holds a database object's name, numeric ID, owner and function flag, and formats them for
 * display as owner-qualified text.
 */
namespace Quest.Toad.SqlServer.Debugger.Checker.PL
{
    internal sealed class DatabaseObject
    {
        string m_name;
        int m_ID;
        string m_Owner;
        bool m_Function;

        public string Name { get { return m_name; } }
        public int ID { get { return m_ID; } }

        /// <summary>
        /// Write-only: the owner can be replaced after construction, but it is read back only
        /// through ToString.
        /// </summary>
        public string Owner { set { m_Owner = value; } }

        public DatabaseObject(string name, int ID, string Owner,  bool Function)
        {
            m_name = name;
            m_ID = ID;
            m_Owner = Owner;
            m_Function = Function;
        }

        public override string ToString()
        {
            // Example: owner "dbo", name "f" and Function true give "dbo.f ()". A null owner
            // concatenates as empty, giving ".f ()".
            return m_Owner + "." + m_name + (m_Function ? " ()" : string.Empty);
        }
    }
}
