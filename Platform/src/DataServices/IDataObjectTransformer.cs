namespace Platform.DataServices
{
    using Platform;
    using Windows.Foundation;
#if WINDOWS_APP    
    using Windows.Foundation.Metadata;
#else
#endif

    /// <summary>
    /// Sync interface to implement a data transform.
    /// </summary>
    public interface IDataObjectTransformer : IDataTransform
    {
        /// <summary>
        /// Transforms the specified data.
        /// </summary>
        /// <param name="data">The transformable data.</param>
        /// <returns>The response data resulting from the transform.</returns>
        ResponseData Transform(TransformerData data);
    }
}
