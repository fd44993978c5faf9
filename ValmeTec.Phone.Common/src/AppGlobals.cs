/*
 * Holds one public flag as mutable state, with no logic.
 */
namespace ValmeTec.Phone.Common
{
    public class AppGlobals
    {
        /// <summary>
        /// A plain field, false until a caller sets it.
        /// </summary>
        public bool RefreshCurrentPanelOnReturn;
    }
}
