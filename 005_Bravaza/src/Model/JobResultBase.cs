/*
 * Serializable result of a background job, holding its outcome fields and return value and
 * recording its UTC start time at construction.
 */
using System;
using Bravaza.Common;

namespace Bravaza.Model
{
    [Serializable]
    public class JobResultBase
    {
        public JobResultBase()
        {
            StartTime = DateTime.Now.ToUniversalTime();
        }

        public string FilePath { get; set; }

        public bool Suspended { get; set; }

        public Exception Exception { get; set; }

        public BravazaGuid OperationGuid { get; set; }

        public object ReturnValue { get; set; }

        public DateTime StartTime { get; private set; }
        public bool NotifyUser { get; set; }

        /// <summary>
        /// True only when no exception was recorded and the job was not suspended; a suspended job
        /// counts as unsuccessful even without an exception.
        /// </summary>
        public bool Success()
        {
            return Exception == null && !Suspended;
        }
    }
}
