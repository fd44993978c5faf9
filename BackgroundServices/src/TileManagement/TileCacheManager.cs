/*
 * Turns tile data saved in application settings back into platform tile data, dropping any image
 * whose TTL has passed. One shared instance wraps IsolatedStorageSettings.ApplicationSettings, the
 * store that TileManagerHelper writes each TileUpdateData into under its TileId.
 * GetUnexpiredTileUpdateData looks the id up and then picks the flip or cycle builder by template
 * type. Each builder copies text fields as they are and turns every image that is still valid into
 * an isostore URI under the tile's own folder.
 */
using Microsoft.Phone.Shell;
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Net.NetworkInformation;

namespace BackgroundServices.TileManagement
{
    public class TileCacheManager
    {
        /// <summary>
        /// The app-wide settings store, keyed by tile id, whose values are TileUpdateData objects.
        /// </summary>
        IsolatedStorageSettings tileUpdateDataEntries;

        /// <summary>
        /// Built once, eagerly. The constructor is private and Instance() returns this field, so
        /// every caller shares one cache.
        /// </summary>
        private static TileCacheManager instance = new TileCacheManager();

        private TileCacheManager()
        {
            tileUpdateDataEntries = IsolatedStorageSettings.ApplicationSettings;
        }

        public static TileCacheManager Instance()
        {
            return instance;
        }

        public ShellTileData GetUnexpiredTileUpdateData(string tileId)
        {
            TileUpdateData tileUpdateData = null;
            // An unknown id leaves tileUpdateData null, and no data is returned for it.
            if (!tileUpdateDataEntries.TryGetValue(tileId, out tileUpdateData))
                return null;

            ShellTileData tileData = null;
            // ICONIC matches no case, so the method returns null, which TileUpdateHelper treats as
            // nothing to update.
            switch (tileUpdateData.TileTemplateType)
            {
                case TileTemplateType.FLIP:
                    tileData = GetUnexpiredFlipTileData(tileUpdateData);
                    break;
                case TileTemplateType.CYCLIC:
                    tileData = GetUnexpiredCyclicTileData(tileUpdateData);
                    break;
            }
            return tileData;
        }

        private CycleTileData GetUnexpiredCyclicTileData(TileUpdateData tileUpdateData)
        {
            CycleTileData tileData = new CycleTileData();

            // The cast throws InvalidCastException if TileInfo was stored as another wrapper type,
            // so the template type and the wrapper must agree.
            CyclicTileDataWrapper cyclicTileDataWrapper = (CyclicTileDataWrapper)tileUpdateData.TileInfo;

            tileData.Title = cyclicTileDataWrapper.Title;
            tileData.Count = cyclicTileDataWrapper.Count;

            // An image counts as unexpired only while now is strictly earlier than its TTL. With a
            // TTL of 10:00, a time of 09:59 yields the image, while 10:00 yields none.
            if (cyclicTileDataWrapper.SmallBackgroundImageUIElementInfo != null && DateTime.Compare(DateTime.Now, cyclicTileDataWrapper.SmallBackgroundImageUIElementInfo.TTL) < 0)
            {
                // With TileId "T1" and file "s.jpg" this gives
                // isostore:/Shared/ShellContent/T1/s.jpg, the path TileManagerHelper wrote the
                // JPEG to.
                tileData.SmallBackgroundImage = new Uri(string.Format("{0}{1}/{2}/{3}",
                    TileConfigConstants.StorageScheme,
                    TileConfigConstants.TileImageRootDir,
                    tileUpdateData.TileId,
                    cyclicTileDataWrapper.SmallBackgroundImageUIElementInfo.ImageFileName), UriKind.Absolute);
            }



            // Expired cycle images are dropped, so the list is empty when all of them have lapsed;
            // CycleImageUIElementInfos itself must not be null.
            IList<Uri> cycleUris = new List<Uri>();
            foreach (TileUIElementInfo tileUIElementInfo in cyclicTileDataWrapper.CycleImageUIElementInfos)
            {
                if (DateTime.Compare(DateTime.Now, tileUIElementInfo.TTL) < 0)
                {
                    cycleUris.Add(new Uri(string.Format("{0}{1}/{2}/{3}",
                        TileConfigConstants.StorageScheme,
                        TileConfigConstants.TileImageRootDir,
                        tileUpdateData.TileId,
                        tileUIElementInfo.ImageFileName), UriKind.Absolute));
                }
            }

            tileData.CycleImages = cycleUris;
            
            return tileData;
        }

        private FlipTileData GetUnexpiredFlipTileData(TileUpdateData tileUpdateData)
        {
            FlipTileData tileData = new FlipTileData();

            FlipTileDataWrapper flipTileDataWrapper = (FlipTileDataWrapper)tileUpdateData.TileInfo;
            
            // A null or empty title becomes an empty string, so the title property is always
            // assigned.
            if (!string.IsNullOrEmpty(flipTileDataWrapper.Title))
                tileData.Title = flipTileDataWrapper.Title;
            else
                tileData.Title = "";

            if (!string.IsNullOrEmpty(flipTileDataWrapper.BackTitle))
                tileData.BackTitle = flipTileDataWrapper.BackTitle;
            else
                tileData.BackTitle = "";


            // Back content is copied as stored, null included, with no TTL check.
            tileData.BackContent = flipTileDataWrapper.BackContent;
            tileData.WideBackContent = flipTileDataWrapper.WideBackContent;

            // Each image below is set only when its info is present and unexpired; otherwise that
            // property is left unset.
            if (flipTileDataWrapper.BackBackgroundImageInfo != null && DateTime.Compare(DateTime.Now, flipTileDataWrapper.BackBackgroundImageInfo.TTL) < 0)
            {
                tileData.BackBackgroundImage = new Uri(string.Format("{0}{1}/{2}/{3}",
                    TileConfigConstants.StorageScheme,
                    TileConfigConstants.TileImageRootDir,
                    tileUpdateData.TileId,
                    flipTileDataWrapper.BackBackgroundImageInfo.ImageFileName), UriKind.Absolute);
            }

            if (flipTileDataWrapper.BackgroundImageInfo != null && DateTime.Compare(DateTime.Now, flipTileDataWrapper.BackgroundImageInfo.TTL) < 0)
            {
                tileData.BackgroundImage = new Uri(string.Format("{0}{1}/{2}/{3}",
                    TileConfigConstants.StorageScheme,
                    TileConfigConstants.TileImageRootDir,
                    tileUpdateData.TileId,
                    flipTileDataWrapper.BackgroundImageInfo.ImageFileName), UriKind.Absolute);
            }

            if (flipTileDataWrapper.SmallBackgroundImageInfo != null && DateTime.Compare(DateTime.Now, flipTileDataWrapper.SmallBackgroundImageInfo.TTL) < 0)
            {
                tileData.SmallBackgroundImage = new Uri(string.Format("{0}{1}/{2}/{3}",
                    TileConfigConstants.StorageScheme,
                    TileConfigConstants.TileImageRootDir,
                    tileUpdateData.TileId,
                    flipTileDataWrapper.SmallBackgroundImageInfo.ImageFileName), UriKind.Absolute);
            }


            if (flipTileDataWrapper.WideBackBackgroundImageInfo != null && DateTime.Compare(DateTime.Now, flipTileDataWrapper.WideBackBackgroundImageInfo.TTL) < 0)
            {
                tileData.WideBackBackgroundImage = new Uri(string.Format("{0}{1}/{2}/{3}",
                    TileConfigConstants.StorageScheme,
                    TileConfigConstants.TileImageRootDir,
                    tileUpdateData.TileId,
                    flipTileDataWrapper.WideBackBackgroundImageInfo.ImageFileName), UriKind.Absolute);
            }

            if (flipTileDataWrapper.WideBackgroundImageInfo != null && DateTime.Compare(DateTime.Now, flipTileDataWrapper.WideBackgroundImageInfo.TTL) < 0)
            {
                tileData.WideBackgroundImage = new Uri(string.Format("{0}{1}/{2}/{3}",
                    TileConfigConstants.StorageScheme,
                    TileConfigConstants.TileImageRootDir,
                    tileUpdateData.TileId,
                    flipTileDataWrapper.WideBackgroundImageInfo.ImageFileName), UriKind.Absolute);
            }

            return tileData;
        }



    }
}
