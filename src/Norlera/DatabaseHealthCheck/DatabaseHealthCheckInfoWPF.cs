/*
 * Wraps a DatabaseHealthCheckInfo for WPF data binding: read-only properties pass its values
 * through, and its four events become PropertyChanged notifications. The constructor subscribes
 * once. Progress raises CurrentStep and CurrentCheckingState, finishing raises Processing and
 * Checkers, and any change to the checker set or a checker's state raises Checkers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Quest.Toad.SqlServer.Norlera.DatabaseHealthCheck
{
    /// <summary>
    /// The WPF viewer's item for one database under check: it shows the check's info and tells
    /// the bindings when the check moves on or a checker's state changes.
    /// </summary>
    internal sealed class DatabaseHealthCheckInfoWPF : INotifyPropertyChanged
    {
        private readonly DatabaseHealthCheckInfo _info;

        public DatabaseHealthCheckInfoWPF(DatabaseHealthCheckInfo info)
        {
            _info = info;
            _info.ProgressCheckingChanged += InfoProgressCheckingChanged;
            _info.CheckingFinished += InfoCheckingFinished;
            _info.CheckerCollectionChanged += InfoCheckerCollectionChanged;
            _info.CheckerStateChanged += InfoCheckerStateChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The wrapped check.
        /// </summary>
        public DatabaseHealthCheckInfo Info
        {
            get { return _info; }
        }

        public string DatabaseName
        {
            get { return _info.DatabaseName; }
        }

        public bool Processing
        {
            get { return _info.Processing; }
        }

        public int CurrentStep
        {
            get { return _info.CurrentStep; }
        }

        public DatabaseHealthCheckers CurrentCheckingState
        {
            get { return _info.CurrentCheckingState; }
        }

        /// <summary>
        /// The checkers run on the database, in checker order.
        /// </summary>
        public List<DatabaseChecker> Checkers
        {
            // Each get copies _info.Checkers.Values into a new list, so every Checkers
            // notification gives the binding a fresh snapshot, and later changes to the dictionary
            // never alter a list already handed out.
            get { return new List<DatabaseChecker>(_info.Checkers.Values); }
        }

        /// <summary>
        /// Controls that show the item without a template display the database name.
        /// </summary>
        public override string ToString()
        {
            return DatabaseName;
        }

        private void InfoProgressCheckingChanged(object sender, ProgressCheckingChangedArgs e)
        {
            // These strings must match the property names exactly, or bound views won't refresh.
            OnPropertyChanged("CurrentStep");
            OnPropertyChanged("CurrentCheckingState");
        }

        private void InfoCheckingFinished(object sender, CheckingFinishedArgs e)
        {
            OnPropertyChanged("Processing");
            // Checkers is raised as well as Processing, so the checker list rebinds when the check
            // ends even without a separate checker event.
            OnPropertyChanged("Checkers");
        }

        private void InfoCheckerCollectionChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("Checkers");
        }

        private void InfoCheckerStateChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("Checkers");
        }

        private void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local means a handler removed between the null test and
            // the call can't cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
