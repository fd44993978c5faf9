/*
 * Tile content keyed by TileId and stored in application settings. The KnownType attributes let
 * data-contract serialization restore the flip or cyclic wrapper held in TileInfo.
 */
using System.Runtime.Serialization;
using System.Windows;
using BackgroundServices.Utils;

namespace BackgroundServices.TileManagement
{
    [KnownType(typeof(CyclicTileDataWrapper))]
    [KnownType(typeof(FlipTileDataWrapper))]
    public class TileUpdateData
    {
        public string TileId { get; set; }

        public TileType TileType{ get; set; }

        public TileTemplateType TileTemplateType { get; set; }

        [DataMember]
        public TileDataWrapper TileInfo { get; set; }
    }
}
