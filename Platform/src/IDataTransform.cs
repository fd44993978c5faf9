namespace Platform
{
    using System;
    using Windows.Foundation;
#if WINDOWS_APP    
    using Windows.Foundation.Metadata;
#else
    using System.Runtime.InteropServices;
#endif

    /// <summary>
    /// Interface to implement a data transform.
    /// </summary>
    [Windows.Foundation.Metadata.GuidAttribute(0x149FBC5E, 0xE86C, 0x5DEB, 0x53, 0x1D, 0xD1, 0x67, 0x18, 0xFE, 0xD9, 0xDA)]
    public interface IDataTransform
    {
        /// <summary>
        /// Transforms the specified response data.
        /// </summary>
        /// <param name="data">The response data.</param>
        /// <returns>A transformed file.</returns>
        ResponseData TransformData(String data);
    }
}
