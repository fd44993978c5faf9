/*
 * Builds a square lock-screen weather picture as a Silverlight visual tree from a
 * WeatherAppTileData object handed in through SetTileData. GetUIElement passes that object to
 * CreateTile. CreateTile stacks location and condition text above a large temperature, its unit,
 * an optional red alert badge and an optional high/low pair. It places them over either the stored
 * image bytes or a solid blue fill. The image-byte accessors read and write that same stored
 * object, so SetTileData has to run before any of them.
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
    public class WeatherLockScreenTileGenerator : TileUIGeneratorBase
    {
        /// <summary>
        /// Set only by SetTileData. GetUIElement checks it for null, but GetImageSource,
        /// GetImageBytes and SetImageBytes dereference it directly.
        /// </summary>
        private WeatherAppTileData TileData;
        /// <summary>
        /// Pixel size of the square tile, shared by the grid size, the image decode size, the
        /// Arrange rectangle and GetFrontSize.
        /// </summary>
        private int TILE_WIDTH = 336;
        private int TILE_HEIGHT = 336;

        /// <summary>
        /// The "as" cast turns null or any other type into null, which also drops any earlier data.
        /// </summary>
        public override void SetTileData(object tileData)
        {
            TileData = tileData as WeatherAppTileData;
        }

        /// <summary>
        /// Returns null when no WeatherAppTileData has been set; otherwise whatever CreateTile
        /// returns, which is also null on failure.
        /// </summary>
        public override UIElement GetUIElement()
        {
            if (TileData == null)
            {
                return null;
            }

            return CreateTile(TileData);
        }

        private Grid CreateTile(WeatherAppTileData tileData)
        {
            try
            {
                // Left insets depend on GetScaleFactor. At 150 the text starts at 36 and the
                // temperature row at 23; any other factor gives 23 and 10. In both cases the
                // temperature row sits 13 left of the text.
                var marginLeftSize = GetScaleFactor() == 150 ? 36 : 23;
                var marginLeftSize2 = GetScaleFactor() == 150 ? 23 : 10;

                var frontPanel = new Grid() { Width = TILE_WIDTH, Height = TILE_HEIGHT,
                    FlowDirection = GetFlowDirection() };

                RowDefinition rowDef1 = new RowDefinition { Height = GridLength.Auto };
                RowDefinition rowDef2 = new RowDefinition { Height = GridLength.Auto };
                // The two auto rows size to their content, and the star row takes the rest of the
                // 336 height, so the visible content stays packed at the top.
                RowDefinition rowDef3 = new RowDefinition { Height = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star) };
                frontPanel.RowDefinitions.Add(rowDef1);
                frontPanel.RowDefinitions.Add(rowDef2);
                frontPanel.RowDefinitions.Add(rowDef3);

                var rowOnePanel = new Grid();
                Grid.SetRow(rowOnePanel, 0);
                frontPanel.Children.Add(rowOnePanel);

                // The 59 top margin moves the location and condition lines down from the tile's
                // top edge.
                var stackPanel = new StackPanel() { Margin = new Thickness(marginLeftSize, 59, 0, 0),
                    VerticalAlignment = VerticalAlignment.Top, HorizontalAlignment = System.Windows.HorizontalAlignment.Left};
                var txtAddress = new TextBlock() { Text = tileData.LocationName, FontSize = 20,
                    LineHeight = 32, FontFamily = new FontFamily(SEGOE_WP_BOLD),
                Foreground = new SolidColorBrush(Colors.White), HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Top};
                var txtWeatherCond = new TextBlock() { Text = tileData.WeatherCondition, FontSize = 20,
                    LineHeight = 32, Margin = new Thickness(0, -5, 0, 0), FontFamily = new FontFamily(SEGOE_WP_NORMAL),
                Foreground = new SolidColorBrush(Colors.White), HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Top };

                stackPanel.Children.Add(txtAddress);
                stackPanel.Children.Add(txtWeatherCond);
                rowOnePanel.Children.Add(stackPanel);

                // The -30 top margin pulls the temperature row up against the condition text above
                // it.
                var rowTwoPanel = new Grid() { Margin = new Thickness(marginLeftSize2, -30, 0, 0),
                    VerticalAlignment = System.Windows.VerticalAlignment.Top, HorizontalAlignment = System.Windows.HorizontalAlignment.Left };
                Grid.SetRow(rowTwoPanel, 1);

                ColumnDefinition columnDef1 = new ColumnDefinition { Width = GridLength.Auto };
                ColumnDefinition columnDef2 = new ColumnDefinition { Width = GridLength.Auto };
                ColumnDefinition columnDef3 = new ColumnDefinition { Width = GridLength.Auto };

                rowTwoPanel.ColumnDefinitions.Add(columnDef1);
                rowTwoPanel.ColumnDefinitions.Add(columnDef2);
                rowTwoPanel.ColumnDefinitions.Add(columnDef3);

                var txtCurTemp = new TextBlock()
                {
                    Text = tileData.Temperature, FontFamily = new FontFamily(SEGOE_WP_LIGHT), FontSize = 120,
                    Margin = new Thickness(6, 0, 0, 0),
                    Foreground = new SolidColorBrush(Colors.White),
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                    VerticalAlignment = System.Windows.VerticalAlignment.Top
                };
                // Column 0 holds the temperature, column 1 the unit with the optional alert badge
                // below it, and column 2 the optional high/low pair.
                Grid.SetColumn(txtCurTemp, 0);

                var rowTwoSubPanelRight = new StackPanel();

                var txtDegree = new TextBlock()
                {
                    Text = tileData.Unit, 
                    Margin = new Thickness(0, 25, 10, 0),
                    FontFamily = new FontFamily(SEGOE_WP_NORMAL),
                    FontSize = 50,
                    Foreground = new SolidColorBrush(Colors.White),
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                    VerticalAlignment = System.Windows.VerticalAlignment.Top
                };
                rowTwoSubPanelRight.Children.Add(txtDegree);

                Grid.SetColumn(rowTwoSubPanelRight, 1);

                // The badge is drawn only for a positive count; zero or negative counts leave the
                // unit column with the unit alone.
                if (tileData.alertCount > 0)
                {
                    var rowTwoSubPanelTwoRight = new StackPanel()
                    {
                        Margin = new Thickness(20, 0, 20, 10),
                        VerticalAlignment = System.Windows.VerticalAlignment.Top,
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Right
                    };

                    var alert = new Grid()
                    {
                        Margin = new Thickness(-12, 3, 0, 0),
                        VerticalAlignment = System.Windows.VerticalAlignment.Top,
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Left
                    };

                    var alertEllipse = new Ellipse()
                    {
                        Width = 35,
                        Height = 35,
                        Fill = new SolidColorBrush(Colors.Red)
                    };

                    // The text is centred horizontally inside the 35-pixel circle, and the -2 top
                    // margin nudges it up to sit within the circle.
                    var alertText = new TextBlock()
                    {
                        Text = "!",
                        FontSize = 27,
                        LineHeight = 30,
                        Margin = new Thickness(0, -2, 0, 0),
                        FontFamily = new FontFamily(SEGOE_WP_BOLD),
                        Foreground = new SolidColorBrush(Colors.White),
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                        VerticalAlignment = System.Windows.VerticalAlignment.Top
                    };

                    // Both children share the single cell of the alert grid, so the ellipse is
                    // added first and the "!" is drawn on top of it.
                    alert.Children.Add(alertEllipse);
                    alert.Children.Add(alertText);
                    rowTwoSubPanelTwoRight.Children.Add(alert);
                    rowTwoSubPanelRight.Children.Add(rowTwoSubPanelTwoRight);
                }

                if (tileData.isHiLoAvailable)
                {
                    var rowTwoSubPanelLeft = new StackPanel() { Margin = new Thickness(0, 34, 0, 0),
                        VerticalAlignment = System.Windows.VerticalAlignment.Top, HorizontalAlignment = System.Windows.HorizontalAlignment.Left };
                    Grid.SetColumn(rowTwoSubPanelLeft, 2);

                    // Shows TodayHi; being added first, this value sits above the separator bar.
                    var tempLo = new TextBlock()
                    {
                        Text = tileData.TodayHi,
                        FontFamily = new FontFamily(SEGOE_WP_SEMILIGHT),
                        Margin = new Thickness(10, 0, 0, 0),
                        FontSize = 25,
                        LineHeight = 32,
                        Foreground = new SolidColorBrush(Colors.White),
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                        VerticalAlignment = System.Windows.VerticalAlignment.Top
                    };

                    // Shows TodayLo; being added after the separator, this value sits below it.
                    var tempHi = new TextBlock()
                    {
                        Text = tileData.TodayLo,
                        FontFamily = new FontFamily(SEGOE_WP_SEMILIGHT),
                        Margin = new Thickness(10, 0, 0, 0),
                        FontSize = 25,
                        LineHeight = 32,
                        Foreground = new SolidColorBrush(Colors.White),
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                        VerticalAlignment = System.Windows.VerticalAlignment.Top
                    };

                    // A 40-wide, 2-high white bar drawn between the two values.
                    var tempHiLoSep = new Rectangle()
                    {
                        Margin = new Thickness(6, 2, 0, 0),
                        Fill = new SolidColorBrush(Colors.White),
                        Height = 2,
                        Width = 40,
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                        VerticalAlignment = System.Windows.VerticalAlignment.Top
                    };

                    rowTwoSubPanelLeft.Children.Add(tempLo);
                    rowTwoSubPanelLeft.Children.Add(tempHiLoSep);
                    rowTwoSubPanelLeft.Children.Add(tempHi);

                    // The columns were already assigned, so the branches differ only in whether
                    // column 2 gets any content.
                    rowTwoPanel.Children.Add(txtCurTemp);
                    rowTwoPanel.Children.Add(rowTwoSubPanelRight);
                    rowTwoPanel.Children.Add(rowTwoSubPanelLeft);
                }
                else
                {
                    rowTwoPanel.Children.Add(txtCurTemp);
                    rowTwoPanel.Children.Add(rowTwoSubPanelRight);
                }
                frontPanel.Children.Add(rowTwoPanel);

                // Reads the field TileData instead of the parameter; when called from GetUIElement
                // both refer to the same object.
                if (TileData.ImageBytes != null && TileData.ImageBytes.Length > 0)
                {
                    var image = new BitmapImage();
                    image.CreateOptions = BitmapCreateOptions.None;
                    // Decoding straight to 336 by 336 keeps the bitmap no larger than the tile.
                    // UniformToFill then scales it to cover the whole tile and crops any overflow.
                    image.DecodePixelHeight = TILE_HEIGHT;
                    image.DecodePixelWidth = TILE_WIDTH;
                    image.SetSource(new MemoryStream(tileData.ImageBytes));
                    // FrontImageOpacity, from the base class, controls how far the photo is faded
                    // behind the white text.
                    frontPanel.Background = new ImageBrush { ImageSource = image, Opacity = FrontImageOpacity, Stretch = Stretch.UniformToFill };
                }
                else
                {
                    // Fallback when no image bytes exist: a blue at alpha 200 of 255, so it is
                    // slightly transparent.
                    frontPanel.Background = new SolidColorBrush() { Color = new Color() { A = 200, R = 30, G = 144, B = 255 } };
                }

                // Arranges the root in the full 0,0 to 336,336 rectangle, so the tree has a layout
                // before it is returned.
                frontPanel.Arrange(new System.Windows.Rect(0, 0, TILE_WIDTH, TILE_HEIGHT));
                return frontPanel;
            }
            catch (Exception ex)
            {
                // Any exception while building, for example from SetSource on bytes that are not a
                // valid image, is logged under "LockUIEl". The method then returns null, the same
                // as having no data.
                BackgroundLogger.OnException("LockUIEl", ex);
                return null;
            }
        }

        /// <summary>
        /// Wraps the stored bytes in a new stream on each call, and returns null when there are
        /// none or the array is empty.
        /// </summary>
        public override System.IO.MemoryStream GetImageSource()
        {
            if (TileData.ImageBytes != null && TileData.ImageBytes.Length > 0)
            {
                var memorystream = new System.IO.MemoryStream(TileData.ImageBytes);
                return memorystream;
            }
            return null;
        }

        /// <summary>
        /// Front size equals the tile constants.
        /// </summary>
        public override Size GetFrontSize()
        {
            return new Size(TILE_WIDTH, TILE_HEIGHT);
        }

        public override Size GetBackSize()
        {
            // The back size of 480 by 800 is fixed and does not follow the tile constants.
            return new Size(480, 800);
        }

        public override byte[] GetImageBytes()
        {
            // Returns the stored array itself, which may be null.
            return TileData.ImageBytes;
        }

        /// <summary>
        /// Replaces the bytes on the stored data object, so the next CreateTile or GetImageSource
        /// uses the new image.
        /// </summary>
        public override void SetImageBytes(byte[] imageBytes)
        {
            TileData.ImageBytes = imageBytes;
        }
    }
}
