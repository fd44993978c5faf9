/*
 * Template kinds; Flip and Default alias FLIP, so default(TileTemplateType) is FLIP.
 */
namespace BackgroundServices.TileManagement
{
    public enum TileTemplateType
    {
        FLIP,
        CYCLIC,
        ICONIC,
        Flip = FLIP,
        Default = FLIP
    }

}
