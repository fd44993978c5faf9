namespace Platform
{
    /// <summary>
    /// Handler to support query service success.
    /// </summary>
    /// <param name="response">The result of a query service request.</param>
    public delegate void QueryServiceSuccessHandler(ResponseData response,string abc);
}
