/*
 * Checks that ProgressVM.Active is true exactly while at least one job started through JobStarting
 * has had no ReportCompleted under the same guid. Progress and completion reports carry the job's
 * guid in a ReportProgressArgument. Each test records Active at every PropertyChanged and expects
 * only two entries: one when the first job starts and one when the last open job completes. The
 * second test makes 400 starts, and all but one completion, race on parallel threads.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Bravaza.Common;
using Bravaza.Model;
using Xunit;
using ZenneRo.ViewModels;

namespace Bravaza.Tests.Ui
{
    public class ProgressVMTests
    {
        /// <summary>
        /// The argument goes in as the completion's result, with no error and not cancelled, which
        /// is where ReportCompleted finds the guid.
        /// </summary>
        private static RunWorkerCompletedEventArgs Completed(BravazaGuid guid)
        {
            return new RunWorkerCompletedEventArgs(new ReportProgressArgument { OperationGuid = guid }, null, false);
        }

        [Fact]
        public void ActiveWhileAnyJobIsOpen()
        {
            var vm = new ProgressVM(true);
            var seen = new List<bool>();
            // Any extra PropertyChanged, such as from the second start or the progress report,
            // would add an entry and break the final comparison with {true, false}.
            vm.PropertyChanged += (sender, args) => seen.Add(vm.Active);
            BravazaGuid first = GuidFactory.CreateNewGuid(), second = GuidFactory.CreateNewGuid();

            vm.JobStarting(this, new JobStartingEventArgs(first));
            vm.JobStarting(this, new JobStartingEventArgs(second));
            vm.ReportProgress(this, new ProgressChangedEventArgs(50, new ReportProgressArgument { OperationGuid = first }));
            vm.ReportCompleted(this, Completed(first));
            // Only the first job has completed, and the second keeps Active on.
            Assert.True(vm.Active);

            // Progress and completion under a guid no job started under change nothing.
            BravazaGuid unknown = GuidFactory.CreateNewGuid();
            vm.ReportProgress(this, new ProgressChangedEventArgs(10, new ReportProgressArgument { OperationGuid = unknown }));
            vm.ReportCompleted(this, Completed(unknown));
            Assert.True(vm.Active);

            vm.ReportCompleted(this, Completed(second));
            Assert.False(vm.Active);
            Assert.Equal(new[] { true, false }, seen);
        }

        [Fact]
        public void JobsFromSeveralThreadsAreCountedOnce()
        {
            var vm = new ProgressVM(true);
            var seen = new List<bool>();
            // The handler can run on several Parallel.ForEach threads at once, and List<T> is not
            // thread-safe, so appends are locked.
            vm.PropertyChanged += (sender, args) => { lock (seen) seen.Add(vm.Active); };
            BravazaGuid[] guids = Enumerable.Range(0, 400).Select(i => GuidFactory.CreateNewGuid()).ToArray();

            Parallel.ForEach(guids, guid => vm.JobStarting(this, new JobStartingEventArgs(guid)));
            // guids[0] is skipped so that one job stays open after the other 399 complete
            // concurrently.
            Parallel.ForEach(guids.Skip(1), guid =>
                {
                    vm.ReportProgress(this, new ProgressChangedEventArgs(50, new ReportProgressArgument { OperationGuid = guid }));
                    vm.ReportCompleted(this, Completed(guid));
                });
            Assert.True(vm.Active);

            vm.ReportCompleted(this, Completed(guids[0]));
            Assert.False(vm.Active);
            // Across 400 racing starts and 400 completions, there is still a single on and a
            // single off notification, and the last one leaves Active false.
            Assert.Equal(2, seen.Count);
            Assert.False(seen.Last());
        }
    }
}
