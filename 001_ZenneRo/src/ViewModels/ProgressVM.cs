using System.Collections.Generic;
using System.ComponentModel;
using Bravaza.Common;
using Bravaza.Model;

namespace ZenneRo.ViewModels
{
    /// <summary>
    /// Keeps the running jobs by operation guid and their last reported percentage. Active is true
    /// while any job is open. The filesystem workers call in from their own threads, so the jobs are
    /// kept under a lock and PropertyChanged is raised on the calling thread; handlers read Active
    /// again, so a late event still sees the current value.
    /// </summary>
    public class ProgressVM : INotifyPropertyChanged
    {
        private readonly object _jobsLock = new object();
        private readonly Dictionary<BravazaGuid, int> _jobs = new Dictionary<BravazaGuid, int>();

        /// <summary>
        /// MainWindow passes true; nothing in the code reads the flag.
        /// </summary>
        public ProgressVM(bool showProgress)
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool Active
        {
            get
            {
                lock (_jobsLock)
                {
                    return _jobs.Count > 0;
                }
            }
        }

        /// <summary>
        /// Opens the job; a second start under the same guid keeps the one job.
        /// </summary>
        public void JobStarting(object sender, JobStartingEventArgs e)
        {
            bool changed;
            lock (_jobsLock)
            {
                changed = _jobs.Count == 0;
                _jobs[e.OperationGuid] = 0;
            }

            if (changed)
            {
                OnPropertyChanged("Active");
            }
        }

        /// <summary>
        /// Reports for a guid that no job was started under are ignored.
        /// </summary>
        public void ReportProgress(object sender, ProgressChangedEventArgs e)
        {
            var argument = e.UserState as ReportProgressArgument;
            if (argument == null || argument.OperationGuid == null)
            {
                return;
            }

            lock (_jobsLock)
            {
                if (_jobs.ContainsKey(argument.OperationGuid))
                {
                    _jobs[argument.OperationGuid] = e.ProgressPercentage;
                }
            }
        }

        /// <summary>
        /// Closes the job named by the result. Result throws when the job failed or was
        /// cancelled, so it is only read when neither is set.
        /// </summary>
        public void ReportCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var argument = e.Error == null && !e.Cancelled ? e.Result as ReportProgressArgument : null;
            if (argument == null || argument.OperationGuid == null)
            {
                return;
            }

            bool changed;
            lock (_jobsLock)
            {
                changed = _jobs.Remove(argument.OperationGuid) && _jobs.Count == 0;
            }

            if (changed)
            {
                OnPropertyChanged("Active");
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
