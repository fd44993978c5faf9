/*
 * Contract for sports data models exposing a hash, validity, staleness, a not-modified flag and
 * last update time.
 */
using System;

namespace ValmeTec.Sports.Services.Models
{
    public interface ISportsBaseDataModel
    {
        long HashCode { get; }
        bool IsValid { get; }
        bool IsStaleResponse { get; set; }
        bool ProgressResponseNotModified { get; set; }
        DateTimeOffset LastUpdateTime { get; set; }
    }
}
