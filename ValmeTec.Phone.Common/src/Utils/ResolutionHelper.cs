namespace ValmeTec.Phone.Common.Utils
{
    using System.Windows;

    /// <summary>
    /// A class for Resolution helper
    /// </summary>
    public static class ResolutionHelper
    {
        /// <summary>
        /// Gets a value indicating whether is WVGA or not.
        /// </summary>
        /// <value>
        /// A value indicating whether is WVGA or not.
        /// </value>
        private static bool IsWvga
        {
            get
            {
                // ScaleFactor is a percentage of the 480x800 base: 100 is WVGA, 160 is WXGA at
                // 768x1280, and 150 is 720p.
                return Application.Current.Host.Content.ScaleFactor == 100;
            }
        }

        /// <summary>
        /// Gets a value indicating whether is WXGA or not.
        /// </summary>
        /// <value>
        /// A value indicating whether is WXGA or not.
        /// </value>
        private static bool IsWxga
        {
            get
            {
                return Application.Current.Host.Content.ScaleFactor == 160;
            }
        }

        /// <summary>
        /// Gets a value indicating whether is HD720p or not.
        /// </summary>
        /// <value>
        /// A value indicating whether  is HD720p or not.
        /// </value>
        private static bool Is720p
        {
            get
            {
                return Application.Current.Host.Content.ScaleFactor == 150;
            }
        }

        /// <summary>
        /// Gets the resolution for the current device.
        /// </summary>
        /// <value>
        /// The current device resolution.
        /// </value>
        public static Resolutions CurrentResolution
        {
            get
            {
                // The three factors are distinct, so order does not matter. Any other factor gives
                // Unknown.
                if (IsWvga)
                {
                    return Resolutions.WVGA;
                }

                if (IsWxga)
                {
                    return Resolutions.WXGA;
                }

                if (Is720p)
                {
                    return Resolutions.HD720p;
                }
                else
                {
                    return Resolutions.Unknown;
                }
            }
        }
    }
}
