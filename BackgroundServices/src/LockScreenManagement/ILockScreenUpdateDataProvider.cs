/*
 * Contract for a source that supplies the data for one lock-screen update.
 */
using System.Windows;
using System.Windows.Controls;

namespace BackgroundServices.LockScreenManagement
{
    public interface ILockScreenUpdateDataProvider
    {
        LockScreenUpdateData GetLockScreenUpdateData();
    }
}
