/*
 * A set of public fields with no behaviour, passed to tile generation as untyped tile data;
 * strings and ImageBytes start null, numbers start at zero and the flag starts false.
 */
using System;

namespace ValmeTec.Phone.WeatherSharedServices
{
    public class WeatherAppTileData
    {
        public String LocationName;
        public String WeatherCondition;
        public String BackgroundImageURL; 
        public String Temperature; 
        public String TodayHi;
        public String TodayLo;
        public String Unit;
        public byte[] ImageBytes;

        public String ImageUrlSmall;
        public String ImageUrlMedium;
        public String ImageUrlLarge;
        public String ImageUrlLock;

        public bool isHiLoAvailable;
        public int alertCount;
    }
}
