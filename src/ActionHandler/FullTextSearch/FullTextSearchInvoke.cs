/*
 * Starts, stops and restarts the SQL Server full-text search Windows service for a connection, and
 * drives the matching toolbar items. The constructor works out the service name and host from the
 * connection and builds a ServiceController. Status reads the service state through
 * AuxillaryCache. Start, Stop and Restart act on the controller, show an error dialog on failure
 * and refresh the object palette on every outcome. The static click handlers and idle delegates
 * each build a fresh instance from the item's first data connection, so calls share no state.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.ServiceProcess;
using DevExpress.XtraBars;
using Quest.Toad.ActionManagement;
using Quest.Toad.Cache;
using Quest.Toad.DatabaseBrowser;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.ServerProperties;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.ActionHandler.FullTextSearch
{
	public sealed class FullTextSearchInvoke
	{
		private ServiceController _MSFTESQL;
		private ITrl _trl;

		public FullTextSearchInvoke(ITrl Trl)
		{
			_trl = Trl;
			// Before major version 9 the service is MSSEARCH. From 9 on it is MSFTESQL, suffixed
			// for a named instance: instance SQL1 gives MSFTESQL$SQL1, while an empty instance
			// name keeps plain MSFTESQL.
			string serviceName = "MSSEARCH";
			if (_trl.Connection.Version.Major >= 9)
			{
				serviceName = "MSFTESQL";
				ServerPropertiesCommonTrl serverProperties = ServerPropertiesCommonTrl.GetServerPropertiesCommonTrl(_trl.Connection);
				if (serverProperties.InstanceName.Length > 0)
				{
					serviceName = serviceName + "$" + serverProperties.InstanceName;
				}
			}
			object machineName = DoeUtils.GetServerPropertyValue(_trl.Connection, EnumServerPropertySPParameters.MachineName);
			// When the machine name can't be read, no controller is created. Status then reports
			// Paused, and Start shows the error message; Stop and Restart throw NullReferenceException,
			// which their catch blocks do not handle.
			if (machineName != null)
			{
				_MSFTESQL = new ServiceController(serviceName, machineName.ToString());
			}
		}

		public ServiceController MSFTESQL
		{
			get { return _MSFTESQL; }
			set { _MSFTESQL = value; }
		}

		public ServiceControllerStatus Status
		{
			get
			{
				// FetchStatus is the handler that supplies the value, and Paused is the default.
				return (ServiceControllerStatus)AuxillaryCache.FetchAuxillaryCache(_trl, ServiceControllerStatus.Paused, new AuxillaryCache.AuxillaryCacheFetchHandler(FetchStatus), true);
			}
		}

		private object FetchStatus(ITrl trl, string type)
		{
			// Paused doubles as "unknown". It is returned when there is no controller or when
			// querying the service throws Win32Exception or InvalidOperationException, so an
			// unreachable service counts as not running and leaves the Start item enabled.
			ServiceControllerStatus status = ServiceControllerStatus.Paused;
			if (_MSFTESQL == null)
			{
				return status;
			}
			try
			{
				status = _MSFTESQL.Status;
			}
			catch (Win32Exception)
			{
			}
			catch (InvalidOperationException)
			{
			}
			return status;
		}

		private void Notification()
		{
			ObjectPaletteControl.RefreshLeft();
		}

		public void Start()
		{
			try
			{
				if (MSFTESQL == null)
				{
					ShowMessage();
					return;
				}
				MSFTESQL.Start();
			}
			catch (Win32Exception)
			{
				ShowMessage();
			}
			catch (InvalidOperationException)
			{
				ShowMessage();
			}
			finally
			{
				// Runs on success and failure alike, so the object palette reflects the new state.
				Notification();
			}
		}

		public void Stop()
		{
			try
			{
				MSFTESQL.Stop();
			}
			catch (Win32Exception)
			{
				ShowMessage();
			}
			catch (InvalidOperationException)
			{
				ShowMessage();
			}
			finally
			{
				Notification();
			}
		}

		public void Restart()
		{
			try
			{
				MSFTESQL.Stop();
				// Start would fail while the service is still stopping. After 30 seconds the wait
				// throws a TimeoutException, which is reported like the other failures.
				MSFTESQL.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 30));
				MSFTESQL.Start();
			}
			catch (Win32Exception)
			{
				ShowMessage();
			}
			catch (InvalidOperationException)
			{
				ShowMessage();
			}
			catch (System.ServiceProcess.TimeoutException)
			{
				ShowMessage();
			}
			finally
			{
				Notification();
			}
		}

		public void ShowMessage()
		{
			// One message covers start and stop failures; the text is looked up through
			// Global.GetString keyed on this type.
			ConfirmationForm.Show(SystemIcons.Error, Global.GetString(typeof(FullTextSearchInvoke), "Unable to start or stop service. Probably you have not enough access rights to perform this operation. Please contact to your system administrator", new object[0]));
		}

		public static void FullTextSearchStart(object sender, ItemClickEventArgs e)
		{
			// Only the first connection of the selection is used.
			TrlCollection trls = GetTrlCollection(e);
			FullTextSearchInvoke invoke = new FullTextSearchInvoke(trls[0]);
			// Start is only attempted when the service is not already Running; Stop and Restart
			// below act only when it is Running.
			if (invoke.Status != ServiceControllerStatus.Running)
			{
				invoke.Start();
			}
		}

		public static void FullTextSearchStop(object sender, ItemClickEventArgs e)
		{
			TrlCollection trls = GetTrlCollection(e);
			FullTextSearchInvoke invoke = new FullTextSearchInvoke(trls[0]);
			if (invoke.Status == ServiceControllerStatus.Running)
			{
				invoke.Stop();
			}
		}

		public static void FullTextSearchRestart(object sender, ItemClickEventArgs e)
		{
			TrlCollection trls = GetTrlCollection(e);
			FullTextSearchInvoke invoke = new FullTextSearchInvoke(trls[0]);
			if (invoke.Status == ServiceControllerStatus.Running)
			{
				invoke.Restart();
			}
		}

		public static void IdleDelegateFullTextSearchStart(BarItem item)
		{
			ITrl trl = getDataTrl(item);
			// From major version 10 on, the item is hidden and disabled, and the service is never
			// queried.
			if (trl.Connection.Version.Major >= 10)
			{
				item.Enabled = false;
				item.Visibility = BarItemVisibility.Never;
				return;
			}
			item.Visibility = BarItemVisibility.Always;
			FullTextSearchInvoke invoke = new FullTextSearchInvoke(trl);
			// Enabled exactly when the service is not Running, the reverse of the Stop and Restart
			// items.
			item.Enabled = !(invoke.Status == ServiceControllerStatus.Running);
		}

		public static void IdleDelegateFullTextSearchStopAndRestart(BarItem item)
		{
			ITrl trl = getDataTrl(item);
			if (trl.Connection.Version.Major >= 10)
			{
				item.Enabled = false;
				item.Visibility = BarItemVisibility.Never;
				return;
			}
			item.Visibility = BarItemVisibility.Always;
			FullTextSearchInvoke invoke = new FullTextSearchInvoke(trl);
			item.Enabled = invoke.Status == ServiceControllerStatus.Running;
		}

		private static ITrl getDataTrl(BarItem item)
		{
			UIActionEntry entry = UIActionEntry.GetUIActionEntry(item);
			ITrl[] trls = entry.UIInvocationPoint.GetDataTrls();
			// With no data connections, falls back to the action entry's context connection.
			if (trls == null || trls.Length < 1)
			{
				return UIActionEntry.GetContextTrl(entry);
			}
			return trls[0];
		}

		internal static TrlCollection GetTrlCollection(ItemClickEventArgs e)
		{
			UIActionEntry entry = UIActionEntry.GetUIActionEntry(e.Item);
			TrlCollection collection = null;
			// Returns null when the item has no action entry. An empty data array is replaced by a
			// one-element array holding the context connection.
			if (entry != null)
			{
				ITrl[] trls = entry.UIInvocationPoint.GetDataTrls();
				if (trls.Length == 0)
				{
					trls = new ITrl[] { UIActionEntry.GetContextTrl(entry) };
				}
				collection = new TrlCollection(trls);
			}
			return collection;
		}

		public static ServiceControllerStatus GetStatusFullTextSearch(ITrl trl)
		{
			FullTextSearchInvoke invoke = new FullTextSearchInvoke(trl);
			return invoke.Status;
		}
	}
}
