/*
 * Picks a tile renderer from the size and one further selector, and returns null for any
 * combination it does not handle. For Wide, only the Default template yields a renderer, and
 * tileType is ignored. For Medium, only Primary and Secondary yield one, and the template is
 * ignored. Instrument is checked only for null: a non-null value makes the wide renderer download
 * imageUrl, while a null value leaves it image-less. A name is passed through only for Medium
 * Secondary, and only when it is non-empty. Medium Primary always gets an unnamed renderer, which
 * takes its name from the tile data.
 */
using BackgroundServices.TileManagement;
using System;
namespace ValmeTec.Phone.TileServices.Generators
{
    public class TileUIGeneratorFactory
    {
        public static BaseTileUIGenerator GetTileUIGenerator(TileSize tileSize, TileType tileType, TileTemplateType tileTemplateType, string Instrument = null, string name = null, String imageUrl = null)
        {
            BaseTileUIGenerator baseTileUIGenerator = null;

            switch (tileSize)
            {
                case TileSize.Wide:
                    switch (tileTemplateType)
                    {
                        case TileTemplateType.Default:
                            if (Instrument != null)
                            {
                                baseTileUIGenerator = new LargePrimaryFlipTileUIGenerator(imageUrl);
                            }
                            else
                            {
                                baseTileUIGenerator = new LargePrimaryFlipTileUIGenerator();
                            }
                            break;
                        default:
                            break;
                    }
                    break;
                case TileSize.Medium:
                    switch (tileType)
                    {
                        case TileType.Primary:
                            baseTileUIGenerator = new MediumPrimaryFlipTileUIGenerator();
                            break;
                        case TileType.Secondary:
                            if (!string.IsNullOrEmpty(name))
                            {
                                baseTileUIGenerator = new MediumPrimaryFlipTileUIGenerator(name);
                            }
                            else
                            {
                                baseTileUIGenerator = new MediumPrimaryFlipTileUIGenerator();
                            }
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }

            return baseTileUIGenerator;
        }
    }
}
