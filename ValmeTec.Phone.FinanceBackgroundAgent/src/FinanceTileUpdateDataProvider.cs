/*
 * Builds the finance app's live tile content from a background agent. GetFullInstrument loads the
 * tile settings from isolated storage into static fields and picks the indices to show, falling
 * back to two built-in ones. UpdateAppTileData then draws the first index on the front and the
 * second on the back of the primary flip tile. GetTileUpdateDataForSecondaryTiles parses each
 * pinned tile's navigation query and returns update data. Both paths fetch quotes through
 * GetTileUIElementInfo, which keeps the last instrument and its parsed data in instance fields, so
 * back-to-back calls for the same instrument share one download; the static tileId picks the
 * folder IfFileExists searches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.IO.IsolatedStorage;
using System.Windows;
using BackgroundServices.TileManagement;
using Microsoft.Phone.Shell;
using BackgroundServices.Utils;
using ValmeTec.Phone.TileServices;
using ValmeTec.Phone.TileServices.Generators;


namespace ValmeTec.Phone.FinanceBackgroundAgent
{
  [CLSCompliantAttribute(false)]
  public class FinanceTileUpdateDataProvider : ITileUpdateDataProvider
  {
    private string locationId;
    /// <summary>
    /// Instrument whose quotes are held in tileData; while it is empty, tileData is still null, so
    /// the first call always downloads.
    /// </summary>
    string Inst = "";
    private string appTitle;
    /// <summary>
    /// These static settings are filled by GetFullInstrument; LivetilePermission gates both the
    /// primary and the secondary tile updates.
    /// </summary>
    public static string LiveTileRealTime;
    public static string MF_LiveTileRealTime;
    public static string LiveTileChart;
    public static string LiveTileData;
    public static bool LivetilePermission;
    /// <summary>
    /// Last tile id assigned by either update path; IfFileExists builds its lookup folder from it.
    /// </summary>
    public static string tileId;

    public FinanceTileUpdateDataProvider()
    {

    }
    /// <summary>
    /// Parsed quote data for Inst, set to null again whenever a fetch fails.
    /// </summary>
    TileData tileData;
    public List<IndicesSymbolInfo> GetFullInstrument()
    {
      bool useDefaults = true;
      object appsetting = null;
      GlobSettings globset;
      List<IndicesSymbolInfo> indicesList = null;
      IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
      // TryGetValue leaves the default (null or false) when a key is missing, so a missing
      // permission value reads as false and the tiles get reset.
      settings.TryGetValue<string>("LiveTileRealTime", out LiveTileRealTime);
      settings.TryGetValue<string>("MF_LiveTileRealTime", out MF_LiveTileRealTime);
      settings.TryGetValue<string>("LiveTileChart", out LiveTileChart);
      settings.TryGetValue<bool>("LiveTilePermission", out LivetilePermission);
      settings.TryGetValue<string>("LiveTileData", out LiveTileData);

      try
      {
        // If reading "LocAppTitle" throws after indicesList was set, the exception is swallowed,
        // useDefaults stays true and the defaults below replace everything.
        if (settings.TryGetValue<object>("GlobSettings", out appsetting) && appsetting is GlobSettings)
        {
          globset = appsetting as GlobSettings;
          indicesList = globset.HomePageIndices;  //traverse through each selected indices
          locationId = globset.currentMarket;
          appTitle = settings["LocAppTitle"] as string;
          useDefaults = false;
        }
      }
      catch (Exception)
      {
      }
      if (useDefaults)
      {
        locationId = "en-US";
        appTitle = "Finance";
        indicesList = new List<IndicesSymbolInfo>();
        indicesList.Add(new IndicesSymbolInfo("DJI", "126.10.!DJI.126.$INDU", "DOW"));
        indicesList.Add(new IndicesSymbolInfo("CCO", "126.10.@CCO.126.COMP", "NASDAQ"));
      }
      return indicesList;
    }
    public string EncodeInstrument(string Instrument)
    {
      return HttpUtility.UrlEncode(Instrument);
    }
      


    /// <summary>
    /// Draws the primary flip tile from the first two indices; with the permission off it resets
    /// the tiles instead.
    /// </summary>
    public void UpdateAppTileData()
    {
        TileUpdateData indicesPrimaryTileUpdate = new TileUpdateData();
        tileId = indicesPrimaryTileUpdate.TileId = TileConfigConstants.PrimaryTileId;
        indicesPrimaryTileUpdate.TileType = TileType.Primary;
        indicesPrimaryTileUpdate.TileTemplateType = TileTemplateType.Flip;
        // Must run before the permission check, because it is what loads LivetilePermission.
        List<IndicesSymbolInfo> indicesList = GetFullInstrument();
        if (LivetilePermission)
        {
            FlipTileData td = new FlipTileData();
            td.Title = appTitle;
            td.BackTitle = appTitle;
            // Each face image falls back to the bundled logo of matching size when no rendered
            // image file exists.
            td.WideBackgroundImage = GenerateBackgroundImage(indicesList[0].LocalizedShortName, TileSize.Wide, TileType.Primary, TileTemplateType.Flip, EncodeInstrument(indicesList[0].fullInstrument), "front", "/Assets/Logos/Finance_FlipCycle_Large.png", TileDataHelper.isPrimaryTile);
            td.BackgroundImage = GenerateBackgroundImage(indicesList[0].LocalizedShortName, TileSize.Medium, TileType.Primary, TileTemplateType.Flip, EncodeInstrument(indicesList[0].fullInstrument), "front", "/Assets/Logos/Finance_FlipCycle_Medium.png", TileDataHelper.isPrimaryTile);
            td.WideBackBackgroundImage = GenerateBackgroundImage(indicesList[1].LocalizedShortName, TileSize.Wide, TileType.Primary, TileTemplateType.Flip, EncodeInstrument(indicesList[1].fullInstrument), "back", "/Assets/Logos/Finance_FlipCycle_Large.png", TileDataHelper.isPrimaryTile);
            td.BackBackgroundImage = GenerateBackgroundImage(indicesList[1].LocalizedShortName, TileSize.Medium, TileType.Primary, TileTemplateType.Flip, EncodeInstrument(indicesList[1].fullInstrument), "back", "/Assets/Logos/Finance_FlipCycle_Medium.png", TileDataHelper.isPrimaryTile);
            // The first entry of ActiveTiles is taken as the app's primary tile; with no tiles
            // nothing is updated.
            ShellTile primaryTile = ShellTile.ActiveTiles.FirstOrDefault();
            if (primaryTile != null)
            {
                primaryTile.Update(td);
            }
            td = null;

        }
        else
        {
            TileReset.resetTiles();
        }
    }
    /// <summary>
    /// Created lazily on first use and shared by every caller in the process.
    /// </summary>
    static TileManagerHelper tlm;
    public static TileManagerHelper GetTileManagerHelperObject()
    {
        if (tlm == null)
        {
            tlm = new TileManagerHelper(TileCacheManager.Instance());
        }
        return tlm;
    }
    /// <summary>
    /// Renders one tile face, writes it as a JPEG under the primary tile's folder and returns an
    /// isostore URI to it, or the default image URI.
    /// </summary>
    public Uri GenerateBackgroundImage(string LocalizedShortName, TileSize tileSize, TileType tileType, TileTemplateType tileTemplateType, string instrument, string position, string defaultImage, string resultantType)
    {
        TileUIElementInfo elementInfo = GetTileUIElementInfo(LocalizedShortName, tileSize, tileType, tileTemplateType, resultantType, instrument, position);
        Uri url = null;
        if (elementInfo != null)
            if (elementInfo.UIElement != null)
            {
                GetTileManagerHelperObject().WriteOneTileUIElementAsJpegToDisk(TileConfigConstants.PrimaryTileId, elementInfo);
                // Collecting twice around WaitForPendingFinalizers also reclaims objects released
                // by finalizers before the next face is drawn.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();

            }
        // File names depend only on instrument, tile type, size and side, so an image written by
        // an earlier run is still used when this fetch failed.
        if (elementInfo != null && IfFileExists(elementInfo.ImageFileName))
           url = new Uri(string.Format("{0}{1}/{2}/{3}", TileConfigConstants.StorageScheme, TileConfigConstants.TileImageRootDir, TileConfigConstants.PrimaryTileId, elementInfo.ImageFileName));
        else
        {
            url = new Uri(defaultImage, UriKind.RelativeOrAbsolute);
        }
        return url;
        
    }


    /// <summary>
    /// The primary tile is drawn and updated by UpdateAppTileData, not through the tile cache, so
    /// there is no entry for it; TileManagerHelper.UpdateTile(null) does nothing.
    /// </summary>
    public TileUpdateData GetTileUpdateDataForPrimaryTile()
    {
      return null;
    }

    /// <summary>
    /// Only tiles with a query string are handled; watch list and currency converter tiles, and
    /// tiles whose fetch produced no element, are left out of the result.
    /// </summary>
    public IEnumerable<TileUpdateData> GetTileUpdateDataForSecondaryTiles()
    {
      IList<TileUpdateData> tileUpdateList = new List<TileUpdateData>();
      if (ShellTile.ActiveTiles != null && LivetilePermission)
      {
        foreach (ShellTile secondaryTile in ShellTile.ActiveTiles)
        {
          if (secondaryTile != null && secondaryTile.NavigationUri != null && !secondaryTile.NavigationUri.Equals("/"))
          {
            TileUpdateData data = new TileUpdateData();
            FlipTileDataWrapper tileInfo = new FlipTileDataWrapper();
            // Takes the text after the first '?', then splits it into name=value pairs; unknown
            // keys are ignored.
            string parameters = secondaryTile.NavigationUri.ToString().Split(new char[] { '?' })[1];
            string[] pars = parameters.Split(new char[] { '&' });
            string name = null;
            string entity = null;
            string localName = null;
            string dest = null;
            string panel = null;
            string queryEntity = null;
            string shortName = null;
             if(pars != null)
             {
               foreach (string p in pars)
               {
                 string[] param = p.Split(new char[] { '=' });
                 switch (param[0])
                 {
                   case "name":
                     name = param[1];
                     break;
                   case "entity":
                     entity = param[1];
                     break;
                   case "LocalName":
                     localName = param[1];
                     break;
                   case "dest":
                     dest = param[1];
                     break;
                   case "panel":
                     panel = param[1];
                     break;
                   case "decodedentity":
                     queryEntity = param[1];
                     break;
                   case "indexShortName":
                     shortName = param[1];
                     break;
                 }
               }
             }
             // Example: dest=MainPage and panel=WatchList give "MainPageWatchList", which skips
             // the tile; this same string also serves as the resultant type passed on for data
             // lookup.
             string notSupportedCards = dest + panel;
            switch(notSupportedCards)
             {
               case "MainPageWatchList":
               case "MainPageCurrencyConverter":
                break;
               default:
                  // Titles prefer LocalName over name; index tiles are cut to 17 characters with
                  // an ellipsis, others are camel-cased.
                  if (!string.IsNullOrEmpty(localName))
                    if (notSupportedCards == TileDataHelper.isIndex)
                        tileInfo.Title = TileReset.AddEllipsisAfter(HttpUtility.UrlDecode(localName), 17);
                    else
                      tileInfo.Title = TileReset.ToCamelCase(HttpUtility.UrlDecode(localName));
                  else
                  {
                    if (notSupportedCards == TileDataHelper.isIndex)
                    {
                        tileInfo.Title = TileReset.AddEllipsisAfter(HttpUtility.UrlDecode(name), 17);
                        // For index tiles, the truncated short name replaces name and becomes the
                        // label passed to the renderer below.
                        name = TileReset.AddEllipsisAfter(HttpUtility.UrlDecode(shortName), 17);
                    }
                    else
                      tileInfo.Title = TileReset.ToCamelCase(HttpUtility.UrlDecode(name));
                  }
                 // The tile id comes from the decodedentity parameter, while the entity parameter
                 // is passed as the instrument for the quote request.
                 tileId = data.TileId = queryEntity;
                TileUIElementInfo elementInfo = GetTileUIElementInfo(HttpUtility.UrlDecode(name), TileSize.Medium, TileType.Secondary, TileTemplateType.Flip, notSupportedCards, entity, "back");
                 tileInfo.BackgroundImageInfo = elementInfo;
                 data.TileId = queryEntity;
                 data.TileType = TileType.Secondary;
                 data.TileTemplateType = TileTemplateType.Flip;
                 data.TileInfo = tileInfo;
                // A null UIElement means the fetch or rendering failed, so the tile keeps its
                // current content.
                if (elementInfo != null)
                    if (elementInfo.UIElement != null)
                        tileUpdateList.Add(data);
                break;
               
             }
          }
        }
      }
      return tileUpdateList;
    }
    /// <summary>
    /// Looks in TileImageRootDir/tileId, so the result depends on which update last set the static
    /// tileId.
    /// </summary>
    public static bool IfFileExists(string img)
    {
   
      string fileName = string.Format("{0}/{1}/{2}", TileConfigConstants.TileImageRootDir,tileId,img);
        using (IsolatedStorageFile appStorage = IsolatedStorageFile.GetUserStoreForApplication())
        {
            if (appStorage.FileExists(fileName))
                return true;
            else
                return false;

        }
    }
      /// <summary>
      /// Time-to-live of the last response, reused for calls served from cached data.
      /// </summary>
      TimeSpan? timeSpanToLive;
    /// <summary>
    /// Fetches and parses quotes for Instrument unless they are already cached, then builds the
    /// tile UI element; the returned info always carries an image file name.
    /// </summary>
    private TileUIElementInfo GetTileUIElementInfo(string shortName, TileSize tileSize, TileType tileType, TileTemplateType tileTemplateType, string resultantType, string Instrument = "139.10.1",string side="front" )
    {
      
      string html;
      TileUIElementInfo UIElementinfo = new TileUIElementInfo();
      // Example: a secondary, medium back face gets "<hash>_Secondary_Mediumback" plus the image
      // extension; the hash is the instrument string's GetHashCode.
      UIElementinfo.ImageFileName = string.Concat(Instrument.GetHashCode().ToString(), "_", tileType, "_", tileSize, side, TileConfigConstants.ImageExtension);
      // The cache key is compared case-insensitively; a different instrument, or no data yet,
      // triggers a new request.
      if (!Inst.Equals(Instrument, StringComparison.OrdinalIgnoreCase) || tileData == null)
      {
          Inst = Instrument;
         string url = TileDataHelper.GetRealTimeQuotesourceUrl(Instrument, resultantType);
        var resultAsyncTask = TileHTTPHelper.GetAsync(url);
        // Blocks on the task; a request that gets no answer, as with no network, is handled like
        // a failed one below.
        HttpResponseMessage response = null;
        // A failed task surfaces as an AggregateException from Result; response then stays null.
        try { response = resultAsyncTask.Result; } catch (AggregateException) { }
        var result = response?.StatusCode;
        resultAsyncTask = null;
        if (result == System.Net.HttpStatusCode.OK && response != null)
        {
            html = TileHTTPHelper.GetContentAsStringAsync(response);
            tileData = TileDataHelper.GetTileData(html, shortName,resultantType);
        }
        else
        {
          // No data for this instrument: drop the last one's, or the next face of this
          // instrument would show it.
          tileData = null;
          // The info returned here has a file name but no UIElement, which callers treat as "no
          // fresh image".
          return UIElementinfo;
        }

        timeSpanToLive = TileHTTPHelper.GetTTL(response);
        response = null;
      }

          if (Instrument != null)
              UIElementinfo.UIElement = TileUIGeneratorFactory.GetTileUIGenerator(tileSize, tileType, tileTemplateType, Instrument, shortName, tileData.ImageUrl).CreateTileUIElement(tileData, resultantType);
          else
              UIElementinfo.UIElement = null;
              // Without a TTL header value the element never expires.
              UIElementinfo.TTL = timeSpanToLive.HasValue ? System.DateTime.Now.Add(timeSpanToLive.Value) : DateTime.MaxValue;
      return UIElementinfo;
    }
  }
}
