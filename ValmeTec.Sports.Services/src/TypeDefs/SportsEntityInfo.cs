/*
 * Holds the id, league and kind of a sports entity, and a league subclass adds a display name and
 * a glyph as data contract members. The constructor that takes the league as a string maps names
 * that do not parse to League.Unknown instead of throwing.
 */
using System;
using Microsoft.AppEx.Sports.SportsEnums;
using ValmeTec.Sports.Services.Utilities;
using SportsSchemas = Microsoft.AppEx.Sports.Schemas;

namespace ValmeTec.Sports.Services.TypeDefs
{
    public class SportsEntityInfo : ISportsEntityInfo, SportsSchemas.IBaseSchema
    {
        public SportsEntityInfo()
        {
            EntityType = SportsEntityType.Unknown;
            EntityId = string.Empty;
            EntityLeague = League.Unknown;
        }
        public SportsEntityInfo(string entityId, string entityLeague, SportsEntityType entityType)
        {
            EntityId = entityId;
            League leagueEntity;
            // Enum.TryParse is case-sensitive here, so a name that differs only in case, an empty
            // string or null all fall to Unknown.
            if (Enum.TryParse(entityLeague, out leagueEntity))
            {
                EntityLeague = leagueEntity;
            }
            else
            {
                EntityLeague = League.Unknown;
            }
            EntityType = entityType;
        }

        public string EntityId { get; set; }

        public League EntityLeague { get; set; }

        public SportsEntityType EntityType { get; set; }
    }

    [System.Runtime.Serialization.DataContract]
    public class FavoriteLeagueInfo : SportsEntityInfo
    {
        /// <summary>
        /// The base constructor runs first, so a default instance has an empty id, an Unknown
        /// league and an Unknown type.
        /// </summary>
        public FavoriteLeagueInfo()
        {
            LeagueDisplayName = string.Empty;
            GlyphSource = null;
        }
        public FavoriteLeagueInfo(string leagueDisplayName, League leagueType, object glyphSource)
        {
            LeagueDisplayName = leagueDisplayName;
            GlyphSource = glyphSource;

            EntityLeague = leagueType;
            // The id is the name of the league's enum member, so at construction the id and the
            // league match.
            EntityId = leagueType.ToString();
            EntityType = SportsEntityType.League;
        }

        [System.Runtime.Serialization.DataMember]
        public string LeagueDisplayName { get; set; }

        [System.Runtime.Serialization.DataMember]
        public object GlyphSource { get; set; }
    }
}
