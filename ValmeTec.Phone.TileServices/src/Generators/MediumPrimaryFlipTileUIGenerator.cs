/*
 * Renders the medium 336 by 336 tile: a single left-aligned column holding the name, the arrow
 * with the change, the percentage and the date, on a solid color background. CreaateUI does the
 * building and reads its inputs from the name and tileData fields. The two public entry points set
 * those fields first, then run CreaateUI: one marshals it to the dispatcher and blocks, the other
 * calls it on the current thread.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ValmeTec.Phone.TileServices.Generators
{
    class MediumPrimaryFlipTileUIGenerator : BaseTileUIGenerator
    {
        const int TILE_HEIGHT = 336;
        const int TILE_WIDTH = 336;
        /// <summary>
        /// This field persists across calls. Either a constructor or CreateTileUIElement sets it,
        /// and CreaateUI may fill it in from the tile data.
        /// </summary>
        string name;
        /// <summary>
        /// This must be assigned before CreaateUI runs, because every text in the tile reads from
        /// it.
        /// </summary>
        TileData tileData;
        public MediumPrimaryFlipTileUIGenerator()
        {
        }

        public MediumPrimaryFlipTileUIGenerator(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Creates UI objects, so it must run on the dispatcher thread. Any exception inside the
        /// try makes it return null.
        /// </summary>
        public Grid CreaateUI()
        {
            Grid grid = null;
            try
            {
                var border = new Border();
                border.Measure(new Size(TILE_WIDTH, TILE_HEIGHT));
                border.Arrange(new Rect(0, 0, TILE_WIDTH, TILE_HEIGHT));
                border.UpdateLayout();

                grid = new Grid();
                grid.Width = TILE_WIDTH;
                grid.Height = TILE_HEIGHT;

                StackPanel stp1 = new StackPanel()
                {
                    Margin = new Thickness(17, 5, 10, 10),
                    VerticalAlignment = System.Windows.VerticalAlignment.Top,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left
                };
                Grid.SetColumn(stp1, 0);

                // The fallback writes to the field. The first index name used therefore sticks for
                // later calls on the same instance.
                if (string.IsNullOrEmpty(name))
                {
                    name = tileData.IndexName;
                }
                TextBlock indName = new TextBlock()
                {
                    Text = name,
                    FontSize = 43,
                    LineHeight = 38,
                    TextTrimming = TextTrimming.WordEllipsis,
                    TextWrapping = TextWrapping.NoWrap,
                    FontFamily = new FontFamily(SEGOE_WP_BOLD),
                    Foreground = new SolidColorBrush(Colors.White),
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                    VerticalAlignment = System.Windows.VerticalAlignment.Top
                };

                TextBlock dateInfo = new TextBlock()
                {
                    Text = tileData.Date,
                    FontSize = 30,
                    LineHeight = 28,
                    Foreground = new SolidColorBrush(Colors.White),
                    FontFamily = new FontFamily(SEGOE_WP_NORMAL),
                    Opacity = 0.7,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                    VerticalAlignment = System.Windows.VerticalAlignment.Top,
                    Margin = new Thickness(0, 10, 0, 0)
                };

                String sign = string.Empty;

                // A ChangePerc of exactly "-" matches the placeholder that
                // SingleTileGenertor.RetrieveCache returns for a missing key, and it leaves the
                // sign empty. The change line then shows as " -".
                if (!tileData.ChangePerc.Equals("-"))
                {
                    // Index 1 is checked as well, so a value such as " +1.2%" still gives ▲. A
                    // one-character value other than "+" or "-", such as "0", throws at index 1,
                    // and the catch returns null.
                    if (tileData.ChangePerc[0] == '+' || tileData.ChangePerc[1] == '+')
                    {
                        sign = '▲'.ToString();
                    }
                    else if (tileData.ChangePerc[0] == '-' || tileData.ChangePerc[1] == '-')
                    {
                        sign = '▼'.ToString();
                    }
                    else
                    {
                        sign = '='.ToString();
                    }
                }

                TextBlock ch = new TextBlock()
                {
                    Text = sign + " " + tileData.Change,
                    FontSize = 43,
                    LineHeight = 32,
                    Foreground = new SolidColorBrush(Colors.White),
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                    FontFamily = new FontFamily(SEGOE_WP_NORMAL),
                    VerticalAlignment = System.Windows.VerticalAlignment.Bottom
                };

                TextBlock chPer = new TextBlock()
                {
                    Text = tileData.ChangePerc,
                    FontSize = 30,
                    LineHeight = 28,
                    Foreground = new SolidColorBrush(Colors.White),
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                    VerticalAlignment = System.Windows.VerticalAlignment.Top,
                    FontFamily = new FontFamily(SEGOE_WP_NORMAL)
                };


                stp1.Children.Add(indName);
                // Stack order from top to bottom: name, arrow with change, percentage, then date.
                stp1.Children.Add(ch);
                stp1.Children.Add(chPer);
                stp1.Children.Add(dateInfo);

                grid.Children.Add(stp1);

                grid.Background = new SolidColorBrush() { Color = Color.FromArgb(0xFF, 0x00, 0x8A, 0x00) };
                // Measure then Arrange at the full tile size, so the grid has a layout when it is
                // returned.
                grid.Measure(new Size(TILE_WIDTH, TILE_HEIGHT));
                grid.Arrange(new Rect(0, 0, TILE_WIDTH, TILE_HEIGHT));


            }
            catch (Exception ex)
            {
                grid = null;
            }

            return grid;
        }
        /// <summary>
        /// resultantType must not be null, because Equals is called on it directly.
        /// </summary>
        public override UIElement CreateTileUIElement(TileData tileData, string resultantType)
        {
            // Any type other than isIndex or isPrimaryTile replaces the name with the ticker,
            // passed through TileReset.AddEllipsisAfter with a limit of 9. This overrides any name
            // given to the constructor.
            if (!resultantType.Equals(TileDataHelper.isIndex, StringComparison.OrdinalIgnoreCase) && !resultantType.Equals(TileDataHelper.isPrimaryTile, StringComparison.OrdinalIgnoreCase))
            {
                name = TileReset.AddEllipsisAfter(tileData.Ticker, 9);
            }

            this.tileData = tileData;

            Grid grid = null;

            ManualResetEvent evt = new ManualResetEvent(false);

            // CreaateUI catches its own exceptions, so evt.Set is always reached and the wait
            // below ends.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                grid = CreaateUI();
                evt.Set();
            });

            evt.WaitOne();

            return grid;
        }

        /// <summary>
        /// Builds on the current thread with no dispatcher handoff, so the caller must already be
        /// on the UI thread.
        /// </summary>
        public override UIElement CreateTileUIElementForSingleTile(TileData tileData)
        {

            this.tileData = tileData;

            Grid grid = null;

            grid = CreaateUI();

            return grid;
        }
    }
}
