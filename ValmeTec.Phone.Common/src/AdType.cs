/*
 * Defines string identifiers for mobile ad formats as static, assignable fields, and gathers them
 * into SupportedTypes when the type initializes.
 */
namespace ValmeTec.Phone.Common
{
    using System.Collections.Generic;

    public class AdType
    {
        public AdType()
        {
        }

        public static string Mobile720Small = "mobile720small";
        public static string Mobile720Large = "mobile720large";
        public static string Mobile1080Small = "mobile1080small";
        public static string Mobile1080Large = "mobile1080large";
        public static string MobileVideo = "mobilevideo";

        /// <summary>
        /// Built from the field values at type initialization, so assigning a field later does not
        /// change this list.
        /// </summary>
        public static IList<string> SupportedTypes = new List<string>
            {
            Mobile720Small,
            Mobile720Large,
            Mobile1080Small,
            Mobile1080Large,
            MobileVideo
        };
    }
}
