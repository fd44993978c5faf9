/*
 * Renders a tile's UI elements to JPEG files, stores its TileUpdateData in application settings
 * and then applies it to the tile. UpdateTile writes the images for the template, replaces the
 * settings entry under the TileId, and asks TileUpdateHelper to rebuild the tile from that cache.
 * Each image is rendered on the UI dispatcher while the calling thread waits on an event. The
 * element is cleared after it is rendered, so the stored data keeps only file names and TTLs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;

namespace BackgroundServices.TileManagement
{
    public class TileManagerHelper
    {
        private IsolatedStorageFile isolatedStorageFile;
        TileCacheManager tileCacheManager;
        public TileManagerHelper(TileCacheManager tileCacheManager)
        {
            isolatedStorageFile = IsolatedStorageFile.GetUserStoreForApplication();
            this.tileCacheManager = tileCacheManager;
        }

        public void UpdateTile(TileUpdateData tileUpdateData)
        {
            // ICONIC templates write no images; they are still saved, and the update below leaves
            // their tile as it is.
            if (tileUpdateData != null && tileUpdateData.TileInfo != null)
            {
                switch (tileUpdateData.TileTemplateType)
                {
                    case TileTemplateType.CYCLIC:
                        WriteCyclicTileImageUIElementsAsJpegToDisk(tileUpdateData);
                        break;
                    case TileTemplateType.FLIP:
                        WriteFlipTileImageUIElementsAsJpegToDisk(tileUpdateData);
                        break;
                }


                IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
                // Remove comes before Add because Add throws when the key already exists; the lock
                // guards this pair on the shared settings object.
                lock (settings)
                {
                    if (settings.Contains(tileUpdateData.TileId))
                        settings.Remove(tileUpdateData.TileId);
                    settings.Add(tileUpdateData.TileId, tileUpdateData);
                }
                // Runs after the store, so the tile is rebuilt from the entry just saved, with its
                // images already written to disk.
                new TileUpdateHelper(tileCacheManager).UpdateTile(tileUpdateData.TileId);
            }
        }

        private void WriteFlipTileImageUIElementsAsJpegToDisk(TileUpdateData tileUpdateData)
        {
            if (tileUpdateData == null)
                return;

            string tileId = tileUpdateData.TileId;
            // Any of the five images may be null; WriteOneTileUIElementAsJpegToDisk skips null
            // infos and infos without an element.
            FlipTileDataWrapper flipTileData = (FlipTileDataWrapper)tileUpdateData.TileInfo;

            WriteOneTileUIElementAsJpegToDisk(tileId, flipTileData.BackBackgroundImageInfo);
            WriteOneTileUIElementAsJpegToDisk(tileId, flipTileData.BackgroundImageInfo);
            WriteOneTileUIElementAsJpegToDisk(tileId, flipTileData.SmallBackgroundImageInfo);
            WriteOneTileUIElementAsJpegToDisk(tileId, flipTileData.WideBackBackgroundImageInfo);
            WriteOneTileUIElementAsJpegToDisk(tileId, flipTileData.WideBackgroundImageInfo);
        }

        private void WriteCyclicTileImageUIElementsAsJpegToDisk(TileUpdateData tileUpdateData)
        {
            CyclicTileDataWrapper cyclicTileData = (CyclicTileDataWrapper)tileUpdateData.TileInfo;
            foreach(TileUIElementInfo cycleImageUIElementInfo in cyclicTileData.CycleImageUIElementInfos)
             {
                  WriteOneTileUIElementAsJpegToDisk(tileUpdateData.TileId, cycleImageUIElementInfo);
             }
        }

        /// <summary>
        /// Blocks the caller until the dispatcher has run the write, so it must not be called on
        /// the dispatcher thread, which would then wait for work it cannot run. An exception inside
        /// the write is raised on the dispatcher, not here, and the finally block still releases
        /// the caller.
        /// </summary>
        public void WriteOneTileUIElementAsJpegToDisk(string tileId, TileUIElementInfo tileUIElementInfo)
        {
            if (tileUIElementInfo == null || tileUIElementInfo.UIElement == null)
                return;

            Action action = () =>
            {
                try
                {

                    WriteableBitmap writeableBitmap = new WriteableBitmap(tileUIElementInfo.UIElement, null);

                    string tileFolderPath = string.Format(@"{0}/{1}", TileConfigConstants.TileImageRootDir, tileId);

                    if (!isolatedStorageFile.DirectoryExists(tileFolderPath))
                        isolatedStorageFile.CreateDirectory(tileFolderPath);

                    // For tile "T1" and file "b.jpg" this is /Shared/ShellContent/T1/b.jpg;
                    // FileMode.Create overwrites an older image.
                    string filePath = string.Format(@"{0}/{1}/{2}", TileConfigConstants.TileImageRootDir, tileId, tileUIElementInfo.ImageFileName);
                    IsolatedStorageFileStream file = new IsolatedStorageFileStream(filePath, FileMode.Create, isolatedStorageFile);

                    // A bitmap of zero height writes nothing and leaves an empty file.
                    if (writeableBitmap.PixelHeight > 0)
                    {
                        Extensions.SaveJpeg(writeableBitmap, file, writeableBitmap.PixelWidth, writeableBitmap.PixelHeight, 0, TileConfigConstants.JpegQuality);
                    }

                    file.Close();
                    // Clearing the element makes a later call with this info return early and
                    // keeps UI objects out of the data that UpdateTile saves to settings
                    // afterwards.
                    tileUIElementInfo.UIElement = null;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            };

            ManualResetEvent evt = new ManualResetEvent(false);

            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                try
                {
                    action();
                }
                finally
                {
                    evt.Set();
                }
            });

            evt.WaitOne();

        }
    }
}
