namespace Microsoft.AppEx.Sports.SportsEnums
{
    /// <summary>
    /// League ids as the sports service and the configuration name them. The part before the
    /// first '_' names the league's Sport. The value is stored as a number in roaming data, so new
    /// members go at the end.
    /// </summary>
    public enum League
    {
        None,
        Unknown,
        Undefined,
        Generic,
        USNews,
        SportsEventsPage,
        AllSports,
        AllTennis,
        NFL_US,
        NBA_US,
        MLB_US,
        NHL_US,
        WNBA_US,
        MLS_US,
        NCAAF_US,
        NCAAA,
        NCAAM,
        NCAAW,
        Soccer_EnglandPremierLeague,
        Soccer_SpainLaLiga,
        Soccer_GermanyBundesliga,
        Soccer_ItalySerieA,
        Soccer_FranceLigue1,
        Soccer_UEFAChampionsLeague,
        AUS,
        KBO_KR,
        BGD_BD,
        Golf_PGA,
        Tennis_ATP,
        Tennis_WTA,
        F1,
        FOMC_F1,
        IndyCar,
        NASCAR,
        NHRA,
        FantasyBB,
        FantasyF1,
        FantasyHwFC,
        FantasyMLB,
        FantasyNBA,
        FantasyNFL,
        FantasyNHL,
        FantasyWFC
    }
}
