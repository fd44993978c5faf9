/*
 * Builds the 336 by 336 medium weather tile as a Grid from WeatherAppTileData. The top area shows
 * the location name and weather condition, and below them an information panel holds the large
 * temperature, its unit, an optional red alert badge and optional today's high and low. The
 * background is the tile's picture when bytes are present, otherwise translucent blue. SetTileData
 * must come first: GetUIElement returns null without data, and also returns null after logging
 * through BackgroundLogger.OnException if building fails. The finished grid is arranged to the
 * full tile rectangle before it is returned.
 */
using System;
using ValmeTec.Phone.WeatherSharedServices;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.IO;
using System.Windows.Media.Imaging;

namespace ValmeTec.Phone.WeatherSharedServices.TileGenerators
{
    public class WeatherMediumTileGenerator : TileUIGeneratorBase
    {
        private int TILE_WIDTH = 336;
        private int TILE_HEIGHT = 336;
        /// <summary>
        /// Set by SetTileData and shared by GetUIElement, SetImageBytes and GetImageBytes.
        /// </summary>
        WeatherAppTileData TileData;

        public override void SetTileData(object tileData)
        {
            // The as-cast stores null for an object of another type, which makes GetUIElement
            // return null and the image-byte methods throw.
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

        private Grid CreateTile(WeatherAppTileData tileData)
        {
            try
            {
                Grid mainGrid = new Grid();
                mainGrid = new Grid();
                mainGrid.Width = TILE_WIDTH;
                mainGrid.Height = TILE_HEIGHT;
                mainGrid.FlowDirection = GetFlowDirection();
                // The star row takes whatever height the auto-sized row leaves over.
                RowDefinition rowTop = new RowDefinition()
                {
                    Height = new GridLength(1, GridUnitType.Star)
                };
                RowDefinition rowInformationPanel = new RowDefinition()
                {
                    Height = GridLength.Auto
                };
                mainGrid.RowDefinitions.Add(rowTop);
                mainGrid.RowDefinitions.Add(rowInformationPanel);
                // The text stack, the information panel and nothing else go into this inner grid
                // in row 0; the information panel is placed by its own top margin, not by a row.
                Grid gridTop = new Grid();
                Grid.SetRow(gridTop, 0);
                mainGrid.Children.Add(gridTop);
                StackPanel spLocationDate = new StackPanel()
                {
                    Margin = new Thickness(17, 10, 0, 0),
                    VerticalAlignment = VerticalAlignment.Top,
                    HorizontalAlignment = HorizontalAlignment.Left
                };
                // A long name wraps and is trimmed at a word boundary with an ellipsis.
                TextBlock tbLocationTextBlock = new TextBlock()
                {
                    Text = tileData.LocationName,
                    FontFamily = new FontFamily(SEGOE_WP_BOLD),
                    Margin = new Thickness(0, 0, 0, 5),
                    FontSize = 30,
                    LineHeight = 32,
                    Foreground = new SolidColorBrush(Colors.White),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top,
                    TextTrimming = TextTrimming.WordEllipsis,
                    TextWrapping = TextWrapping.Wrap,
                };
                TextBlock tbTextBloakWeatherReport = new TextBlock()
                {
                    Text = tileData.WeatherCondition,
                    FontFamily = new FontFamily(SEGOE_WP_SEMIBOLD),
                    FontSize = 30,
                    LineHeight = 32,
                    Foreground = new SolidColorBrush(Colors.White),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top,
                };
                spLocationDate.Children.Add(tbLocationTextBlock);
                spLocationDate.Children.Add(tbTextBloakWeatherReport);
                gridTop.Children.Add(spLocationDate);
                // The top margin of 85 clears the text above: starting at 10, a 32-pixel name
                // line, the 5-pixel gap and a 32-pixel condition line end at 79.
                Grid gridInformationPanel = new Grid()
                {
                    Margin = new Thickness(17, 85, 0, 0),
                    VerticalAlignment = VerticalAlignment.Top,
                    HorizontalAlignment = HorizontalAlignment.Left
                };
                // Three auto-width columns, from the start edge: temperature, then unit (with the
                // optional alert badge under it), then high and low.
                ColumnDefinition column1 = new ColumnDefinition()
                {
                    Width = GridLength.Auto
                };
                ColumnDefinition column2 = new ColumnDefinition()
                {
                    Width = GridLength.Auto
                };
                ColumnDefinition column3 = new ColumnDefinition()
                {
                    Width = GridLength.Auto
                };
                gridInformationPanel.ColumnDefinitions.Add(column1);
                gridInformationPanel.ColumnDefinitions.Add(column2);
                gridInformationPanel.ColumnDefinitions.Add(column3);
                TextBlock tbTemperature = new TextBlock()
                {
                    Text = tileData.Temperature,
                    FontFamily = new FontFamily(SEGOE_WP_LIGHT),
                    FontSize = 110,
                    Foreground = new SolidColorBrush(Colors.White),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top
                };
                Grid.SetColumn(tbTemperature, 0);
                StackPanel spTempUnit = new StackPanel();
                TextBlock tbTempType = new TextBlock()
                {
                    Text = tileData.Unit,
                    Margin = new Thickness(0, 21, 10, 0),
                    FontFamily = new FontFamily(SEGOE_WP_NORMAL),
                    FontSize = 50,
                    Foreground = new SolidColorBrush(Colors.White),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top
                };
                spTempUnit.Children.Add(tbTempType);
                Grid.SetColumn(spTempUnit, 1);
              
                // The badge appears only for a positive alert count and is stacked under the unit
                // in column 1, so it adds no column.
                if(tileData.alertCount > 0)
                {
                    StackPanel spAlert = new StackPanel()
                    {
                        Margin = new Thickness(27, 0, 20, 20),
                        VerticalAlignment = VerticalAlignment.Top,
                        HorizontalAlignment = HorizontalAlignment.Left
                    };
                    // The negative margin pulls the badge back against the 27-pixel left margin of
                    // its panel, leaving it 8 pixels in from the column edge and 3 pixels higher.
                    Grid gridAlert = new Grid()
                    {
                        Margin = new Thickness(-19, -3, 0, 0),
                        VerticalAlignment = VerticalAlignment.Top,
                        HorizontalAlignment = HorizontalAlignment.Left
                    };
                    Ellipse ellipseAlert = new Ellipse()
                    {
                        Width = 35,
                        Height = 35,
                        Fill = new SolidColorBrush(Colors.Red),
                    };
                    // The "!" is centred over the 35-pixel red circle because both sit in the same
                    // single-cell grid.
                    TextBlock tbExclaming = new TextBlock()
                    {
                        Text = "!",
                        FontSize = 27,
                        LineHeight = 30,
                        Margin = new Thickness(0, -2, 0, 0),
                        FontFamily = new FontFamily(SEGOE_WP_BOLD),
                        Foreground = new SolidColorBrush(Colors.White),
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Top,
                    };
                    gridAlert.Children.Add(ellipseAlert);
                    gridAlert.Children.Add(tbExclaming);
                    spAlert.Children.Add(gridAlert);
                    spTempUnit.Children.Add(spAlert);
                 }
               
                // The temperature and unit are added in both branches; only the high/low panel in
                // column 2 depends on isHiLoAvailable.
                if (tileData.isHiLoAvailable)
                {
                    StackPanel spHiLo = new StackPanel()
                    {
                        Margin = new Thickness(-7, 30, 0, 0),
                        VerticalAlignment = VerticalAlignment.Top,
                        HorizontalAlignment = HorizontalAlignment.Left
                    };
                    Grid.SetColumn(spHiLo, 2);
                    TextBlock tbHighTemperature = new TextBlock()
                    {
                        Text = tileData.TodayHi,
                        FontFamily = new FontFamily(SEGOE_WP_SEMILIGHT),
                        Margin = new Thickness(10, 0, 0, 0),
                        FontSize = 30,
                        LineHeight = 32,
                        Foreground = new SolidColorBrush(Colors.White),
                        HorizontalAlignment = HorizontalAlignment.Right,
                        VerticalAlignment = VerticalAlignment.Top
                    };
                    TextBlock tbLowTemperature = new TextBlock()
                    {
                        Text = tileData.TodayLo,
                        FontFamily = new FontFamily(SEGOE_WP_SEMILIGHT),
                        Margin = new Thickness(10, 0, 0, 0),
                        FontSize = 30,
                        LineHeight = 32,
                        Foreground = new SolidColorBrush(Colors.White),
                        HorizontalAlignment = HorizontalAlignment.Right,
                        VerticalAlignment = VerticalAlignment.Top
                    };
                    // A 2-pixel white rule, 50 pixels wide, between the high and the low.
                    Rectangle rect = new Rectangle()
                    {
                        Margin = new Thickness(3, 2, 0, 0),
                        Fill = new SolidColorBrush(Colors.White),
                        Height = 2,
                        Width = 50,
                        HorizontalAlignment = HorizontalAlignment.Right,
                        VerticalAlignment = VerticalAlignment.Top
                    };
                    // Children stack top to bottom: high, rule, low.
                    spHiLo.Children.Add(tbHighTemperature);
                    spHiLo.Children.Add(rect);
                    spHiLo.Children.Add(tbLowTemperature);
                    gridInformationPanel.Children.Add(tbTemperature);
                    gridInformationPanel.Children.Add(spTempUnit);
                    gridInformationPanel.Children.Add(spHiLo);
                }
                else
                {
                    gridInformationPanel.Children.Add(tbTemperature);
                    gridInformationPanel.Children.Add(spTempUnit);
                }
                gridTop.Children.Add(gridInformationPanel);
                // Reads the field rather than the parameter; when called from GetUIElement both
                // are the same object.
                if (TileData.ImageBytes != null && TileData.ImageBytes.Length > 0)
                {
                    MemoryStream ms = new MemoryStream(TileData.ImageBytes);
                    BitmapImage bi = new BitmapImage();
                    // With no creation options the bitmap is decoded at once in SetSource instead
                    // of being deferred, so the picture is ready when the grid is arranged.
                    bi.CreateOptions = BitmapCreateOptions.None;
                    // Decoding to the tile's height of 336 alone keeps the picture's ratio and
                    // memory down for large pictures, which matters when this runs in a background
                    // agent; UniformToFill then crops the rest of a wider picture.
                    bi.DecodePixelHeight = TILE_HEIGHT;
                    bi.SetSource(ms);
                    mainGrid.Background = new ImageBrush()
                    {
                        ImageSource = bi,
                        Opacity = FrontImageOpacity,
                        Stretch = Stretch.UniformToFill
                    };
                }
                else
                {
                    // Alpha 200 of 255 makes the blue about 78 percent opaque.
                    mainGrid.Background = new SolidColorBrush()
                    {
                        Color = new System.Windows.Media.Color() { A = 200, R = 30, G = 144, B = 255 }
                    };
                }

                // Arranging to the fixed 336 by 336 rectangle lays the tree out at tile size.
                mainGrid.Arrange(new Rect(0, 0, TILE_WIDTH, TILE_HEIGHT));
                return mainGrid;

            }

            catch (Exception e)
            {
                // Any failure while building is logged under the label "MediumUIEl" and reported
                // to the caller as null, the same as missing data.
                BackgroundLogger.OnException("MediumUIEl", e);
                return null;
            }
        }

        /// <summary>
        /// Requires SetTileData to have stored a WeatherAppTileData first; the bytes are used by
        /// the next GetUIElement call.
        /// </summary>
        public override void SetImageBytes(byte[] imageBytes)
        {
            TileData.ImageBytes = imageBytes;
        }

        public override byte[] GetImageBytes()
        {
            return TileData.ImageBytes;
        }
    }
}
