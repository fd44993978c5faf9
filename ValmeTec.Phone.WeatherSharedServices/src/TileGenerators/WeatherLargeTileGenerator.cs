/*
 * Builds a wide weather tile as a detached element tree from a WeatherAppTileData object.
 * SetTileData stores the data, then GetUIElement calls CreateTile. CreateTile puts the location
 * and condition at the top left, with the temperature, unit and high/low below them, and adds a
 * red alert badge at the bottom right when there are alerts. The background is the data's image
 * bytes when present, otherwise a fixed blue, and the tree is arranged at the tile size before it
 * is returned. SetImageBytes and GetImageBytes work on the same stored object, so SetTileData must
 * run first.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace ValmeTec.Phone.WeatherSharedServices.TileGenerators
{
    public class WeatherLargeTileGenerator : TileUIGeneratorBase
    {
        /// <summary>
        /// Tile size in pixels; it sets the root grid size, the image decode width and the final
        /// Arrange rectangle, so all three stay in step when it changes.
        /// </summary>
        private int TILE_WIDTH = 691;

        private int TILE_HEIGHT = 336;

        /// <summary>
        /// The data last passed to SetTileData; it is null until then, or when the argument is not
        /// a WeatherAppTileData.
        /// </summary>
        private WeatherAppTileData TileData;

        public override void SetTileData(object tileData)
        {
            // The as cast turns any other type, or null, into null instead of throwing;
            // GetUIElement then returns null and the image byte accessors will throw.
            TileData = tileData as WeatherAppTileData;
        }

        /// <summary>
        /// Builds a fresh tree on each call, so changes to the stored data, such as new image
        /// bytes, appear in the next result.
        /// </summary>
        public override UIElement GetUIElement()
        {
            if (TileData == null)
            {
                return null;
            }

            return CreateTile(TileData);
        }

        /// <summary>
        /// Any exception while building the tree or decoding the image is caught and turned into
        /// null, so callers get the same result as for missing data.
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
                    FlowDirection=GetFlowDirection()
                };
                // Row 0 takes all the height left after row 1, which sizes to its content. Row 1
                // only ever holds the alert badge, so without alerts row 0 gets the full 336
                // pixels.
                var row0 = new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) };
                var row1 = new RowDefinition() { Height = GridLength.Auto };
                root.RowDefinitions.Add(row0);
                root.RowDefinitions.Add(row1);
                var grid0 = new Grid();
                Grid.SetRow(grid0, 0);
                root.Children.Add(grid0);
                #region STACKPANEL0
                // Location name over the weather condition, pinned to the top left with a 17 pixel
                // left inset that the temperature grid below also uses.
                StackPanel element0 = new StackPanel
                {
                    Margin = new Thickness(17, 10, 0, 0),
                    VerticalAlignment = VerticalAlignment.Top,
                    HorizontalAlignment = HorizontalAlignment.Left
                };

                #region TEXTBLOCK1
                // Long names wrap and are cut at a word with an ellipsis where space runs out,
                // instead of running off the tile.
                TextBlock element1 = new TextBlock
                {
                    Text = tileData.LocationName,
                    FontFamily = new FontFamily(SEGOE_WP_BOLD),
                    Margin = new Thickness(0, 0, 0, 5),
                    FontSize = 30,
                    LineHeight = 32,
                    Foreground = new SolidColorBrush(Colors.White),
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top,
                    TextTrimming = TextTrimming.WordEllipsis,
                    TextWrapping = TextWrapping.Wrap
                };
                #endregion TEXTBLOCK1
                #region TEXTBLOCK2
                TextBlock element2 = new TextBlock
                {
                    Text = tileData.WeatherCondition,
                    FontFamily = new FontFamily(SEGOE_WP_SEMIBOLD),
                    FontSize = 30,
                    LineHeight = 32,
                    Foreground =new SolidColorBrush(Colors.White),
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top
                };
                #endregion TEXTBLOCK2
                element0.Children.Add(element1);
                element0.Children.Add(element2);
                grid0.Children.Add(element0);
                #endregion STACKPANEL0
                #region GRID3

                // Shares grid0's single cell with the name panel, so the 70 pixel top margin, not
                // a separate row, places it below the name. Its three auto columns hold the
                // temperature, the unit and the high/low stack.
                Grid element3 = new Grid
                {
                    Margin = new Thickness(17, 70, 0, 0),
                    VerticalAlignment = VerticalAlignment.Top,
                    HorizontalAlignment = HorizontalAlignment.Left
                };
                ColumnDefinition column0 = new ColumnDefinition()
                {
                    Width = GridLength.Auto
                };
                ColumnDefinition column1 = new ColumnDefinition() { Width = GridLength.Auto };
                ColumnDefinition column2 = new ColumnDefinition() { Width = GridLength.Auto };
                element3.ColumnDefinitions.Add(column0);
                element3.ColumnDefinitions.Add(column1);
                element3.ColumnDefinitions.Add(column2);
                #region TEXTBLOCK4
                TextBlock element4 = new TextBlock
                {
                    Text = tileData.Temperature,
                    FontFamily = new FontFamily(SEGOE_WP_LIGHT),
                    FontSize = 160,
                    Foreground =new SolidColorBrush(Colors.White),
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top
                };

                Grid.SetColumn(element4, 0);
                #endregion TEXTBLOCK4
                #region STACKPANEL5
                StackPanel element5 = new StackPanel();

                #region TEXTBLOCK6
                // The 30 pixel top margin lowers the 80 point unit next to the 160 point
                // temperature, and the 10 pixel right margin spaces it from the high/low column.
                TextBlock element6 = new TextBlock
                {
                    Text = tileData.Unit,
                    Margin = new Thickness(0, 30, 10, 0),
                    FontFamily = new FontFamily(SEGOE_WP_NORMAL),
                    FontSize = 80,
                    Foreground = new SolidColorBrush(Colors.White),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top

                };
                element5.Children.Add(element6);
                Grid.SetColumn(element5, 1);
                #endregion TEXTBLOCK6
                // The badge is added only for a positive alert count. It goes into root row 1,
                // right-aligned with a 60 pixel bottom margin, not into the temperature grid.
                if (tileData.alertCount > 0)
                {
                    #region STACKPANEL7

                    StackPanel element7 = new StackPanel
                    {
                        Margin = new Thickness(0, 0, 20, 60),
                        VerticalAlignment = VerticalAlignment.Bottom,
                        HorizontalAlignment = HorizontalAlignment.Right
                    };
                    Grid.SetRow(element7, 1);
                    root.Children.Add(element7);
                    #region GRID7

                    Grid element8 = new Grid
                    {
                        Margin = new Thickness(0, 0, 0, 0),
                        VerticalAlignment = VerticalAlignment.Top,
                        HorizontalAlignment = HorizontalAlignment.Left
                    };
                    Grid.SetColumn(element8, 1);
                    #region ELLIPSE8
                    Ellipse element9 = new Ellipse
                    {
                        Width = 30,
                        Fill = new SolidColorBrush(Colors.Red),
                    };
                    #endregion ELLIPSE8
                    #region TEXTBLOCK9
                    // Added after the ellipse in the same grid cell, so the exclamation mark is
                    // drawn on top of the red circle.
                    TextBlock element10 = new TextBlock
                    {
                        Text = "!",
                        FontSize = 30,
                        LineHeight = 32,
                        Foreground = new SolidColorBrush(Colors.White),
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Top
                    };
                    #endregion TEXTBLOCK9
                    element8.Children.Add(element9);
                    element8.Children.Add(element10);
                    element7.Children.Add(element8);
                    #endregion GRID7
                    #endregion STACKPANEL7
                }
                #region STACKPANEL11
                // Column 2 stack: today's high, a short white bar, then today's low; the 50 pixel
                // top margin starts it lower than the temperature.
                StackPanel element11 = new StackPanel
                {
                    Margin = new Thickness(0, 50, 0, 0),
                    VerticalAlignment = VerticalAlignment.Top,
                    HorizontalAlignment = HorizontalAlignment.Left
                };
                Grid.SetColumn(element11, 2);

                #region TEXTBLOCK12
                TextBlock element12 = new TextBlock
                {
                    Text = tileData.TodayHi,
                    FontFamily = new FontFamily(SEGOE_WP_SEMILIGHT),
                    Margin = new Thickness(10, 0, 0, 0),
                    FontSize = 30,
                    LineHeight = 32,
                    Foreground = new SolidColorBrush(Colors.White),
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Top
                };
                #endregion TEXTBLOCK12
                #region RECTANGLE13
                // A 50 by 2 white bar drawn between the high and low values.
                Rectangle element13 = new Rectangle
                {
                    Margin = new Thickness(3, 2, 0, 0),
                    Fill = new SolidColorBrush(Colors.White),
                    Height = 2,
                    Width = 50,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Top
                };
                #endregion RECTANGLE13
                #region TEXTBLOCK14
                TextBlock element14 = new TextBlock
                {
                    Text = tileData.TodayLo,
                    FontFamily = new FontFamily(SEGOE_WP_SEMILIGHT),
                    Margin = new Thickness(10, 0, 0, 0),
                    FontSize = 30,
                    LineHeight = 32,
                    Foreground =new SolidColorBrush(Colors.White),
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Top
                };
                #endregion TEXTBLOCK14
                element11.Children.Add(element12);
                element11.Children.Add(element13);
                element11.Children.Add(element14);
                // Child order does not set the columns; the Grid.SetColumn calls above do, so the
                // three panels can be added in any order.
                element3.Children.Add(element4);
                element3.Children.Add(element5);
                element3.Children.Add(element11);
                #endregion STACKPANEL11
                #endregion STACKPANEL5
                grid0.Children.Add(element3);
                #endregion GRID3
                // Null or empty image bytes fall back to the solid colour below, so an empty array
                // never reaches the decoder.
                if (TileData.ImageBytes != null && TileData.ImageBytes.Length > 0)
                        {
                            // Set the Background of the tile 
                            MemoryStream memStream = new MemoryStream(TileData.ImageBytes);
                            var bitmap = new BitmapImage();
                            // None turns off delayed creation, so SetSource decodes the picture at
                            // once and it is ready when the tile is arranged.
                            bitmap.CreateOptions = BitmapCreateOptions.None;
                            // Decoding to the tile's width alone keeps the picture's ratio and
                            // memory low; a photo narrower than the wide tile then comes out at
                            // least as tall as it, and UniformToFill crops the rest.
                            bitmap.DecodePixelWidth = TILE_WIDTH;
                            bitmap.SetSource(memStream);
                            root.Background = new ImageBrush{ImageSource=bitmap,Opacity=FrontImageOpacity,Stretch = Stretch.UniformToFill};
                        }
                        else
                        {
                            // Fallback background: blue with alpha 200 of 255, so it is slightly
                            // see-through.
                            root.Background = new SolidColorBrush
                                {
                                    Color = new Color() {A = 200, R = 30, G = 144, B = 255}
                                };

                        }
                        // The tree is not part of any page, so this explicit layout pass at the
                        // tile size gives every child its size and position before the element is
                        // returned.
                        ; root.Arrange(new Rect(0,0,TILE_WIDTH,TILE_HEIGHT));
                    return root;
            }
            catch (Exception)
            {
                // The error is swallowed without logging; the caller only sees null.
                return null;
            }
        }


        public override void SetImageBytes(byte[] imageBytes)
        {
            // Writes into the stored data object itself, so the caller that passed it to
            // SetTileData also sees the new bytes, and the next GetUIElement uses them.
            TileData.ImageBytes = imageBytes;
        }

        public override byte[] GetImageBytes()
        {
            // Returns whatever the stored data holds, which is null when no image was set.
            return TileData.ImageBytes;
        }
    }
}
