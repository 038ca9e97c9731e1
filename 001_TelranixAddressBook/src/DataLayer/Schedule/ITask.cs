using System.Collections.Generic;
using Telranix.AddressBook.DataLayer.BusinessObject;

namespace Telranix.AddressBook.DataLayer.Schedule
{
    /// <summary>
    /// One piece of work that the Scheduler runs when its trigger falls due.
    /// </summary>
    public interface ITask
    {
        Trigger Trigger { get; }
        bool HasNextTime { get; }
        bool IsUserInteractiveDo { get; }
        bool DoSilent();
        bool DoInteractively(Scheduler.UserInteractiveTaskCompleteDelegate completeDel);
        void OnTaskComplete();
    }

    /// <summary>
    /// Supplies the Scheduler's tasks and brings its lists up to date when the data changes.
    /// </summary>
    public interface ITaskProvider
    {
        List<ITask> Tasks { get; }
        void SynchronizeTasks(List<ITask> schedulerTasks, List<ITask> schedulerRunningTasks);
    }
}
