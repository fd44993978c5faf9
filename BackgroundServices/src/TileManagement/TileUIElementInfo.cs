/*
 * One tile image: the element to render, which is cleared once written to disk; the TTL after
 * which the image is dropped; and its file name.
 */
using System;
using System.Windows;

namespace BackgroundServices.TileManagement
{
    public class TileUIElementInfo
    {
        public UIElement UIElement { get; set; }
        public DateTime TTL { get; set; }
        public string ImageFileName { get; set; }
    }
}
