/*
 * Extends BackgroundWorker so that work is started with an argument of type T, and any argument
 * that is not a T is rejected on the worker thread before DoWork runs. RunWorkerAsync(T) hands the
 * value to the base object overload, and OnDoWork checks its type before raising DoWork.
 * WorkerThreadStart calls OnDoWork directly and packs the result, the error and the cancel flag
 * into completion arguments. It passes them on to RunWorkerCompleted through
 * AsyncOperationCompleted only when bSynchronous is true.
 */
using System;
using System.ComponentModel;
using Torritix.Common.Attributes;

namespace Quest.Toad.SqlServer.Common.Async
{
    //-------------------------------------------------
    //-------------------------------------------------
    /// <summary>
    /// Defines BackgroundWorker that is enabe to accept typed arguments
    /// for asynchronous call 
    /// </summary>
    /// <typeparam name="T">Type used for type-safe asynchronous call arguments</typeparam>
    //------------------------------------------------- 
    [UsableFromNonMainThread("Static members are thread safe only")]
    public sealed class AsyncWorker<T> : BackgroundWorker
    {
        //----
        //-------------------------------------------------
        // callbacks and entry points
        //-------------------------------------------------

        //-------------------------------------------------------
        /// <summary>Asynchronous call</summary>
        /// <param name="tArgument">Types argument for asynchronous operation</param>
        //-------------------------------------------------------
        public void RunWorkerAsync(T tArgument)
        {
            // The cast to Object is needed because C# prefers a method declared in the derived
            // class whenever it applies, so a T argument would bind back to this method.
            this.RunWorkerAsync((Object)tArgument);
        }
        //-------------------------------------------------------
        /// <summary>
        /// Checks thata argument is of the appropriate type and forwards the call to the base
        /// </summary>
        /// <param name="e"></param>
        //-------------------------------------------------------
        [UsableFromNonMainThread("Called from pool thread")]
        protected override void OnDoWork(DoWorkEventArgs e)
        {
            //-------------------
            if (!(e.Argument is T))
            {
                // The is test fails for null as well as for a value of another type.
                string sMessage = String.Format(
                        "Parameter of type: '{0}' of asynchronous call must be of type: '{1}'",
                        e.Argument.GetType().FullName,
                        typeof(T).FullName
                    );
                // The exception is thrown before base.OnDoWork, so no DoWork handler sees a wrong
                // argument.
                throw new InvalidOperationException(sMessage);
            }
            // The base class raises DoWork, and its handlers fill in Result and Cancel on e.
            base.OnDoWork(e);
        }
        //-------------------------------------------------------
        private void WorkerThreadStart(Object argument, bool bSynchronous)
        {
            //-----
            Object result = null;
            Exception ex = null;
            bool bIsCanceled = false;
            DoWorkEventArgs e;
            //-----
            try
            {
                //-----
                e = new DoWorkEventArgs(argument);
                // Exceptions from OnDoWork, including the type check, land in the catch below and
                // become the Error of the completion arguments.
                OnDoWork(e);
                //-----
                bIsCanceled = e.Cancel;
                // A cancelled run reports a null result, even if a handler set one.
                if (!e.Cancel)
                    result = e.Result;
                //-----
            }
            catch (Exception exRet)
            {
                ex = exRet;
            }
            //-------
            RunWorkerCompletedEventArgs argRet = new RunWorkerCompletedEventArgs(result, ex, bIsCanceled);
            //-------
            if (bSynchronous) AsyncOperationCompleted(argRet);
        }

        /// <summary>
        /// The argument must be a RunWorkerCompletedEventArgs, or the cast throws.
        /// </summary>
        private void AsyncOperationCompleted(Object arg)
        {
            OnRunWorkerCompleted((RunWorkerCompletedEventArgs)arg);
        }
    }
}
