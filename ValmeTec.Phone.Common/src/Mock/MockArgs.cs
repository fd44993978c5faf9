/*
 * Options for generating mock data: attributes implementing IMockableAttribute supply a generator
 * delegate returning object, and the enums select image sizes, team name styles and game date
 * formats.
 */
namespace ValmeTec.Phone.Common.Mock
{
    using ValmeTec.Phone.Common;
    using ValmeTec.Phone.Common.Mock;
    using ValmeTec.Phone.Common.Settings;
    using ValmeTec.Phone.Common.Utils;

    using System;

    public interface IMockableAttribute { Func<object> GetGenerator(); }

    #region Image

    public enum ImageSize
    {
        Small,
        Medium,
        Large
    }

    #endregion

    #region Game

    public enum TeamNameType
    {
        Short,
        Full,
        Alias
    }

    public enum GameDateFormat
    {
        MonthAbbrFormat,
        ShortDateFormat,
        LongDateFormat,
        FullDateFormat,
        ShortTimeFormat
    }

    #endregion
}
