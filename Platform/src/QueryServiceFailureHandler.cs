namespace Platform
{
    using Platform;

    /// <summary>
    /// Handler to support on failed query service requests.
    /// </summary>
    /// <param name="exceptionCode">The resulting exception code.</param>
    public delegate void QueryServiceFailureHandler(PlatformExceptionCode exceptionCode);
}
