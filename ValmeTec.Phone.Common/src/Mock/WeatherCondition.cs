/*
 * Attribute whose generator returns a weather description picked at random from a fixed table of
 * condition phrases on every call. It holds no per-instance settings, so every property it marks
 * draws from the same table and the same shared Random.
 */
using System;

namespace ValmeTec.Phone.Common.Mock
{
    /// <summary>
    ///     Sets property value as a string that contains a weather condition.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class WeatherCondition : Attribute, IMockableAttribute
    {
        /// <summary>
        /// One Random for the whole type, so consecutive draws come from a single sequence rather
        /// than fresh seeds.
        /// </summary>
        static Random random = new Random();
        /// <summary>
        /// The index range is taken from Length on each call, so entries can be added or removed
        /// without touching the generator.
        /// </summary>
        static string[] weatherConditions = new string[] 
        {
            "PM Cloudy","PM Ice/Snow","PM Rain","PM Snow","AM T-storms","Blizzard","Blowing Snow","Clear","Cloudy","Cloudy/PM Sun",
            "Cloudy/Windy","Drizzle","Duststorms","Fair","Flurries","Fog","Freezing","Freezing Drizzle","Freezing Rain","Hazy Sunshine",
            "Hot and Humid","Ice/Snow","Isolated T-storms","Light Showers","AM Fog/PM Sun","AM Fog/Cloudy","AM Ice/Snow","AM Rain","AM Snow","Mostly Cloudy",
            "Mostly Sunny","Partly Cloudy","PM T-storms","Rain","Rain turning to Snow","Rain/Snow","Rain/Windy","Scattered Flurries","Scattered T-storms","Showers",
            "Showers/Clear","Sleet","Smoke","Snow","Snow Showers","Snow Showers/Sun","Snow turning to Rain","Snow/Windy","Sunny/Clear","Sunny/Windy",
            "Thunderstorms","Windy","Mostly clear","Blowing dust","Haze","Heavy drizzle","Heavy rain","Heavy snow","Ice pellets","Light drizzle",
            "Light fog","Light rain","Patchy fog","Rain showers","Drifting snow","Freezing fog","Hail","Heavy T-storms","Light hail",
            "Severe duststorm","Squalls","Blowing sand","Drifting sand","Duststorm","Light freezing drizzle","Light freezing rain","Light rain & snow",
            "Light rain & snow shower","Light rain shower","Light snow shower","Rain & snow shower","Rain & snow" };

        public Func<object> GetGenerator()
        {
            return () =>
                {
                    // A new index is drawn per call, so repeated mocking of one property gives
                    // varied values.
                    return weatherConditions[random.Next(weatherConditions.Length - 1)];
                };
        }
    }
}
