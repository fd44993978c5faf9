/*
 * Exposes one shared CommonResources instance through a static property, giving bindings a single
 * object to read string resources from.
 */
using System.Resources;
using System.Windows;
using ValmeTec.Phone.Common.Resources;

namespace ValmeTec.Phone.Common
{
    public class CommonStrings
    {
        private static CommonResources _commonResources = new CommonResources();

        /// <summary>
        /// Provides access to string resources.
        /// </summary>
        public static CommonResources CommonResources
        {
            get { return _commonResources; } 
        }
    }

}
