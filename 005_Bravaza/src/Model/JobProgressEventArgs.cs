/*
 * Serializable progress report pairing a percentage with its detail argument; it does not derive
 * from EventArgs and cannot be changed after construction.
 */
using System;

namespace Bravaza.Model
{
    [Serializable]
    public class JobProgressEventArgs
    {
        public JobProgressEventArgs(int percentProgress, ReportProgressArgument arg)
        {
            PercentProgress = percentProgress;
            ProgressArg = arg;
        }

        public int PercentProgress { get; private set; }
        public ReportProgressArgument ProgressArg { get; private set; }
    }
}
