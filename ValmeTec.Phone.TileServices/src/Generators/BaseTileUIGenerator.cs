/*
 * Defines the shared contract for tile renderers. Each subclass turns a TileData into a UIElement
 * through two entry points: a general one that takes an optional type string, and a single-tile
 * one. Subclasses may also override the front and back image opacities, which default to 0.7 and
 * 0.5.
 */
using ValmeTec.Phone.TileServices;
using System.Windows;
using System.Windows.Controls;

namespace ValmeTec.Phone.TileServices.Generators
{
    public abstract class BaseTileUIGenerator
    {
        protected const string SEGOE_WP_LIGHT = "Segoe WP Light";
        protected const string SEGOE_WP_SEMILIGHT = "Segoe WP SemiLight";
        protected const string SEGOE_WP_NORMAL = "Segoe WP";
        protected const string SEGOE_WP_SEMIBOLD = "Segoe WP SemiBold";
        protected const string SEGOE_WP_BOLD = "Segoe WP Bold";
        /// <summary>
        /// The resultantType default applies only when the call goes through a BaseTileUIGenerator
        /// reference.
        /// </summary>
        public abstract UIElement CreateTileUIElement(TileData tileData, string resultantType = null);
        public abstract UIElement CreateTileUIElementForSingleTile(TileData tileData);
        public virtual double FrontImageOpacity
        {
            get
            {
                return 0.7;
            }
        }
        public virtual double BackImageOpacity
        {
            get
            {
                return 0.5;
            }
        }
    }
}
