namespace ValmeTec.Phone.Common.Mock
{
    using System;
    using Common.Mock;

    /// <summary>
    /// Mocker static class.
    /// </summary>
    public static class Mocker
    {
        /// <summary>
        /// Used to Create mocked instances and populate the public properties of that instance
        /// with programmatically generated data based on	the current state of the mocking
        /// engine.
        /// </summary>
        /// <returns>A mocked <see cref="TModel" /> instance.</returns>
        public static TModel Create<TModel>() where TModel : class
        {
            // The cast cannot fail, because CreateByType instantiates exactly typeof(TModel).
            return (TModel)CreateByType(typeof(TModel));
        }

        /// <summary>
        /// Used to Create mocked instances and populate the public properties of that instance
        /// with programmatically generated data based on	the current state of the mocking
        /// engine.
        /// </summary>
        /// <param name="type">Type of the model to create.</param>
        /// <returns>A mocked <see cref="Object" /> instance.</returns>
        public static object CreateByType(Type type)
        {
            // The type needs a public parameterless constructor, or Activator.CreateInstance
            // throws MissingMethodException.
            var model = Activator.CreateInstance(type);
            Mock(model);
            return model;
        }

        /// <summary>
        /// Used to attach mocked data to an existing instance. All public properties
        /// in the instance that is passed in will be populated with generated data based
        /// on the current state of the mocking engine.
        /// </summary>
        /// <typeparam name="TModel">Type of the model to mock object.</typeparam>
        /// <param name="model">Model to mock object.</param>
        public static void Mock<TModel>(TModel model) where TModel : class
        {
            // Metadata is looked up from the runtime type, not TModel, so a derived instance
            // passed as its base type has its derived properties mocked too.
            MockByType(model);
        }

        /// <summary>
        /// Used to attach mocked data to an existing instance. All public properties
        /// in the instance that is passed in will be populated with generated data based
        /// on the current state of the mocking engine.
        /// </summary>
        /// <param name="model">Model to mock.</param>
        public static void MockByType(object model)
        {
            // Populate the object
            var typeMetadata = MockMetacache.Instance.GetOrCreate(model.GetType());
            // Metadata is built once per type and reused from the cache. A null model throws at
            // GetType before anything is populated.
            typeMetadata.MockAllProperties(model);
        }
    }
}
