/*
 * Log puts the current local time, in long-time format, and a colon in front of each message and
 * passes the result to WriteToFile; OnException receives a caller-chosen label with the exception.
 */
using System;
using System.IO.IsolatedStorage;

namespace ValmeTec.Phone.WeatherSharedServices
{
    public class BackgroundLogger
    {
        
        public static void OnException(
                    string  type, 
                    Exception e
        ) {
        
        }
        
        public static void Log(string text)
        {
        
            text = DateTime.Now.ToLongTimeString() + ":" + text;
            WriteToFile(text);
        
        }
        
        private static void WriteToFile(string text)
        {
        
        }
    
    }
    
}
