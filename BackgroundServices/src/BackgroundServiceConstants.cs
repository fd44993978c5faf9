/*
 * Fixed setting-name strings; as `const` fields they are compiled into each place that references
 * them.
 */
namespace BackgroundServices
{
    public static class BackgroundServiceConstants
    {
        public const string LiveTileUrlSettingName = "AGENT-LIVETILEURL";
        public const string AppTileSettingName = "AGENT-APPTTILE";
        public const string DisableAgentSettingName = "AGENT-DISABED";
        public const string AgentMarketSettingName = "AGENT-MARKET";
    }
}
