/*
 * Renders the wide 691 by 336 tile. If an image URL was given, it first downloads the image bytes
 * on the calling thread. It then builds a grid on the UI dispatcher: the index name and date go on
 * the left, and the change arrow, change and percentage go on the right. The calling thread blocks
 * on a ManualResetEvent until that dispatcher work finishes, so the caller gets back either a
 * finished element or null. Without image bytes, the tile falls back to a solid color background.
 */
using BackgroundServices;
using BackgroundServices.Utils;
using BackgroundServices.TileManagement;
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;


namespace ValmeTec.Phone.TileServices.Generators
{
    class LargePrimaryFlipTileUIGenerator : BaseTileUIGenerator
    {
        /// <summary>
        /// The width of 691 equals the two grid columns below, 400 plus 291.
        /// </summary>
        const int TILE_HEIGHT = 336;
        const int TILE_WIDTH = 691;

        public LargePrimaryFlipTileUIGenerator()
        {

        }

        /// <summary>
        /// This is set only by the URL constructor. When it is null, no download happens and the
        /// tile uses the solid background.
        /// </summary>
        private String ImageUrl { get; set; }

        public LargePrimaryFlipTileUIGenerator(String imageUrl)
        {
            ImageUrl = imageUrl;
        }

        /// <summary>
        /// The caller must be on a background thread, because the element is built on the
        /// dispatcher and this method waits for it. resultantType is not read here.
        /// </summary>
        public override UIElement CreateTileUIElement(TileData tileData, string resultantType = null)
        {
            // Open network stream to image URL, read bytes
                byte[] imageContent = null;
                if (ImageUrl != null)
                {
                    // The decoded value replaces the stored URL, so each later call on the same
                    // instance decodes it again.
                    ImageUrl = System.Net.HttpUtility.UrlDecode(ImageUrl);
                    // .Result blocks the calling thread until the request completes.
                    var bytes = TileHTTPHelper.GetAsync(ImageUrl).Result;
                    imageContent = TileHTTPHelper.GetContentAsByteAsync(bytes);
                    // Any status other than 200 OK discards whatever content was read, which sends
                    // the tile down the solid color path.
                    if (bytes.StatusCode != HttpStatusCode.OK)
                    {
                        imageContent = null;
                    }
                }

            BitmapImage image = null;
            Grid grid = null;

            // Starts unsignalled. The dispatcher lambda sets it once grid holds its final value.
            ManualResetEvent evt = new ManualResetEvent(false);

            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                try
                {
                    Border b = new Border();
                    b.Measure(new Size(TILE_WIDTH, TILE_HEIGHT));
                    b.Arrange(new Rect(0, 0, TILE_WIDTH, TILE_HEIGHT));
                    b.UpdateLayout();

                    grid = new Grid();
                    grid.Width = TILE_WIDTH;
                    grid.Height = TILE_HEIGHT;

                    // The 400 and 291 widths add up to exactly TILE_WIDTH. The star row takes the
                    // height left below the 250 pixel row: 336 − 250 = 86 pixels.
                    ColumnDefinition col1 = new ColumnDefinition() { Width = new GridLength(400) };
                    ColumnDefinition col2 = new ColumnDefinition() { Width = new GridLength(291) };

                    RowDefinition row1 = new RowDefinition() { Height = new GridLength(250) };
                    RowDefinition row2 = new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) };

                    grid.ColumnDefinitions.Add(col1);
                    grid.ColumnDefinitions.Add(col2);

                    grid.RowDefinitions.Add(row1);
                    grid.RowDefinitions.Add(row2);

                    StackPanel stp1 = new StackPanel()
                    {
                        Margin = new Thickness(17, 5, 10, 10),
                        VerticalAlignment = System.Windows.VerticalAlignment.Top,
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Left
                    };
                    Grid.SetColumn(stp1, 0);
                    Grid.SetRow(stp1, 0);

                    TextBlock indName = new TextBlock()
                    {
                        Text = tileData.IndexName,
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
                        Margin = new Thickness(2, -6, 0, 0),
                        Opacity = 0.7,
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                        VerticalAlignment = System.Windows.VerticalAlignment.Top
                    };

                    stp1.Children.Add(indName);
                    stp1.Children.Add(dateInfo);

                    StackPanel stp2 = new StackPanel()
                    {
                        VerticalAlignment = System.Windows.VerticalAlignment.Top,
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                        Margin = new Thickness(0, 0, 17, 0)
                    };

                    String sign;
                    // Only the first character picks the arrow: "+1.2%" gives ▲, "-0.5%" gives ▼,
                    // and anything else, such as "0.0%", gives "=". A null or empty ChangePerc
                    // throws here, and the catch below turns that into a null result.
                    if (tileData.ChangePerc[0] == '+')
                    {
                        sign = '▲'.ToString();
                    }
                    else if (tileData.ChangePerc[0] == '-')
                    {
                        sign = '▼'.ToString();
                    }
                    else
                    {
                        sign = '='.ToString();
                    }

                    StackPanel stp2_1 = new StackPanel()
                    {
                        VerticalAlignment = System.Windows.VerticalAlignment.Top,
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                        Orientation = System.Windows.Controls.Orientation.Horizontal,
                        Margin = new Thickness(0, 4, 0, 0)
                    };

                    TextBlock chUpDown = new TextBlock()
                    {
                        Text = sign,
                        FontSize = 43,
                        LineHeight = 32,
                        Foreground = new SolidColorBrush(Colors.White),
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                        VerticalAlignment = System.Windows.VerticalAlignment.Bottom
                    };

                    TextBlock ch = new TextBlock()
                    {
                        Text = " " + tileData.Change,
                        FontSize = 43,
                        LineHeight = 32,
                        Foreground = new SolidColorBrush(Colors.White),
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                        FontFamily = new FontFamily(SEGOE_WP_NORMAL),
                        VerticalAlignment = System.Windows.VerticalAlignment.Bottom
                    };

                    stp2_1.Children.Add(chUpDown);
                    stp2_1.Children.Add(ch);

                    TextBlock chPer = new TextBlock()
                    {
                        Text = tileData.ChangePerc,
                        FontSize = 30,
                        LineHeight = 28,
                        Foreground = new SolidColorBrush(Colors.White),
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                        VerticalAlignment = System.Windows.VerticalAlignment.Top,
                        FontFamily = new FontFamily(SEGOE_WP_NORMAL),
                        Margin = new Thickness(0, -5, 0, 0)
                    };

                    stp2.Children.Add(stp2_1);
                    stp2.Children.Add(chPer);

                    Grid.SetColumn(stp2, 1);
                    Grid.SetRow(stp2, 0);

                    grid.Children.Add(stp1);
                    grid.Children.Add(stp2);

                    // A null imageContent covers both cases: no URL was set, or the response was
                    // not OK. Both get an opaque ARGB FF 00 8A 00 fill.
                    if (imageContent == null)
                    {
                        grid.Background = new SolidColorBrush() { Color = Color.FromArgb(0xFF, 0x00, 0x8A, 0x00) };
                    }
                    else
                    {
                        // CreateOptions.None turns off the default delayed creation, so the bitmap
                        // is decoded when its source is set.
                        image = new BitmapImage()
                        {
                            CreateOptions = BitmapCreateOptions.None
                        };

                        // The bitmap is filled on the dispatcher thread because BitmapImage is a
                        // UI object. UniformToFill then scales it to cover the whole tile,
                        // cropping the overflow.
                        image.SetSource(new MemoryStream(imageContent));
                        grid.Background = new ImageBrush()
                        {
                            ImageSource = image,
                            Stretch = Stretch.UniformToFill
                        };
                    }

                    // Gives the grid a full 691 by 336 layout before it is handed back to the
                    // waiting thread.
                    grid.Arrange(new Rect(0, 0, TILE_WIDTH, TILE_HEIGHT));
                }
                catch (Exception ex)
                {
                    // Any failure while building the grid, including a bad ChangePerc or an
                    // undecodable image, yields null instead of reaching the dispatcher.
                    grid = null;
                }
                // This sits outside the try, so the waiting caller is released whether the build
                // succeeded or failed.
                evt.Set();
            });

            // Waits for the dispatcher lambda. The grid it assigned is then visible to this
            // thread.
            evt.WaitOne();
            return grid;
        }

        /// <summary>
        /// The wide generator has no single-tile form, so callers of this path get null.
        /// </summary>
        public override UIElement CreateTileUIElementForSingleTile(TileData tileData)
        {
            return null;
        }
    }
}
