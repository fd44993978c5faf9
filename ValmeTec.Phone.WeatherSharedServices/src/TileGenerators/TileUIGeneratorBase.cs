/*
 * Defines what SingleTileGenerator calls on each tile renderer: it takes tile data and returns a
 * UI element and image bytes, and for the lock screen also an image source plus front and back
 * sizes. The defaults return a null stream and zero sizes, so a renderer that keeps them cannot
 * produce a lock screen image. Layout settings are read from WeatherConfigurationCache, with fixed
 * fallbacks.
 */
using System;
using System.Windows;
using System.Windows.Resources;
using System.IO;

namespace ValmeTec.Phone.WeatherSharedServices.TileGenerators
{
    public abstract class TileUIGeneratorBase
    {
        protected const string SEGOE_WP_LIGHT = "Segoe WP Light";
        protected const string SEGOE_WP_SEMILIGHT = "Segoe WP SemiLight";
        protected const string SEGOE_WP_NORMAL = "Segoe WP";
        protected const string SEGOE_WP_SEMIBOLD = "Segoe WP SemiBold";
        protected const string SEGOE_WP_BOLD = "Segoe WP Bold";

        public abstract void SetTileData(Object tileData);
        public abstract UIElement GetUIElement();

        public abstract void SetImageBytes(byte[] imageBytes);
        public abstract Byte[] GetImageBytes();
        
        public virtual MemoryStream GetImageSource()
        {
            return null;
        }

        public virtual Size GetFrontSize()
        {
            return new Size(0, 0);
        }
        
        public virtual Size GetBackSize()
        {
            return new Size(0, 0);
        }

        public FlowDirection GetFlowDirection()
        {
            string flowDirectionString;
            // A missing setting means left-to-right; any stored string other than exactly
            // "LeftToRight" gives right-to-left.
            if (!WeatherConfigurationCache.Instance.TryGet<string>("FlowDirection", out flowDirectionString))
                flowDirectionString = FlowDirection.LeftToRight.ToString();

            if (flowDirectionString.Equals(FlowDirection.LeftToRight.ToString()))
            {
                return FlowDirection.LeftToRight;
            }
            else
            {
                return FlowDirection.RightToLeft;
            }
        }

        public int GetScaleFactor()
        {
            int scale;
            // Falls back to 100 when the cache holds no scale factor.
            if (!WeatherConfigurationCache.Instance.TryGet<int>("AppCurrentHostContentScaleFactor", out scale))
                scale = 100;
            
            return scale;
        }

        protected virtual double FrontImageOpacity
        {
            get
            {
                return 1.0;
            }
        }

        protected virtual double BackImageOpacity
        {
            get
            {
                return 0.5;
            }
        }
    }
}
