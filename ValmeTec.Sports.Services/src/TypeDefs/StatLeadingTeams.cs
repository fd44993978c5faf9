namespace ValmeTec.Sports.Services.TypeDefs
{
    using ValmeTec.Sports.Services.Utilities;
    using Microsoft.AppEx.Sports.SportsEnums;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Model for leading teams by stat used to build the froyo and table views.
    /// </summary>
    public sealed class StatLeadingTeams
    {
        /// <summary>
        /// Initializes a new instance of the StatLeadingTeams class.
        /// </summary>
        public StatLeadingTeams()
        {
            // Teams starts as null rather than an empty list, so callers must check it before use.
            this.StatCategory = string.Empty;
            this.StatTitle = string.Empty;
            this.StatUnit = string.Empty;
            this.StatType = string.Empty;
            this.Teams = null;
        }

        /// <summary>
        /// gets or sets stat category for the leading entity, e.g. batting
        /// </summary>
        public string StatCategory { get; set; }

        /// <summary>
        /// gets or sets stat title for leading entities, e.g. batting average for baseball, touchdowns for NFL
        /// </summary>
        public string StatTitle { get; set; }

        /// <summary>
        /// gets or sets stat unit of the team's stat to display i.e. the team has homeruns, cracks the ball, etc
        /// </summary>
        public string StatUnit { get; set; }

        /// <summary>
        /// gets or sets stat type i.e. ("team" or "player")
        /// </summary>
        public string StatType { get; set; }

        /// <summary>
        /// gets or sets teams 'models' associated with this leading stat
        /// </summary>
        public IList<object> Teams { get; set; }
    }

    /// <summary>
    /// Wrapper class for the dynamic data pulled from a dictionary. Can be used as the
    /// Teams member of the StaLeadingTeam class.
    /// </summary>
    internal sealed class LeadingTeamInfo
    {
        public LeadingTeamInfo()
        {
            this.LocalId = string.Empty;
            this.City = string.Empty;
            this.Name = string.Empty;
            this.StatValue = string.Empty;
            this.RankInCatagory = string.Empty;
            // The empty constructor still creates an Image, so bindings to ImgData never meet
            // null.
            this.ImgData = new Image();
        }

        /// <param name="league">league enum</param>
        /// <param name="properties">properties dictionary</param>
        /// <param name="statName">statName</param>
        public LeadingTeamInfo(League league, Dictionary<string, string> properties, string statName)
        {
            this.LocalId = SportsHelperFunctions.GetUISafeValue(properties, "local-id");

            this.ImgData = new Image();
            // The image always uses the large team image for the feed's local id; a missing id
            // gives an empty id to the URL builder.
            this.ImgData.SrcUrl = ImageUrlConstructor.GetImageUrl(league, ImageType.Team, "Large", this.LocalId);
            this.ImgData.FallBackUrl = "/images/canned/team-medium.png";

            this.RankInCatagory = SportsHelperFunctions.GetUISafeValue(properties, "rank");

            string formattedStat = string.Empty;
            this.StatValue = string.Empty;
            // The result of TryFormatStat is ignored; the out value is used whether formatting
            // succeeded or not.
            DataDecorators.TryFormatStat(league, statName, SportsHelperFunctions.GetUISafeValue(properties, "stat"), out formattedStat);
            // Goal differential always gets a plus sign, even when the formatted value is negative
            // or empty, which can give "+-2" or "+".
            if (statName.Equals("goals-differential", StringComparison.OrdinalIgnoreCase))
            {
                this.StatValue = "+" + formattedStat;
            }
            else
            {
                this.StatValue = formattedStat;
            }

            // Runs after the plus sign is added, so "+1234" fails the int parse and stays
            // ungrouped.
            this.StatValue = SportsHelperFunctions.NormalizeStatValue(this.StatValue);
            this.Name = SportsHelperFunctions.GetUISafeValue(properties, "team-name");
            this.City = SportsHelperFunctions.GetUISafeValue(properties, "team-city");
        }

        /// <summary>
        /// Gets or sets local id.
        /// </summary>
        public string LocalId { get; set; }
        /// <summary>
        /// Gets or sets image data.
        /// </summary>
        public Image ImgData { get; set; }
        /// <summary>
        /// Gets or sets city name.
        /// </summary>
        public string City { get; set; }
        /// <summary>
        /// Gets or sets team name.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Gets or sets stat value.
        /// </summary>
        public string StatValue { get; set; }
        /// <summary>
        /// Gets or sets rank in catagory.
        /// </summary>
        public string RankInCatagory { get; set; }
    }

    /// <summary>
    /// Wrapper class for the dynamic data pulled from a dictionary. Can be used as the
    /// Teams member of the StatLeadingTeam class.
    /// </summary>
    internal sealed class LeadingPlayerInfo
    {
        public LeadingPlayerInfo()
        {
            this.LocalId = string.Empty;
            this.LastName = string.Empty;
            this.FirstName = string.Empty;
            this.City = string.Empty;
            this.TeamName = string.Empty;
            this.StatValue = string.Empty;
            this.RankInCatagory = string.Empty;
            this.ImgData = new Image();
        }

        /// <param name="league">league</param>
        /// <param name="properties">properties dictionary</param>
        /// <param name="statName">stat name</param>
        public LeadingPlayerInfo(League league, Dictionary<string, string> properties, string statName)
        {
            // racing sends "id" for the local id
            if (League.FOMC_F1.Equals(league))
            {
                // FOMC_F1 sends the id under "id"; all other leagues use "local-id".
                this.LocalId = SportsHelperFunctions.GetUISafeValue(properties, "id");
            }
            else
            {
                this.LocalId = SportsHelperFunctions.GetUISafeValue(properties, "local-id");
            }

            this.ImgData = new Image(league, ImageType.Player, "Medium", this.LocalId);
            this.FirstName = SportsHelperFunctions.GetUISafeValue(properties, "first-name");
            this.LastName = SportsHelperFunctions.GetUISafeValue(properties, "last-name");
            this.RankInCatagory = SportsHelperFunctions.GetUISafeValue(properties, "ranking");
            this.StatValue = SportsHelperFunctions.GetUISafeValue(properties, "stat");
            string normalized = string.Empty;
            // The formatted value replaces the raw stat whether or not formatting succeeded.
            DataDecorators.TryFormatStat(league, statName, this.StatValue, out normalized);
            this.StatValue = normalized;

            this.TeamName = SportsHelperFunctions.GetUISafeValue(properties, "team-name");
            this.City = SportsHelperFunctions.GetUISafeValue(properties, "city");
        }

        /// <summary>
        /// Gets or sets local id.
        /// </summary>
        public string LocalId { get; set; }
        /// <summary>
        /// Gets or sets image data.
        /// </summary>
        public Image ImgData { get; set; }
        /// <summary>
        /// Gets or sets last name.
        /// </summary>
        public string LastName { get; set; }
        /// <summary>
        /// Gets or sets first name.
        /// </summary>
        public string FirstName { get; set; }
        /// <summary>
        /// Gets or sets city name.
        /// </summary>
        public string City { get; set; }
        /// <summary>
        /// Gets or sets team name.
        /// </summary>
        public string TeamName { get; set; }
        /// <summary>
        /// Gets or sets stat value.
        /// </summary>
        public string StatValue { get; set; }
        /// <summary>
        /// Gets or sets rank in catagory.
        /// </summary>
        public string RankInCatagory { get; set; }
    }
}
