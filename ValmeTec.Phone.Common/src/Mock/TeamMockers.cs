/*
 * Holds a shared team index and an attribute whose generator yields a team name in one of three
 * forms. The full-name generator cycles through eight names in order and stores its slot in
 * TeamID.randomTeam, which the logo generator reads, so a logo made after a name uses that name's
 * slot. Short names cycle through sixteen entries, each name twice, and aliases are drawn at
 * random.
 */
using System;
using ValmeTec.Phone.Common.Models;

namespace ValmeTec.Phone.Common.Mock
{
    public static class TeamID
    {
        /// <summary>
        /// Written by the full-name generator and read by TeamLogoUrlAttribute.
        /// </summary>
        public static int randomTeam;
    }
    

    /// <summary>
    ///     Sets property value as a string that contains a team name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple=false, Inherited=true)]
    public sealed class TeamNameAttribute : Attribute, IMockableAttribute
    {
        public TeamNameType TeamNameType { get; set; }

        public TeamNameAttribute()
        {
            TeamNameType = TeamNameType.Full;
        }

        public TeamNameAttribute(TeamNameType type)
        {
            TeamNameType = type;
        }

        /// <summary>
        /// One shared Random, so draws continue a single sequence instead of reseeding per call.
        /// </summary>
        static Random random = new Random();
        static string[] shortNames = new string[] { "Grizzlies", "Grizzlies", "Warriors", "Warriors", "Thunder", "Thunder", "Spurs", "Spurs", "Bulls", "Bulls", "Heat", "Heat", "Knicks", "Knicks", "Pacers", "Pacers" } ;
        static string[] fullNames = new string[] { "Oklahoma City Thunder", "San Antonio Spurs", "Memphis Grizzlies", "Golden State Warriors", "Miami Heat", "Chicago Bulls", "Indiana Pacers", "New York Knicks" } ;
        static string[] alias = new string[] { "BOS", "LAL", "MIA", "BKN", "IND", "CHI", "HOU", "OKC", "SAS", "NY", "ATL", "DEN" } ;
        /// <summary>
        /// Static counters shared by every TeamNameAttribute, so the cycles continue across
        /// properties and models instead of restarting per instance.
        /// </summary>
        public static int opposingTeam = 0;
        public static int randomTeam = 0;
       
        public Func<object> GetGenerator()
        {
            switch (TeamNameType)
            {
                case TeamNameType.Full:
                    return () =>
                    {
                        // Post-increment: the first call returns and records slot 0, and the ninth
                        // call wraps to 8 % 8 = 0.
                        return fullNames[TeamID.randomTeam = randomTeam++ % 8];
                    };
                case TeamNameType.Short:
                    return () =>
                    {
                        // Each name appears twice in a row, so calls 0 and 1 both give the first
                        // entry and calls 2 and 3 the second.
                        return shortNames[opposingTeam++ % 16];
                    };
                case TeamNameType.Alias:
                    return () =>
                    {
                        return alias[random.Next(alias.Length - 1)];
                    };
                default:
                    return () =>
                    {
                        return string.Empty;
                    };
            }
        }
        }
}
