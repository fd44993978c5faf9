using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace ValmeTec.Sports.Services.Schemas.UI
{
    /// <summary>
    /// A DataContract row of string entries paired with reference entries. It is created by JSON
    /// deserialization, not by app code.
    /// </summary>
    [DataContract]
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "This types in UX Namespace is instantiate through JSON deserialization.")]
    internal class SportsTableRowReferenceUISchema
    {
        /// <summary>
        /// Lists and Id start non-null, but the serializer may skip constructors, so deserialized
        /// rows can still hold null members.
        /// </summary>
        public SportsTableRowReferenceUISchema()
        {
            EntryList = new List<string>();
            ReferenceEntryList = new List<string>();
            Id = string.Empty;
        }

        /// <summary>
        /// This table row's list of string entries.
        /// </summary>
        [DataMember]
        public IList<string> EntryList { get; set; }

        /// <summary>
        /// This table row's list of string reference entries.
        /// </summary>
        [DataMember]
        public IList<string> ReferenceEntryList { get; set; }

        /// <summary>
        /// Idenfity this object.
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// HashCode of this object
        /// </summary>
        [DataMember]
        public long HashCode { get; set; }
    }
}
