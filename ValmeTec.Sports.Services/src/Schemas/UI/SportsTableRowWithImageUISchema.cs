using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace ValmeTec.Sports.Services.Schemas.UI
{
    /// <summary>
    /// A public row element of SportsTableUISchema holding string entries and image entries. It is
    /// filled by JSON deserialization.
    /// </summary>
    [DataContract]
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "This is an element in SportsTableUISchema. Instantiation is needed for JSON deserialization.")]
    public sealed class SportsTableRowWithImageUISchema
    {
        /// <summary>
        /// Gives empty, non-null lists and Id when built in code. The fields that get filled depend
        /// on the JSON.
        /// </summary>
        public SportsTableRowWithImageUISchema()
        {
            EntryList = new List<string>();
            ImageList = new List<string>();
            Id = string.Empty;
        }

        /// <summary>
        /// This table row's list of string entries.
        /// </summary>
        [DataMember]
        public IList<string> EntryList { get; set; }

        /// <summary>
        /// This table row's list of image entries.
        /// </summary>
        [DataMember]
        public IList<string> ImageList { get; set; }

        /// <summary>
        /// Idenfity this object.
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// HashCode of this IUiObject object
        /// </summary>
        [DataMember]
        public long HashCode { get; set; }
    }
}
