using System;
using System.Collections;
using Quest.Toad.SqlServer.Debugger.Yukon.COMInterOp;

namespace Quest.Toad.SqlServer.Debugger.Yukon {
  #region ServerInfo
  /// <summary>
  /// <para>
  /// Contains information about a client connection that a <see cref="YukonDebugClient"/> is debugging.
  /// </para>
  /// </summary>
  public sealed class ServerInfo {

    /// <summary>
    /// <para>
    /// Holds a reference to the publicized server COM object.
    /// </para>
    /// </summary>
    private IHostDebugServerInstance serverInstance;

    /// <summary>
    /// <para>
    /// The name of the server being serviced by the debug interface.
    /// </para>
    /// </summary>
    private string serverName;

    /// <summary>
    /// <para>
    /// The pid of the server.
    /// </para>
    /// </summary>
    private uint serverPid;

    /// <summary>
    /// <para>
    /// Cookie representing the server instance being monitored by the debug interface.
    /// </para>
    /// </summary>
    private uint serverCookie;

    /// <summary>
    /// <para>
    /// Reference to the <see cref="YukonDebugClient"/> this information belongs too.
    /// </para>
    /// </summary>
    private YukonDebugClient client;

    /// <summary>
    /// <para>
    /// Holds <see cref="StackInfo"/> information for determining which objects to debug.
    /// </para>
    /// </summary>
    private Hashtable stackTable = new Hashtable(); // Server id.0 [ StackInfo ]

    #region Constructors
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="server"></param>
    /// <param name="spid"></param>
    /// <param name="cookie"></param>
    /// <param name="name"></param>
    public ServerInfo(IHostDebugServerInstance server, uint spid, uint cookie, string name) {
      // The cookie is kept so the same value can be passed to Unregister during cleanup.
      this.serverInstance = server;
      this.serverPid = spid;
      this.serverCookie = cookie;
      this.serverName = name;
    }
    #endregion

    #region Properties

    /// <summary>
    /// <para>
    /// Returns a reference to the <see cref="IHostDebugServerInstance"/> as a read-only property.
    /// </para>
    /// </summary>
    public IHostDebugServerInstance ServerInstance {

      get {
        return this.serverInstance;
      }// ServerInstance

      // No setter.

    }// ServerInstance

    /// <summary>
    /// <para>
    /// Returns a server PID as read-only property.
    /// </para>
    /// </summary>
    public uint ServerPid {

      get {
        return this.serverPid;
      }// get

    }// ServerPid

    /// <summary>
    /// <para>
    /// Returns a cookie as read-only.
    /// </para>
    /// </summary>
    public uint ServerCookie {

      get {
        return this.serverCookie;
      }// ServerCookie

      // No setter.

    }// ServerCookie

    /// <summary>
    /// <para>
    /// Returns the internal stack table as read only property.
    /// </para>
    /// </summary>
    public Hashtable StackTable {

      // Callers get the live table, not a copy, so changes they make show up here.
      get {
        return this.stackTable;
      }// StackTable

      // No setter.

    }// StackTable

    /// <summary>
    /// <para>
    /// Set or returns a <see cref="YukonDebugClient"/> reference.
    /// </para>
    /// </summary>
    public YukonDebugClient Client {

      get {
        return this.client;
      }// get

      set {
        this.client = value;
      }// set

    }// Client

    #endregion

    #region ToString

    /// <summary>
    /// <para>
    /// Returns useful information about this object.
    /// </para>
    /// </summary>
    /// <returns></returns>
    public override string ToString() {
      try {
        // The client may still be null before it is assigned. The catch block then falls back to
        // the default type name.
        return String.Format("Client[{0}]<->Server[{1}, {2}, {3}]",this.client.ClientId,this.serverName,this.serverPid,this.serverCookie);
      } catch {
        return base.ToString();
      }// try..catch
    }// ToString

    #endregion

    #region COMCleanup

    /// <summary>
    /// <para>
    /// Used to perform householding when a server instance is disconnecting.
    /// </para>
    /// </summary>
    public void COMCleanup() {

      YukonTrace.Write("ServerInfo>COMCleanup cookie:{0}",this.serverCookie);

      // Finalize the COM object.
      if(this.serverInstance != null) {

        // Unregister comes first, while the COM object is still alive. A failure is only traced,
        // so the release below still happens.
        try {
          // Step #1: Unregister the server instance.
          serverInstance.Unregister(this.serverCookie);
        } catch(Exception ex) {
          YukonTrace.Write("ServerInfo>Unregister error cookie:{0} exception:{1}",this.serverCookie,ex.Message);
        }// try..catch

        // Releasing and then setting the field to null makes a second COMCleanup call do nothing.
        System.Runtime.InteropServices.Marshal.FinalReleaseComObject(this.serverInstance);
        this.serverInstance = null;

      }// if

    }// COMCleanup
    #endregion

  }// ServerInfo
  #endregion
}
