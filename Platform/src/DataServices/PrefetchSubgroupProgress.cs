/*
 * Counts how one subgroup's tasks ended and decides whether all of them have run.
 */
namespace Platform.DataServices
{
    public sealed class PrefetchSubgroupProgress
    {
        public string Token { get; internal set; }

        public int TotalTasks { get; internal set; }

        public int CompletedTasks { get; internal set; }

        public int FailedTasks { get; internal set; }

        public int CancelledTasks { get; internal set; }

        public int PurgedTasks { get; internal set; }

        internal bool AllTasksExecuted()
        {
            bool retVal = false;

            // Finished once completed, failed, cancelled and purged together reach TotalTasks,
            // e.g. 5 total with 3+1+1+0 gives true; a total of zero gives false.
            if ((TotalTasks <= (CompletedTasks + FailedTasks + CancelledTasks + PurgedTasks))
                && (TotalTasks != 0))
            {
                retVal = true;
            }

            return retVal;
        }
    }
}
