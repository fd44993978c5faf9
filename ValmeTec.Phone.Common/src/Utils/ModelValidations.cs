/*
 * Checks that parsed cluster models carry the members views rely on, returning false instead of
 * throwing.
 */
namespace ValmeTec.Phone.Common.Utils
{
    using ValmeTec.Client.Types.ClusterGroupJson;

    public sealed class ModelValidations
    {
        public static bool ValidateHero(HeroView hero)
        {
            bool retVal = true;
            // Requires the whole chain down to the image array; an empty Images array still
            // passes.
            if (hero == null || hero.Content == null || hero.Content.Headline == null || hero.HeroImage == null || hero.HeroImage.Image == null || hero.HeroImage.Image.Images == null)
            {
                return false;
            }

            return retVal;
        }

        public static bool ValidateEntityList(EntityListView entityListView)
        {
            bool retVal = true;
            // Only the category name is checked, so a list with no entities is valid.
            if (entityListView == null || entityListView.CategoryName == null)
            {
                return false;
            }

            return retVal;
        }
    }
}
