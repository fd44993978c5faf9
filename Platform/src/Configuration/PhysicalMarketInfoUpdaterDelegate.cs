namespace Platform.Configuration
{
    using Platform.Globalization;

    /// <summary>
    /// Delegate to provide a seam over the service from which we get the physical market info.
    /// </summary>
    /// <returns>The PhysicalMarketInfo</returns>
   public delegate MarketInfo PhysicalMarketInfoUpdaterDelegate(MarketInfo physicalMarketInfo);
}
