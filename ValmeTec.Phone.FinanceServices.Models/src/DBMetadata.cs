/*
 * Record metadata: nullable id and version, plus a required transaction date.
 */
using System;

namespace ValmeTec.Phone.FinanceServices.Models
{
    public class DBMetadata
    {
        public int? id {get;set;}
        public int? versionId { get; set; }
        public DateTime transactionDate { get; set; }
    }
}
