/*
 * Turns weather tile data into JPEG images in isolated storage and returns isostore: URIs that
 * point to them. GetLocalImagePath picks a renderer from TileGeneratorFactory for the tile type.
 * Ordinary tiles render the renderer's UI element straight to a file. The lock screen path first
 * crops the renderer's image bytes to a front-sized block and hands that crop back to the
 * renderer, then pastes the rendered element onto the decoded background. The two bitmap fields
 * are shared between the crop and composite steps and are cleared once the composite is saved.
 * SetTileData must be called first, because it sets the data, folder and file name that every path
 * uses.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using ValmeTec.Phone.WeatherSharedServices.TileGenerators;

namespace ValmeTec.Phone.WeatherSharedServices
{
    public static class ImageConstants
    {
        public static int BlendThreshold = 240;
        public static double BlendRatio = 0.30;
        public static double BackOpacity = 0.80;
    }

    public class SingleTileGenerator
    {
        /// <summary>
        /// Scratch file for the lock screen crop; each lock screen run overwrites it and reads it
        /// back, and every instance uses the same path.
        /// </summary>
        private const string croppedImagePath = @"/Shared/ShellContent/cropped_lockscreen.jpg";

        private IsolatedStorageFile isolatedStorageFile = IsolatedStorageFile.GetUserStoreForApplication();
        private AppTileType TileType;
        private Object APPTileData;
        private string ImageFileName;
        private string ImageRootDir = "/Shared/ShellContent";
        private string Directory;

        /// <summary>
        /// Holds the rendered element only while it is being saved, then is set to null so the
        /// bitmap can be collected.
        /// </summary>
        private WriteableBitmap wbBack;
        /// <summary>
        /// Full-size background at backSize, created by whichever of the crop or composite steps
        /// finds it null, and cleared after the composite is saved.
        /// </summary>
        private WriteableBitmap lockScreenBitmap;
        /// <summary>
        /// Front-sized bitmap that first holds the crop and later the rendered element; it is
        /// created and cleared on the same terms as lockScreenBitmap.
        /// </summary>
        private WriteableBitmap mediumTileBitmap;

        public SingleTileGenerator(AppTileType tileType)
        {
            this.TileType = tileType;
        }

        /// <summary>
        /// Must be called before GetLocalImagePath or the path methods: tileName becomes the JPEG
        /// file name and tileId the subfolder under ImageRootDir.
        /// </summary>
        public void SetTileData(Object tileData, string tileName, string tileId)
        {
            this.APPTileData = tileData;
            this.ImageFileName = tileName;
            this.Directory = tileId;
        }

        /// <summary>
        /// Returns null when no renderer exists for the tile type, when a lock screen renderer
        /// lacks an image source or image bytes, when it yields no UI element, or when the write
        /// fails.
        /// </summary>
        public Uri GetLocalImagePath()
        {
            // get tile UI generator
            TileUIGeneratorBase tileGenerator = TileGeneratorFactory.GetTileGenerator(TileType);
            Uri source = null;

            if (tileGenerator == null)
            {
                return source;
            }

            tileGenerator.SetTileData(this.APPTileData);
            MemoryStream backImageSource = tileGenerator.GetImageSource();

            // Non lock screen tiles need a single render of the element; a null element leaves
            // source null.
            if (TileType != AppTileType.LOCKSCREEN)
            {
                UIElement uiElement = tileGenerator.GetUIElement();

                if (uiElement != null)
                {
                    // write tile image file to disk
                    source = this.WriteOneTileUIElementAsJpegToDisk(uiElement);
                }
            }
            else
            {
                byte[] fontImageLock = tileGenerator.GetImageBytes();

                if (backImageSource == null || fontImageLock == null || fontImageLock.Length <= 0)
                {
                    return null;
                }

                // Decodes the image bytes at backSize and saves the top-left front-sized block to
                // croppedImagePath, leaving both bitmap fields populated for the composite step.
                this.CropBackgroundImageAndSave(tileGenerator.GetImageBytes(), croppedImagePath,
                                                tileGenerator.GetBackSize(), tileGenerator.GetFrontSize());
                MemoryStream ms = new MemoryStream();

                // Reads the crop back from storage: the stream is sized to the file length and the
                // file is read straight into its buffer.
                using (IsolatedStorageFileStream isfs = new IsolatedStorageFileStream(croppedImagePath, FileMode.Open, IsolatedStorageFile.GetUserStoreForApplication()))
                {
                    ms.SetLength(isfs.Length);
                    isfs.Read(ms.GetBuffer(), 0, (int)isfs.Length);
                }

                // Gives the crop to the renderer as its image bytes and sets the data again, so
                // the following GetUIElement call builds on the crop.
                tileGenerator.SetImageBytes(ms.GetBuffer());
                tileGenerator.SetTileData(this.APPTileData);

                // Tile data is dropped after a lock screen run, so SetTileData must be called
                // again before another call.
                this.APPTileData = null;
                ms = null;


                // The element is rendered at frontSize and pasted over the background decoded from
                // backImageSource, which is mirrored first for right-to-left.
                UIElement uiElement = tileGenerator.GetUIElement();

                if (uiElement == null)
                {
                    return null;
                }

                // write tile image file to disk
                source = this.WriteOneTileUIElementAsJpegToDisk(uiElement,
                                backImageSource,
                                tileGenerator.GetBackSize(),
                                tileGenerator.GetFrontSize(),
                                tileGenerator.GetFlowDirection());


            }


            return source;
        }

        /// <summary>
        /// Example: with Directory "t1" and ImageFileName "wide" this gives
        /// "/Shared/ShellContent/t1/wide.jpg".
        /// </summary>
        public string GetImageFilePath()
        {
            return string.Format("{0}/{1}/{2}.jpg", ImageRootDir, Directory, ImageFileName);
        }

        public string GetImageDir()
        {
            return string.Format("{0}/{1}", ImageRootDir, Directory);
        }

        public Uri GetImageURI()
        {
            return new Uri(@"isostore:" + GetImageFilePath(), UriKind.Absolute);
        }

        /// <summary>
        /// Builds the same path pattern as GetImageFilePath but from the arguments, so it can check
        /// any tile's image without changing this instance; returns null if the file is absent.
        /// </summary>
        public Uri GetImageIfExists(string imageName, string tileId)
        {
            string path = string.Format("{0}/{1}/{2}.jpg", ImageRootDir, tileId, imageName);

            if (isolatedStorageFile.FileExists(path))
            {
                Uri uriToExistingImageFile = new Uri(@"isostore:" + path, UriKind.Absolute);
                return uriToExistingImageFile;
            }

            return null;
        }

        /// <summary>
        /// Renders the element at its own size, which sets the dimensions of the JPEG.
        /// </summary>
        public Uri WriteOneTileUIElementAsJpegToDisk(UIElement uiElement)
        {
            try
            {
                SharedUtils.TryFreeMemory();

                // present UI element to back Writeable Bitmap
                this.wbBack = new WriteableBitmap(uiElement, null);

                string dir = GetImageDir();
                if (!isolatedStorageFile.DirectoryExists(dir))
                {
                    isolatedStorageFile.CreateDirectory(dir);
                }

                string path = GetImageFilePath();

                SharedUtils.TryFreeMemory();
                // save to isolated storage as a .jpg file, overwriting as needed
                using (IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream(path, FileMode.Create, isolatedStorageFile))
                {
                    // With zero height nothing is written, but FileMode.Create has already emptied
                    // the file and its URI is still returned.
                    if (this.wbBack.PixelHeight > 0)
                    {
                        this.wbBack.Invalidate();

                        this.wbBack.SaveJpeg(fileStream, this.wbBack.PixelWidth, this.wbBack.PixelHeight, 0, 100);
                    }
                }

                // force bitmaps to be garbage collected.
                this.wbBack = null;
                uiElement = null;
                SharedUtils.TryFreeMemory();

                Uri imgUri = new Uri(@"isostore:" + path, UriKind.Absolute);
                return imgUri;
            }
            catch (Exception e)
            {
                // Any exception is logged under "TileImage" and reported to the caller as null.
                BackgroundLogger.OnException("TileImage", e);
                return null;
            }

        }

        public Uri WriteOneTileUIElementAsJpegToDisk(UIElement uiElement, MemoryStream source,
            Size backSize, Size frontSize, FlowDirection flowDirection)
        {
            try
            {
                string dir = GetImageDir();
                if (!isolatedStorageFile.DirectoryExists(dir))
                {
                    isolatedStorageFile.CreateDirectory(dir);
                }

                // Reuses the bitmap left by CropBackgroundImageAndSave when present, so its size
                // comes from that call.
                if (this.mediumTileBitmap == null)
                {
                    this.mediumTileBitmap = new WriteableBitmap((int)frontSize.Width, (int)frontSize.Height);
                }

                this.mediumTileBitmap.Render(uiElement, null);
                this.mediumTileBitmap.Invalidate();
                uiElement = null;
                SharedUtils.TryFreeMemory();

                if (this.lockScreenBitmap == null)
                {
                    this.lockScreenBitmap = new WriteableBitmap((int)backSize.Width, (int)backSize.Height);
                }

                // The background JPEG replaces whatever the reused bitmap held.
                this.lockScreenBitmap.LoadJpeg(source);
                if (flowDirection.Equals(FlowDirection.RightToLeft))
                {
                    this.ReverseBitmapRightToLeft(lockScreenBitmap, backSize);
                }

                // Copies the rendered element into the background's top rows, with rows and
                // columns both bounded by frontSize.Width. Example: with back width 480 and front
                // width 200, row 1 column 0 maps to index 480 left-to-right, or 480 + 480 - 200 =
                // 760 (column 280) right-to-left, which places the block against the right edge of
                // the mirrored background.
                int i, j;
                for (i = 0; i < (int)frontSize.Width; i++)
                {
                    for (j = 0; j < (int)frontSize.Width; j++)
                    {
                        if (flowDirection.Equals(FlowDirection.RightToLeft))
                        {
                            this.lockScreenBitmap.Pixels.SetValue(
                                    this.mediumTileBitmap.Pixels[(i * (int)frontSize.Width) + j],
                                    (i * (int)backSize.Width) + (j + (int)backSize.Width - (int)frontSize.Width));
                        }
                        else
                        {
                            this.lockScreenBitmap.Pixels.SetValue(
                                this.mediumTileBitmap.Pixels[(i * (int)frontSize.Width) + j],
                                (i * (int)backSize.Width) + j);
                        }
                    }
                }

                string path = GetImageFilePath();


                // save to isolated storage as a .jpg file, overwriting as needed
                using (IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream(path, FileMode.Create, isolatedStorageFile))
                {
                    if (this.lockScreenBitmap.PixelHeight > 0)
                    {
                        this.lockScreenBitmap.SaveJpeg(fileStream, this.lockScreenBitmap.PixelWidth, this.lockScreenBitmap.PixelHeight, 0, 100);
                    }
                }

                // force bitmaps to be garbage collected.
                this.lockScreenBitmap = null;
                // Because both fields are cleared, the next lock screen run allocates fresh
                // bitmaps at its own sizes.
                this.mediumTileBitmap = null;
                SharedUtils.TryFreeMemory();

                Uri imgUri = new Uri(@"isostore:" + path, UriKind.Absolute);
                return imgUri;
            }
            catch (Exception e)
            {
                // Failures are logged under "LockImage" and give null.
                BackgroundLogger.OnException("LockImage", e);
                return null;
            }
        }

        /// <summary>
        /// Mirrors each row in place by swapping columns from both ends. Example: width 5 runs j
        /// over 0 and 1, swapping columns 0 and 4, then 1 and 3, while column 2 stays.
        /// </summary>
        private void ReverseBitmapRightToLeft(WriteableBitmap lockScreenBitmap, Size size)
        {
            for (int i = 0; i < (int)size.Height; i++)
            {
                for (int j = 0; j < (int)size.Width / 2; j++)
                {
                    int head = ((int)size.Width * i) + j;
                    int tail = ((int)size.Width * i) + ((int)size.Width - 1 - j);
                    int mid = lockScreenBitmap.Pixels[head];
                    lockScreenBitmap.Pixels.SetValue(lockScreenBitmap.Pixels[tail], head);
                    lockScreenBitmap.Pixels.SetValue(mid, tail);
                }
            }
        }

        /// <summary>
        /// Decodes imageBytes into the shared background bitmap, then copies its top-left block,
        /// with rows and columns both bounded by frontSize.Width, into the front bitmap and saves
        /// it to path; both fields stay set for the composite step.
        /// </summary>
        private void CropBackgroundImageAndSave(byte[] imageBytes, string path, Size backSize, Size frontSize)
        {
            if (this.lockScreenBitmap == null)
            {
                this.lockScreenBitmap = new WriteableBitmap((int)backSize.Width, (int)backSize.Height);
            }
            this.lockScreenBitmap.LoadJpeg(new System.IO.MemoryStream(imageBytes));

            if (this.mediumTileBitmap == null)
            {
                this.mediumTileBitmap = new WriteableBitmap((int)frontSize.Width, (int)frontSize.Height);
            }
            for (int i = 0; i < (int)frontSize.Width; i++)
            {
                for (int j = 0; j < (int)frontSize.Width; j++)
                {
                    mediumTileBitmap.Pixels.SetValue(
                        this.lockScreenBitmap.Pixels[(i * (int)backSize.Width) + j],
                        (i * (int)frontSize.Width) + j);
                }
            }
            SaveWriteableBitmapToStorage(mediumTileBitmap, path);
        }

        /// <summary>
        /// Overwrites any file at path; Invalidate flushes pixel edits before encoding at quality
        /// 100, and zero height leaves the file empty.
        /// </summary>
        private void SaveWriteableBitmapToStorage(WriteableBitmap wb, string path)
        {
            // save to isolated storage as a .jpg file
            using (IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream(path, FileMode.Create, isolatedStorageFile))
            {
                if (wb.PixelHeight > 0)
                {
                    wb.Invalidate();

                    wb.SaveJpeg(fileStream, wb.PixelWidth, wb.PixelHeight, 0, 100);
                }
            }
        }
    }
}
