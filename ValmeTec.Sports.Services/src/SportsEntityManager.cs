using System;
using System.Collections.Generic;
using System.Linq;
using ValmeTec.Sports.Services.TypeDefs;
using ValmeTec.Sports.Services.Storage;

namespace ValmeTec.Sports.Services
{
    /// <summary>
    /// Sports entity manager class to handle the user's roaming collections of sports entities (leagues, teams, players)
    /// </summary>
    public sealed class SportsEntityManager
    {
        #region Entity collections API (entity as in leagues, teams, players)

        /// <summary>
        /// Try adding the given entity to the given collection (league, teams, players).
        /// </summary>
        /// <param name="entityCollectionName">entity collection name (as in leagues, teams, players etc)</param>
        /// <param name="leagueName">league name to which this entity belongs to</param>
        /// <param name="entityId">id of the entity to add (as in teamId, playerId)</param>
        /// <param name="isSuccess">isSuccess returns true if add to roaming collection was success, otherwise false</param>
        /// <returns>true if successful, otherwise false</returns>
        public static bool TryAddToCollection(string entityCollectionName, string leagueName, string entityId, out bool isSuccess)
        {
            // An unrecognised collection name never reaches roaming storage and reports failure.
            object entityObj = null;
			var entityCollectionType = GetSportsEntityTypeFromEntityCollectionType(entityCollectionName);
            if (entityCollectionType == SportsEntityType.Unknown)
            {
                isSuccess = false;
                return false;
            }
            else if (entityCollectionType == SportsEntityType.League)
            {
                // Leagues are stored as bare id strings, while teams and players are wrapped with
                // their league, so the same id in two leagues stays distinct.
                entityObj = entityId;
            }
            else
            {
                // The roaming store matches entries by this wrapper, so add, remove and existence
                // checks must build it from the same id, league and type.
                entityObj = new SportsEntityInfo(entityId, leagueName, entityCollectionType);
            }
			
			// A false from the store is reported as a failed add, and isSuccess always mirrors the
			// return value.
			if (RoamingDataManager.Instance.TryAddToCollection(entityCollectionName, entityObj))
            {
                isSuccess = true;
                return true;
            }
            
            isSuccess = false;
            return false;
        }
        
        /// <summary>
        /// Try removing the given entity from the given collection (league, teams, players).
        /// </summary>
        /// <param name="entityCollectionName">entity collection name (as in leagues, teams, players etc)</param>
        /// <param name="leagueName">league name to which this entity belongs to</param>
        /// <param name="entityId">id of the entity to add (as in teamId, playerId)</param>
        /// <param name="isSuccess">isSuccess returns true if remove fromroaming collection was success, otherwise false</param>
        /// <returns>true if successful, otherwise false</returns>
        public static bool TryRemoveFromCollection(string entityCollectionName, string leagueName, string entityId, out bool isSuccess)
        {
            object entityObj = null;
			var entityCollectionType = GetSportsEntityTypeFromEntityCollectionType(entityCollectionName);
            if (entityCollectionType == SportsEntityType.Unknown)
            {
                isSuccess = false;
                return false;
            }
            else if (entityCollectionType == SportsEntityType.League)
            {
                // Only the league branch reads the collection first, because teams and players
                // have no minimum count.
                IList<object> currLeagues;
                var result = RoamingDataManager.Instance.TryReadCollection(entityCollectionName, out currLeagues);
                // The last followed league can never be removed; a failed read, a null list or a
                // count of one or less all reject the removal.
                if (result == false || currLeagues == null || currLeagues.Count <= 1)
                {
                    isSuccess = false;
                    return false;                    
                }
                entityObj = entityId;
            }
            else
            {
                entityObj = new SportsEntityInfo(entityId, leagueName, entityCollectionType);
            }

            if (RoamingDataManager.Instance.TryRemoveFromCollection(entityCollectionName, entityObj))
            {
                isSuccess = true;
                return true;
            }

            isSuccess = false;
            return false;
        }
        
        /// <summary>
        /// Check whether the given entity exists in the given collection (league, teams, players).
        /// </summary>
        /// <param name="entityCollectionName">entity collection name (as in leagues, teams, players etc)</param>
        /// <param name="leagueName">league name to which this entity belongs to</param>
        /// <param name="entityId">id of the entity to check (as in teamId, playerId)</param>
        /// <param name="doesEntityExist">doesEntityExist returns true if the roaming entity exists, otherwise false.</param>
        /// <returns>true if the entity exists, otherwise false</returns>
        public static bool TryCheckEntityExistsInCollection(string entityCollectionName, string leagueName, string entityId, out bool doesEntityExist)
        {
            object entityObj = null;
			var entityCollectionType = GetSportsEntityTypeFromEntityCollectionType(entityCollectionName);
            if (entityCollectionType == SportsEntityType.Unknown)
            {
                doesEntityExist = false;
                return false;
            }
            else if (entityCollectionType == SportsEntityType.League)
            {
                entityObj = entityId;
            }
            else
            {
                entityObj = new SportsEntityInfo(entityId, leagueName, entityCollectionType);
            }

            bool result = false;
            // The store's success flag and the existence result are separate; when the lookup
            // itself fails the entity is reported as absent.
            if (RoamingDataManager.Instance.TryCheckEntityExistsInCollection(entityCollectionName, entityObj, out result))
            {
                doesEntityExist = result;
                // The return value is the existence result, not whether the lookup succeeded.
                return doesEntityExist;
            }

            doesEntityExist = false;
            return false;
        }

        /// <summary>
        /// Maps a collection name such as "MyTeams" to its entity type; names that do not parse,
        /// "none" included, give Unknown.
        /// </summary>
        private static SportsEntityType GetSportsEntityTypeFromEntityCollectionType(string entityCollectionName)
        {
            var entityType = SportsEntityType.Unknown;
			var collectionType = SportsEntityCollectionType.none;
            // Enum.TryParse is case-sensitive here, so "myteams" does not match and yields
            // Unknown.
            if (!Enum.TryParse(entityCollectionName, out collectionType)) return entityType;

            switch (collectionType)
            {
                case SportsEntityCollectionType.MyLeagues:
                    entityType = SportsEntityType.League;
                    break;
                case SportsEntityCollectionType.MyTeams:
                    entityType = SportsEntityType.Team;
                    break;
                case SportsEntityCollectionType.MyPlayers:
                    entityType = SportsEntityType.Player;
                    break;                        
            }

            return entityType;
        }

        /// <summary>
        /// The inverse mapping: "Team" gives "MyTeams", and any unparsed or unmapped name gives
        /// "none" rather than null.
        /// </summary>
        public static string GetSportsEntityCollectionNameFromEntityName(string entityName)
        {
			var entityCollectionType = SportsEntityCollectionType.none;
            var sportsEntityType = SportsEntityType.Unknown;

            if (!Enum.TryParse(entityName, out sportsEntityType)) return entityCollectionType.ToString();

            switch (sportsEntityType)
            {
                case SportsEntityType.League:
                    entityCollectionType = SportsEntityCollectionType.MyLeagues;
                    break;
                case SportsEntityType.Team:
                    entityCollectionType = SportsEntityCollectionType.MyTeams;
                    break;
                case SportsEntityType.Player:
                    entityCollectionType = SportsEntityCollectionType.MyPlayers;
                    break;
            }

            return entityCollectionType.ToString();
        }

    #endregion
    }
}
