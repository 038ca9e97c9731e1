namespace Telranix.AddressBook.Import
{
    /// <summary>
    /// Progress of a long import, from 0 to 1, set by the data layer as it writes.
    /// </summary>
    public class TaskProgressInfo
    {
        private double _progress;

        public double Progress
        {
            get { lock (this) return _progress; }
            set { lock (this) _progress = value; }
        }
    }
}
