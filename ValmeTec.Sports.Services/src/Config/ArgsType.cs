/*
 * Holds one string key/value pair; both properties are data members, so data contract
 * serialization reads and writes them.
 */
using System.Runtime.Serialization;

namespace ValmeTec.Sports.Services.Config
{
    [DataContract]
    public sealed class ArgsType
    {
        [DataMember]
        public string Key
        {
            get;
            set;
        }
        [DataMember]
        public string Value
        {
            get;
            set;
        }
    }
}
