/*
 * Plain record of job settings: a name and a System.Type, a trigger name, a cron expression
 * string, a nullable taskId and frequency, and a runOnStart flag.
 */
using System;

namespace ValmeTec.Phone.FinanceServices.Models
{
    public class JobList
    {
        public int? taskId { get; set; }
        public int? frequency { get; set; }
        public string jobName { get; set; }
        public Type jobType { get; set; }
        public string triggerName { get; set; }
        public string cronExpression { get; set; }
        public bool runOnStart { get; set; }
    }
}
