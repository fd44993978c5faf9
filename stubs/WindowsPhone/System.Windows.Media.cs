// Stand-in for Silverlight's System.Windows.Media and its imaging: colours, brushes and bitmaps.
// Rendering is not rebuilt: an element renders to a bitmap of its size filled with its background
// (a colour, or a picture); pictures are decoded and JPEGs encoded by SkiaSharp.
using System;
using System.IO;
using System.Runtime.InteropServices;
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
        public static Color Black => Color.FromArgb(0xFF, 0x00, 0x00, 0x00);
        public static Color White => Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF);
        public static Color Red => Color.FromArgb(0xFF, 0xFF, 0x00, 0x00);
    }

    public abstract class Brush
    {
        public double Opacity { get; set; } = 1.0;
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
    public enum BitmapCreateOptions
    {
        None = 0,
        DelayCreation = 2,
        IgnoreImageCache = 8,
        BackgroundCreation = 16
    }

    public abstract class BitmapSource : ImageSource
    {
        internal SKBitmap Bitmap { get; set; }
        public int PixelWidth => Bitmap?.Width ?? 0;
        public int PixelHeight => Bitmap?.Height ?? 0;

        public virtual void SetSource(Stream streamSource)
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
        public BitmapCreateOptions CreateOptions { get; set; }
        public int DecodePixelWidth { get; set; }
        public int DecodePixelHeight { get; set; }

        /// <summary>
        /// As on the phone, both decode sizes give exactly that size, and one of them gives that side
        /// with the other scaled to keep the picture's ratio.
        /// </summary>
        public override void SetSource(Stream streamSource)
        {
            base.SetSource(streamSource);
            if (DecodePixelWidth <= 0 && DecodePixelHeight <= 0)
                return;
            double ratio = (double)Bitmap.Width / Bitmap.Height;
            int width = DecodePixelWidth > 0 ? DecodePixelWidth : Math.Max(1, (int)Math.Round(DecodePixelHeight * ratio));
            int height = DecodePixelHeight > 0 ? DecodePixelHeight : Math.Max(1, (int)Math.Round(DecodePixelWidth / ratio));
            Bitmap = Bitmap.Resize(Bitmap.Info.WithSize(width, height), SKFilterQuality.High);
        }
    }

    public class WriteableBitmap : BitmapSource
    {
        int[] pixels;

        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            UsePixels(new int[pixelWidth * pixelHeight], pixelWidth, pixelHeight);
        }

        /// <summary>
        /// Premultiplied ARGB, one int a pixel, row by row. The array is the bitmap's own memory,
        /// so what is written to it is what is saved.
        /// </summary>
        public int[] Pixels
        {
            get
            {
                if (pixels == null && Bitmap != null)
                    UsePixels(new int[Bitmap.Width * Bitmap.Height], Bitmap.Width, Bitmap.Height);
                return pixels;
            }
        }

        /// <summary>Nothing to redraw: the pixels are the bitmap's own memory.</summary>
        public void Invalidate()
        {
        }

        /// <summary>Renders the element at its Width and Height onto the bitmap's top left corner.</summary>
        public void Render(UIElement element, Transform transform)
        {
            FrameworkElement framework = element as FrameworkElement;
            if (framework == null || double.IsNaN(framework.Width) || double.IsNaN(framework.Height) || Pixels == null)
                return;
            using (SKCanvas canvas = new SKCanvas(Bitmap))
            {
                canvas.ClipRect(new SKRect(0, 0, (float)framework.Width, (float)framework.Height));
                Fill(canvas, (element as Panel)?.Background, (int)framework.Width, (int)framework.Height);
            }
        }

        /// <summary>Replaces the bitmap with the picture, at the picture's size.</summary>
        internal void Load(SKBitmap picture)
        {
            UsePixels(new int[picture.Width * picture.Height], picture.Width, picture.Height, picture);
        }

        /// <summary>Makes a pinned array the bitmap's memory, holding what the bitmap showed so far.</summary>
        void UsePixels(int[] values, int width, int height, SKBitmap shown = null)
        {
            shown = shown ?? Bitmap;
            GCHandle handle = GCHandle.Alloc(values, GCHandleType.Pinned);
            SKBitmap bitmap = new SKBitmap();
            bitmap.InstallPixels(new SKImageInfo(width, height, SKColorType.Bgra8888, SKAlphaType.Premul),
                handle.AddrOfPinnedObject(), width * 4, (address, context) => handle.Free(), null);
            if (shown != null)
                using (SKCanvas canvas = new SKCanvas(bitmap))
                    canvas.DrawBitmap(shown, 0, 0);
            pixels = values;
            Bitmap = bitmap;
        }

        /// <summary>Renders the element at its Width and Height, filled with its background.</summary>
        public WriteableBitmap(UIElement element, Transform transform)
        {
            FrameworkElement framework = element as FrameworkElement;
            int width = framework == null || double.IsNaN(framework.Width) ? 0 : (int)framework.Width;
            int height = framework == null || double.IsNaN(framework.Height) ? 0 : (int)framework.Height;
            if (width == 0 || height == 0)
                return;
            UsePixels(new int[width * height], width, height);
            Render(element, transform);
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

        /// <summary>Decodes a JPEG into the bitmap, which takes the picture's size.</summary>
        public static void LoadJpeg(this WriteableBitmap bitmap, Stream sourceStream)
        {
            bitmap.Load(SKBitmap.Decode(sourceStream) ?? throw new Exception("The image cannot be decoded"));
        }
    }
}
