/*
 * Carries a task Guid, an instruments string and two nullable ints that stay null when unset.
 */
using System;

namespace ValmeTec.Phone.FinanceServices.Models
{
    public class TaskDetails
    {
        public string instruments { get; set; }
        public int? cacheExpiry { get; set; }       
        public int? instrumentsId { get; set; }
        public Guid taskId { get; set; }
    }
}
