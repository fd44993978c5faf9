using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace ValmeTec.Sports.Services.Schemas.UI
{
    /// <summary>
    /// A DataContract row of string entries with a parallel image list and reference entry list. It
    /// is filled by JSON deserialization.
    /// </summary>
    [DataContract]
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "This types in UX Namespace is instantiate through JSON deserialization.")]
    internal class SportsTableRowWithImageReferenceUISchema
    {
        /// <summary>
        /// Defaults avoid null members when the object is built directly. A deserializer may bypass
        /// this constructor.
        /// </summary>
        public SportsTableRowWithImageReferenceUISchema()
        {
            EntryList = new List<string>();
            ImageList = new List<string>();
            ReferenceEntryList = new List<string>();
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
        /// This table row's list of reference entries.
        /// </summary>
        [DataMember]
        public IList<string> ReferenceEntryList { get; set; }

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
