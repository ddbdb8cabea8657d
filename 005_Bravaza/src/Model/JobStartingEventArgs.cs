/*
 * Event data announcing a job's start, with its operation guid, description and display flags.
 */
using System;
using Bravaza.Common;

namespace Bravaza.Model
{
    public class JobStartingEventArgs : EventArgs
    {
        public JobStartingEventArgs(BravazaGuid operationGuid, string operationDescription, bool isIndeterminate, bool shouldNotifyUser, bool showProgressWindow)
        {
            OperationGuid = operationGuid;
            OperationDescription = operationDescription;
            IsIndeterminate = isIndeterminate;
            ShouldNotifyUser = shouldNotifyUser;
            ShowProgressWindow = showProgressWindow;
        }

        /// <summary>
        /// This short form leaves OperationDescription null and ShowProgressWindow false; the
        /// explicit false assignments only repeat the defaults.
        /// </summary>
        public JobStartingEventArgs(BravazaGuid operationGuid)
        {
            OperationGuid = operationGuid;
            IsIndeterminate = false;
            ShouldNotifyUser = false;
        }

        public BravazaGuid OperationGuid { get; private set; }

        /// <summary>
        /// IsIndeterminate and OperationDescription stay settable after construction, unlike the
        /// guid and the two notification flags.
        /// </summary>
        public bool IsIndeterminate { get; set; }

        public string OperationDescription { get; set; }

        public bool ShouldNotifyUser { get; private set; }

        public bool ShowProgressWindow { get; private set; }
    }
}
