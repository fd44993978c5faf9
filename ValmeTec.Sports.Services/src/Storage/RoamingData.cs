/*
 * Keeps the user's league list in the MyLeagues roaming collection as plain strings and converts
 * them to League values on the way out. Reads seed the collection from the configured default
 * leagues when it is missing or empty, so the getters and IsUserLeague all go through that
 * seeding. Add and remove helpers parse names first and then store or delete the League's ToString
 * text. ReorderLeagueNames removes every stored name and appends them again, relying on the
 * collection keeping insertion order.
 */
using ValmeTec.Sports.Services.TypeDefs;
using ValmeTec.Sports.Services.Utilities;
using System.Collections.Generic;
using Microsoft.AppEx.Sports.SportsEnums;
using System;
using System.Linq;

namespace ValmeTec.Sports.Services.Storage
{
    public static class RoamingData
    {
        public static IList<object> GetUserLeagueNames()
        {
            IList<object> leagues;
            // TryReadCollection always sets leagues to a list, even when it returns false, so the
            // seeding loop below can add to it.
            if(RoamingDataManager.Instance.TryReadCollection(SportsEntityCollectionType.MyLeagues.ToString(), out leagues) && leagues != null && leagues.Count > 0)
            {
                return leagues;
            }

            var defaultLeagues = SportsConfigurationManager.GetDefaultLeagueNames();
            foreach (var league in defaultLeagues)
            {
                // The add fails for names already stored or not of type string; only names that
                // were actually stored are returned.
                if (RoamingDataManager.Instance.TryAddToCollection(SportsEntityCollectionType.MyLeagues.ToString(), league))
                {
                    leagues.Add(league);
                }
            }

            return leagues;
        }

        public static void ReorderLeagueNames(IList<object> leagueOrder)
        {
            var leagues = GetUserLeagueNames();
            IDictionary<object, string> modifiedLeagues = new Dictionary<object, string>();

            // validate leagues
            if(leagueOrder.Count != leagues.Count || !leagueOrder.All(league => leagues.Contains(league)))
            {
                // Any mismatch returns before anything is removed, leaving the stored list as it
                // was.
                return;
            }

            // remove leagues

            foreach (var league in leagues)
            {
                // A name is recorded here only after its removal succeeds. A failed removal adds
                // the names removed so far back and ends the method.
                if (RoamingDataManager.Instance.TryRemoveFromCollection(SportsEntityCollectionType.MyLeagues.ToString(), league))
                {
                    modifiedLeagues.Add(league, league.ToString());
                }
                else
                {
                    // Rollback appends the removed names at the end, so the stored order can
                    // differ from the order before the call.
                    foreach (var removed in leagues)
                    {
                        if (modifiedLeagues.ContainsKey(removed))
                        {
                            RoamingDataManager.Instance.TryAddToCollection(SportsEntityCollectionType.MyLeagues.ToString(), removed);
                        }
                    }
                    return;
                }
            }

            // re-add leagues
            League outType;
            // Each successful add appends to the stored string, so the final order follows
            // leagueOrder; entries that don't parse as a League are skipped and not re-added.
            foreach (var league in leagueOrder)
            {
                if (!League.TryParse(league.ToString(), out outType))
                    continue;
                
                if (modifiedLeagues.ContainsKey(league))
                {
                    if (RoamingDataManager.Instance.TryAddToCollection(SportsEntityCollectionType.MyLeagues.ToString(), league))
                    {
                        modifiedLeagues.Remove(league);
                    }
                }
            }
        }

        public static IList<League> GetUserLeagues()
        {
            IList<League> outLeagues = new List<League>();

            IList<object> leagues = GetUserLeagueNames();
            League leagueTempOut;

            // Each entry is cast to string, matching the string element type registered for
            // MyLeagues; names that don't parse are dropped.
            foreach(string league in leagues)
            {
                if(League.TryParse(league, out leagueTempOut))
                {
                    outLeagues.Add(leagueTempOut);
                }
            }

            return outLeagues;
        }

        public static bool IsUserLeague(string LeagueName)
        {
            League outLeague;
            if (!League.TryParse(LeagueName, out outLeague))
                return false;

            var leagues = RoamingData.GetUserLeagues();

            // Compares parsed League values rather than raw strings, so any text that parses to
            // the same League matches.
            return leagues.Contains(outLeague);
        }

        public static IList<League> GetMarketLeagues()
        {
            IList<League> outLeagues = new List<League>();

            // Reads the configured defaults directly, without reading or seeding the stored
            // collection.
            IList<object> leagues = SportsConfigurationManager.GetDefaultLeagueNames();
            League leagueTempOut;

            foreach (string league in leagues)
            {
                if (League.TryParse(league, out leagueTempOut))
                {
                    outLeagues.Add(leagueTempOut);
                }
            }

            return outLeagues;
        }

        public static bool AddUserLeague(League leagueType)
        {
            // Stores the League's ToString text; false means it was already present or serializing
            // or saving failed.
            if (!RoamingDataManager.Instance.TryAddToCollection(SportsEntityCollectionType.MyLeagues.ToString(), leagueType.ToString()))
            {
                return false;
            }
            return true;
        }

        public static bool AddUserLeagueName(string leagueName)
        {
            League outType;
            if (!League.TryParse(leagueName, out outType))
                return false;

            // Parsing and then reformatting through AddUserLeague stores the League's own name
            // rather than the caller's text.
            return AddUserLeague(outType);
        }

        public static bool RemoveUserLeague(League leagueType)
        {
            // Returns false when the collection is absent, the name is not stored, or
            // serialization fails.
            if (!RoamingDataManager.Instance.TryRemoveFromCollection(SportsEntityCollectionType.MyLeagues.ToString(), leagueType.ToString()))
            {
                return false;
            }
            return true;
        }

        public static bool RemoveUserLeagueName(string leagueName)
        {
            League outType;
            if (!League.TryParse(leagueName, out outType))
                return false;

            return RemoveUserLeague(outType);
        }
    }
}
