namespace ValmeTec.Phone.Common.Mock
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Cache of the mocking metadata of types.
    /// </summary>
    internal class MockMetacache
    {
        /// <summary>
        /// The lazily created single instance.
        /// </summary>
        private static Lazy<MockMetacache> instance = new Lazy<MockMetacache>(() => new MockMetacache());

        /// <summary>
        /// Initializes a new instance of the <see cref="MockMetacache" /> class.
        /// </summary>
        private MockMetacache()
        {
            // A plain Dictionary with no locking: Lazy guards only creation of the instance, so
            // GetOrCreate must not run on several threads at once.
            Cache = new Dictionary<Type, TypeMockingMetadata>();
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static MockMetacache Instance
        {
            get { return instance.Value; }
        }

        /// <summary>
        /// Gets the cache.
        /// </summary>
        /// <value>The cache.</value>
        public Dictionary<Type, TypeMockingMetadata> Cache { get; private set; }

        /// <summary>
        /// Place all the metainformation for the passed type into the cache.
        /// </summary>
        /// <param name="type">Creat information on this type.</param>
        /// <returns>The type metadata.</returns>
        public TypeMockingMetadata GetOrCreate(Type type)
        {
            if (!Cache.ContainsKey(type))
            {
                // A TypeMockingMetadata is constructed once per type; later calls for that type
                // return this same object.
                Cache.Add(type, new TypeMockingMetadata(type));
            }

            return Cache[type];
        }
    }
}
