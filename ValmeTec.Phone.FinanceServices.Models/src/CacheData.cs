/*
 * Wraps any object with UTC insert and expiry times so it can be stored in a cache and serialized
 * by data contract. Because Data is typed as object, the KnownType attribute points the serializer
 * at GetKnownTypes to learn which concrete types may appear there. CacheValidationState has no
 * DataMember, so it is not serialized and is lost on each round trip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace ValmeTec.Phone.FinanceServices.Models
{
    [DataContract]
    [KnownType("GetKnownTypes")]
    public class CacheData
    {
        private static List<Type> knownTypes = null;
        public CacheData(object data, int expiryInterval)
        {
            Data = data;
            CacheInsertDateTime = DateTime.UtcNow;
            // expiryInterval is in seconds. For example, 300 sets the expiry five minutes after
            // construction, and 0 makes the data expire at once.
            CacheExpireDateTime = DateTime.UtcNow.Add(new TimeSpan(0, 0, expiryInterval));
        }

        [DataMember]
        public object Data
        {
            get;
            set;
        }

        [DataMember]
        public DateTime CacheInsertDateTime
        {
            get;
            set;
        }

        [DataMember]
        public DateTime CacheExpireDateTime
        {
            get;
            set;
        }

        /// <summary>
        /// Holds the value of the source of cache data
        /// </summary>
        [DataMember]
        public string Source
        {
            get;
            set;
        }

        /// <summary>
        /// Holds the value indicating whether the data is processed/valid for the process
        /// </summary>
        public bool CacheValidationState
        {
            get;
            set;
        }

        /// <summary>
        /// Overload with the signature the KnownType attribute requires; the provider argument is
        /// not used.
        /// </summary>
        public static IEnumerable<Type> GetKnownTypes(ICustomAttributeProvider provider)
        {
            return GetKnownTypes();
        }

        public static IEnumerable<Type> GetKnownTypes()
        {
            if (knownTypes == null)
            {
                knownTypes = new List<Type>();
                // Only types in this model assembly carrying DataContractAttribute directly are
                // included.
                var dataContractContainingTypes = typeof(CacheData).Assembly.GetTypes().Where(t => t.GetCustomAttributes(false).Any(attrib => attrib is DataContractAttribute));

                foreach (var type in dataContractContainingTypes)
                {
                    knownTypes.Add(type);
                    // List<T> of each type is also registered so that Data can hold a whole list,
                    // for example List<CommodityData>.
                    knownTypes.Add(typeof(List<>).MakeGenericType(new Type[] { type }));
                }
            }

            return knownTypes;
        }
    }
}
