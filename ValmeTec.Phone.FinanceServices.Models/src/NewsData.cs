/*
 * Holds one news item as a plain property bag (headline, snippet, date, tags and an image path)
 * with no logic and no serialization attributes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Resources;

namespace ValmeTec.Phone.FinanceServices.Models
{
    public class NewsData
    {
        public String NewsHeadline { get; set; }
        public String NewsSnippet { get; set; }
        public DateTime NewsDate { get; set; }
        public String Tags { get; set; }
        public String ImageFilepath { get; set; }

    }
}
