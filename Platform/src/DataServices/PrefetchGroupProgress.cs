/*
 * Groups the progress of one group's subgroups under a single token, with SubGroupProgress keyed
 * by subgroup string; the group counts as executed only when every subgroup does.
 */
using System.Collections.Generic;

namespace Platform.DataServices
{
    internal class PrefetchGroupProgress
    {
        public string Token { get; set; }

        internal bool AllTasksExecuted()
        {
            bool retVal = false;

            // An empty group reports false, so a group with no subgroups is never treated as
            // finished.
            if (this.SubGroupProgress.Count > 0)
            {
                retVal = true;
                foreach (var item in this.SubGroupProgress.Values)
                {
                    if (!item.AllTasksExecuted())
                    {
                        retVal = false;
                        break;
                    }
                }
            }

            return retVal;
        }

        public Dictionary<string, PrefetchSubgroupProgress> SubGroupProgress = new Dictionary<string, PrefetchSubgroupProgress>();
    }
}
