/*
 * Builds a small square weather tile as a detached element tree from a WeatherAppTileData object.
 * SetTileData stores the data and GetUIElement calls CreateTile. CreateTile shows the location
 * name at the top and the temperature with its unit below, and adds a red alert badge under the
 * unit when there are alerts. The background is the data's image bytes when present, otherwise a
 * fixed blue, and the tree is arranged at 159 by 159 before it is returned. Build errors are
 * logged and give null. The image byte accessors act on the same stored object, so SetTileData
 * must come first.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace ValmeTec.Phone.WeatherSharedServices.TileGenerators
{
    public class WeatherSmallTileGenerator : TileUIGeneratorBase
    {
        /// <summary>
        /// Square tile size in pixels, used for the root grid, the image decode height and the
        /// Arrange rectangle.
        /// </summary>
        private int TILE_WIDTH = 159;

        private int TILE_HEIGHT = 159;

        private WeatherAppTileData TileData;

        public override void SetTileData(object tileData)
        {
            // Any argument that is not a WeatherAppTileData leaves the field null, so GetUIElement
            // returns null.
            TileData = tileData as WeatherAppTileData;
        }

        public override UIElement GetUIElement()
        {
            if (TileData == null)
            {
                return null;
            }

            return CreateTile(TileData);
        }

        /// <summary>
        /// Lays out two rows like the wide tile, but nothing is ever placed in row 1 here, so row 0
        /// always fills the whole tile.
        /// </summary>
        private Grid CreateTile(WeatherAppTileData tileData)
        {
            try
            {
                var root = new Grid();
                root = new Grid
                {
                    Width = TILE_WIDTH,
                    Height = TILE_HEIGHT,
                    FlowDirection = GetFlowDirection()
                };
                var row0 = new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) };
                var row1 = new RowDefinition() { Height = GridLength.Auto };
                root.RowDefinitions.Add(row0);
                root.RowDefinitions.Add(row1);
                var grid0 = new Grid();
                Grid.SetRow(grid0, 0);
                root.Children.Add(grid0);
                #region STACKPANEL0
                // Only the location name appears at the top; unlike the wide tile, there is no
                // weather condition line.
                StackPanel element0 = new StackPanel
                {
                    Margin = new Thickness(5, 15, 0, 0),
                    VerticalAlignment = VerticalAlignment.Top,
                    HorizontalAlignment = HorizontalAlignment.Left
                };

                #region TEXTBLOCK1
                // Wraps and trims at a word with an ellipsis so long names stay inside the 159
                // pixel width.
                TextBlock element1 = new TextBlock
                {
                    Text = tileData.LocationName,
                    FontFamily = new FontFamily(SEGOE_WP_BOLD),
                    Margin = new Thickness(2, 0, 0, 5),
                    FontSize = 25,
                    LineHeight = 11,
                    Foreground = new SolidColorBrush(Colors.White),
                    TextTrimming = TextTrimming.WordEllipsis,
                    TextWrapping = TextWrapping.Wrap,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top

                };
                element0.Children.Add(element1);
                grid0.Children.Add(element0);
                #endregion TEXTBLOCK1
                #endregion STACKPANEL0
                #region GRID2

                // Shares grid0's cell with the name, so the 40 pixel top margin places the
                // temperature below it. Column 0 holds the temperature, and column 1 holds the
                // unit and any alert badge.
                Grid element2 = new Grid
                {
                    Margin = new Thickness(5, 40, 0, 0),
                    VerticalAlignment = VerticalAlignment.Top,
                    HorizontalAlignment = HorizontalAlignment.Left
                };
                ColumnDefinition column0 = new ColumnDefinition()
                {
                    Width = GridLength.Auto
                };
                ColumnDefinition column1 = new ColumnDefinition() { Width = GridLength.Auto };
                element2.ColumnDefinitions.Add(column0);
                element2.ColumnDefinitions.Add(column1);
                #region TEXTBLOCK3
                TextBlock element3 = new TextBlock
                {
                    Text = tileData.Temperature,
                    FontFamily = new FontFamily(SEGOE_WP_LIGHT),
                    FontSize = 70,
                    Foreground = new SolidColorBrush(Colors.White),
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top
                };

                Grid.SetColumn(element3, 0);
                #endregion TEXTBLOCK3
                #region STACKPANEL4
                StackPanel element4 = new StackPanel();

                #region TEXTBLOCK5
                // The 15 pixel top margin lowers the 30 point unit next to the 70 point
                // temperature.
                TextBlock element5 = new TextBlock
                {
                    Text = tileData.Unit,
                    Margin = new Thickness(5, 15, 10, 0),
                    FontFamily = new FontFamily(SEGOE_WP_NORMAL),
                    FontSize = 30,
                    Foreground = new SolidColorBrush(Colors.White),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top

                };
                element4.Children.Add(element5);
                #endregion TEXTBLOCK5
                // With a positive alert count, the badge goes into the unit's stack panel, so it
                // appears under the unit in column 1 rather than in a row of its own.
                if (tileData.alertCount > 0)
                {
                    #region STACKPANEL6

                    // The negative top margin pulls the badge 2 pixels up toward the unit text.
                    StackPanel element6 = new StackPanel
                    {
                        Margin = new Thickness(9, -2, 20, 10),
                        VerticalAlignment = VerticalAlignment.Bottom,
                        HorizontalAlignment = HorizontalAlignment.Right
                    };
                    #region GRID7
                    Grid element7 = new Grid
                    {
                        Margin = new Thickness(0, 0, 0, 0),
                        VerticalAlignment = VerticalAlignment.Top,
                        HorizontalAlignment = HorizontalAlignment.Left
                    };
                    #region ELLIPSE8
                    // A 22 pixel red circle; the bold exclamation mark is added after it in the
                    // same cell, so the mark is drawn on top.
                    Ellipse element8 = new Ellipse
                    {
                        Width = 22,
                        Height = 22,
                        Fill = new SolidColorBrush(Colors.Red),
                    };
                    #endregion ELLIPSE8
                    #region TEXTBLOCK9
                    // The -2 top margin nudges the mark upward inside the circle.
                    TextBlock element9 = new TextBlock
                    {
                        Text = "!",
                        FontSize = 20,
                        LineHeight = 20,
                        Margin = new Thickness(0, -2, 0, 0),
                        FontFamily = new FontFamily(SEGOE_WP_BOLD),
                        Foreground = new SolidColorBrush(Colors.White),
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Top

                    };
                    #endregion TEXTBLOCK9
                    element7.Children.Add(element8);
                    element7.Children.Add(element9);
                    element6.Children.Add(element7);
                    #endregion GRID7
                    element4.Children.Add(element6);
                    #endregion STACKPANEL6
                }
                Grid.SetColumn(element4, 1);
                #endregion STACKPANEL4
                element2.Children.Add(element3);
                element2.Children.Add(element4);
                grid0.Children.Add(element2);
                #endregion GRID2
                // Null or empty image bytes fall back to the solid colour below, so the decoder
                // only sees real data.
                if (TileData.ImageBytes != null && TileData.ImageBytes.Length > 0)
                        {
                            // Set the Background of the tile 
                            MemoryStream memStream = new MemoryStream(TileData.ImageBytes);
                            var bitmap = new BitmapImage();
                            // None turns off delayed creation, so SetSource decodes the picture at
                            // once, before the tile is arranged.
                            bitmap.CreateOptions = BitmapCreateOptions.None;
                            // Decoding to the tile's height alone keeps the picture's ratio and
                            // memory low; UniformToFill then crops the rest of a wider picture.
                            bitmap.DecodePixelHeight = TILE_HEIGHT;
                            bitmap.SetSource(memStream);
                            root.Background = new ImageBrush{ImageSource=bitmap,Opacity=FrontImageOpacity,Stretch = Stretch.UniformToFill};
                        }
                        else
                        {
                            // Fallback background: blue with alpha 200 of 255, the same colour as
                            // the wide tile.
                            root.Background = new SolidColorBrush()
                            {
                                Color = new System.Windows.Media.Color() { A = 200, R = 30, G = 144, B = 255 }
                            };

                        }
                    // The detached tree gets an explicit layout pass at the tile size, so its
                    // children have sizes and positions when it is returned.
                    root.Arrange(new System.Windows.Rect(0,0,TILE_WIDTH,TILE_HEIGHT));
                    return root;
            }
            catch (Exception ex)
            {
                // The exception goes to BackgroundLogger under the tag SmallUIEl before null is
                // returned, so the log can tell failures apart from missing data.
                BackgroundLogger.OnException("SmallUIEl", ex);
                return null;
            }
        }


        public override void SetImageBytes(byte[] imageBytes)
        {
            // Replaces the bytes on the shared data object, so the next GetUIElement call draws
            // the new picture; it throws if SetTileData has not stored valid data.
            TileData.ImageBytes = imageBytes;
        }

        public override byte[] GetImageBytes()
        {
            return TileData.ImageBytes;
        }
    }
}
