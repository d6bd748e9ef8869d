using System;
using System.Management;
using System.Text;
using System.Threading;

using Quest.Toad.Gui.Confirmations;
using Quest.Toad.Util;
using Quest.Toad.Notification;

using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Doe.AgentProperties {
  ////////////////////////////////////////////////////////////
  // Class ServiceRestarter
  ////////////////////////////////////////////////////////////
  public class ServiceRestarter {

    private ManagementScope _oms;
    private ManagementObject _managementObject;
    private EnumStartStopRestart _startStopRestart;

    private string _serviceName = string.Empty;
    private readonly string _stoppedStr = "Stopped";
    private readonly string _startedStr = "Running";

    private bool _inProcess;
    private bool _softStop;
    private bool _emergencyStop;
    private bool _restartResult;
    public EventHandler TimeIntervalPassed;


    public ServiceRestarter(ManagementScope oms, string serviceName, EnumStartStopRestart startStopRestart) {
      _oms               = oms;
      _serviceName       = serviceName;
      _managementObject  = WmiHelper.GetManagementObject(_oms, _serviceName);
      _startStopRestart  = startStopRestart;
    }

    /// <summary>
    /// Runs synchronously and blocks the calling thread while polling the service state;
    /// ProcessingIndicator is true only for the duration of this call.
    /// </summary>
    public void Execute() {
      _inProcess = true;
      if (_startStopRestart == EnumStartStopRestart.Start) {
        _restartResult = startAgent();
      }
      else if (_startStopRestart == EnumStartStopRestart.Stop) {
        _restartResult = stopAgent();
      }
      else if (_startStopRestart == EnumStartStopRestart.Restart) {
        // The scope, object and name are passed in but restartAgent works on the same fields that
        // stop and start use.
        _restartResult = restartAgent(_oms, _managementObject, _serviceName);
      }
      _inProcess = false;
    }

    // Returns the result of the restart operation, true - success.
    public bool ResultRestart {
      get { return _restartResult; }
    }

    // Returns indicator that the operation did not complete as requested.
    // This can happen after a certain time interval is passed and the operation hangs. 
    public bool SoftStopIndicator {
      get { return _softStop; }
    }

    /// <summary>
    /// Only sets a flag; the polling loops in stopAgent and startAgent check it at the top of each
    /// pass, so it takes effect within about a second plus any pending sleeps.
    /// </summary>
    public void StopProcessing() {
      _emergencyStop = true;
    }

    // Returns indicator that the restart operation has alreay started, but has not been finished yet.
    public bool ProcessingIndicator {
      get { return _inProcess; }
    }

    /// <summary>
    /// Start is attempted only when stop succeeded; a failed stop returns false without touching
    /// the service again.
    /// </summary>
    private bool restartAgent(ManagementScope oMs, ManagementObject manObject, string serviceName) {
      _softStop = false;
      bool stopResult  = false;
      bool startResult = false;

      stopResult = stopAgent();
      if (stopResult) {
        startResult = startAgent();
      }

      return stopResult ? startResult : false;
    }

    /// <summary>
    /// Returns true only after the state reads "Stopped" three times across about one second. If
    /// the agent is still "Running" after 15 seconds it is confirmed twice more, a message is shown
    /// and false is returned.
    /// </summary>
    private bool stopAgent() {
      _softStop = false;
      bool result = false;
      try {
        // Stop the service.
        ManagementBaseObject manClassOut = _managementObject.InvokeMethod("StopService", null, null);
        if (manClassOut != null && manClassOut.Properties.Count > 0) {
          // A missing or non-numeric ReturnValue becomes -1 and is reported as an error code.
          int returnValue = manClassOut["ReturnValue"].ConvertToInt(-1);
          if (returnValue == 0) {
            string serviceState = string.Empty;
            DateTime timeOfRestart = DateTime.Now;
            // Without the 15 second "Running" check below, this loop only ends on a confirmed stop
            // or StopProcessing; a state other than "Stopped" or "Running" keeps it polling.
            while (!_emergencyStop) {
              serviceState = WmiHelper.GetServiceProperty(_oms, _serviceName, "State").ToString();
              if (string.Compare(serviceState, _stoppedStr, true) == 0) {
                Thread.Sleep(500);

                // This double check is necessary because there are cases when the service state is seemingly stopped, but after 
                // a short interval is shown as running again. We are avoiding this by adding two check intervals - therefore the service
                // would have to stop, sleep for some time, start and stop and sleep again and stop again. This is not likely to 
                // happen and well avoids the described false negative result.
                // Also please note that the service's stop can still take up some time and is quite lengthy in comparison
                // to the sleep 500 above.
                string serviceState1 = WmiHelper.GetServiceProperty(_oms, _serviceName, "State").ToString();
                Thread.Sleep(500);
                string serviceState2 = WmiHelper.GetServiceProperty(_oms, _serviceName, "State").ToString();

                if (string.Compare(serviceState1, _stoppedStr, true) == 0 && string.Compare(serviceState2, _stoppedStr, true) == 0) {
                  result = true;
                  break;
                }
              }

              // The timeout is measured from the start of polling and only fires while the last
              // read state is "Running"; a service stuck in a pending state is not timed out here.
              if (timeOfRestart.AddSeconds(15) < DateTime.Now && string.Compare(serviceState, _startedStr, true) == 0) {
                // There are cases when a timeout takes place.
                // Avoid this case as well by triple checking that the service in fact has not stopped.

                Thread.Sleep(500);
                string serviceState1 = WmiHelper.GetServiceProperty(_oms, _serviceName, "State").ToString();
                Thread.Sleep(500);
                string serviceState2 = WmiHelper.GetServiceProperty(_oms, _serviceName, "State").ToString();
                if (string.Compare(serviceState1, _startedStr, true) == 0 && string.Compare(serviceState2, _startedStr, true) == 0) {
                  _softStop = true;  
                  ConfirmationForm.Show(ConfirmationButtons.Ok, Global.ApplicationTitle, Global.GetString(typeof(ServiceRestarter), "Unable to stop the SQL Server Agent service. The service did not respond to the stop request in a timely fashion. The service is currently running."));
                  break;
                }
              }

              // One poll per second between checks, plus 1 to 2 extra seconds whenever a
              // confirmation round runs.
              Thread.Sleep(1000);

            }
          }
          else {
            _softStop = true;
            ConfirmationForm.Show(ConfirmationButtons.Ok, Global.ApplicationTitle, Global.GetString(typeof(ServiceRestarter), "Unable to stop the SQL Server Agent service. The service did not respond to the stop request in a timely fashion. ErrorCode {0}.", returnValue));
          }
        }
      }
      catch (Exception ex) {
        // Exceptions, including WMI failures, are reported and the method returns false without
        // setting _softStop.
        NotificationManager.Exception(this, ex, true);
      }
      return result;
    }

    /// <summary>
    /// Mirror of stopAgent with "Running" as the target and "Stopped" as the state that triggers
    /// the 15 second timeout.
    /// </summary>
    private bool startAgent() {
      _softStop = false;
      bool result = false;
      try {
        // Start the service.
        ManagementBaseObject manClassOut = _managementObject.InvokeMethod("StartService", null, null);
        if (manClassOut != null && manClassOut.Properties.Count > 0) {
          int returnValue = manClassOut["ReturnValue"].ConvertToInt(-1);
          if (returnValue == 0) {
            string serviceState = string.Empty;
            DateTime timeOfRestart = DateTime.Now;
            while (!_emergencyStop) {
              serviceState = WmiHelper.GetServiceProperty(_oms, _serviceName, "State").ToString();
              if (string.Compare(serviceState, _startedStr, true) == 0) {
                Thread.Sleep(500);

                // This double check is necessary because there are cases when the service state is seemingly started, but after 
                // a short interval is shown as stopped again. We are avoiding this by adding two check intervals - therefore the service
                // would have to start, sleep for some time, stop and start again and sleep again and start again. This is not likely to 
                // happen and well avoids the described false negative result.
                string serviceState1 = WmiHelper.GetServiceProperty(_oms, _serviceName, "State").ToString();
                Thread.Sleep(500);
                string serviceState2 = WmiHelper.GetServiceProperty(_oms, _serviceName, "State").ToString();

                if (string.Compare(serviceState1, _startedStr, true) == 0 && string.Compare(serviceState2, _startedStr, true) == 0) {
                  result = true;
                  break;
                }
              }

              // Only a confirmed "Stopped" state after 15 seconds ends the loop as a failure;
              // other states keep polling.
              if (timeOfRestart.AddSeconds(15) < DateTime.Now && string.Compare(serviceState, _stoppedStr, true) == 0) {
                // There are cases when a timeout takes place.
                // Avoid this case as well by triple checking that the service in fact has not started.

                Thread.Sleep(500);
                string serviceState1 = WmiHelper.GetServiceProperty(_oms, _serviceName, "State").ToString();
                Thread.Sleep(500);
                string serviceState2 = WmiHelper.GetServiceProperty(_oms, _serviceName, "State").ToString();
                if (string.Compare(serviceState1, _stoppedStr, true) == 0 && string.Compare(serviceState2, _stoppedStr, true) == 0) {
                  _softStop = true;
                  ConfirmationForm.Show(ConfirmationButtons.Ok, Global.ApplicationTitle, Global.GetString(typeof(ServiceRestarter), "Unable to start the SQL Server Agent service. The service did not respond to the start request in a timely fashion."));
                  break;
                }
              }

              Thread.Sleep(1000);

            }
          }
          else {
            _softStop = true;
            ConfirmationForm.Show(ConfirmationButtons.Ok, Global.ApplicationTitle, Strings.GetLocalizedName("Unable to start the SQL Server Agent service. ErrorCode {0}.", returnValue));
          }
        }
      }
      catch (Exception ex) {
        NotificationManager.Exception(this, ex, true);
      }
      return result;
    }

  } // end of class

} // end of ns Quest.Toad.SqlServer.Doe.AgentProperties
