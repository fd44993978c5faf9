// Stand-in for Silverlight's System.Windows.Media and its imaging: colours, brushes and bitmaps.
// Rendering is not rebuilt: an element renders to a bitmap of its size filled with its background
// (a colour, or a picture); pictures are decoded and JPEGs encoded by SkiaSharp.
using System;
using System.IO;
using System.Windows.Controls;
using SkiaSharp;

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b) => new Color { A = a, R = r, G = g, B = b };

        public override string ToString() => string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B);
    }

    public class FontFamily
    {
        public FontFamily(string familyName)
        {
            Source = familyName;
        }

        public string Source { get; }
    }

    public static class VisualTreeHelper
    {
        public static DependencyObject GetParent(DependencyObject reference) => (reference as FrameworkElement)?.Parent;
    }

    public static class Colors
    {
        public static Color White => Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF);
    }

    public abstract class Brush
    {
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush()
        {
        }

        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }

    public class ImageBrush : Brush
    {
        public ImageSource ImageSource { get; set; }
        public Stretch Stretch { get; set; } = Stretch.Fill;
    }

    public enum Stretch
    {
        None,
        Fill,
        Uniform,
        UniformToFill
    }

    public abstract class ImageSource
    {
    }

    public class Transform
    {
    }

    public sealed class MatrixTransform : Transform
    {
    }
}

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : ImageSource
    {
        internal SKBitmap Bitmap { get; set; }
        public int PixelWidth => Bitmap?.Width ?? 0;
        public int PixelHeight => Bitmap?.Height ?? 0;

        public void SetSource(Stream streamSource)
        {
            Bitmap = SKBitmap.Decode(streamSource) ?? throw new Exception("The image cannot be decoded");
        }
    }

    public class BitmapImage : BitmapSource
    {
        public BitmapImage()
        {
        }

        public BitmapImage(Uri uriSource)
        {
            UriSource = uriSource;
        }

        public Uri UriSource { get; set; }
    }

    public class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            Bitmap = new SKBitmap(pixelWidth, pixelHeight);
        }

        /// <summary>Draws the element (rendered as the constructor from an element does) at the top left.</summary>
        public void Render(UIElement element, Transform transform)
        {
            SKBitmap drawn = new WriteableBitmap(element, transform).Bitmap;
            if (drawn != null)
                using (SKCanvas canvas = new SKCanvas(Bitmap))
                    canvas.DrawBitmap(drawn, 0, 0);
        }

        public void Invalidate()
        {
        }

        /// <summary>Renders the element at its Width and Height, filled with its background.</summary>
        public WriteableBitmap(UIElement element, Transform transform)
        {
            FrameworkElement framework = element as FrameworkElement;
            int width = framework == null || double.IsNaN(framework.Width) ? 0 : (int)framework.Width;
            int height = framework == null || double.IsNaN(framework.Height) ? 0 : (int)framework.Height;
            if (width == 0 || height == 0)
                return;
            Bitmap = new SKBitmap(width, height);
            using (SKCanvas canvas = new SKCanvas(Bitmap))
                Fill(canvas, (element as Panel)?.Background, width, height);
        }

        static void Fill(SKCanvas canvas, Brush brush, int width, int height)
        {
            canvas.Clear(SKColors.Transparent);
            if (brush is SolidColorBrush solid)
                canvas.Clear(new SKColor(solid.Color.R, solid.Color.G, solid.Color.B, solid.Color.A));
            SKBitmap picture = ((brush as ImageBrush)?.ImageSource as BitmapSource)?.Bitmap;
            if (picture == null || picture.Width == 0 || picture.Height == 0)
                return;
            SKRect target = new SKRect(0, 0, width, height);
            if (((ImageBrush)brush).Stretch == Stretch.UniformToFill)
            {
                float scale = Math.Max((float)width / picture.Width, (float)height / picture.Height);
                float drawnWidth = picture.Width * scale, drawnHeight = picture.Height * scale;
                target = SKRect.Create((width - drawnWidth) / 2, (height - drawnHeight) / 2, drawnWidth, drawnHeight);
            }
            canvas.DrawBitmap(picture, target);
        }
    }

    public static class Extensions
    {
        /// <summary>Writes the bitmap, scaled to the given size, as a JPEG of the given quality.</summary>
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            using (SKBitmap scaled = bitmap.Bitmap.Resize(new SKImageInfo(targetWidth, targetHeight), SKFilterQuality.High))
            using (SKImage image = SKImage.FromBitmap(scaled))
            using (SKData data = image.Encode(SKEncodedImageFormat.Jpeg, quality))
                data.SaveTo(targetStream);
        }
    }
}
