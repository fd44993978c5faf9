/*
 * Supplies fixed About data without reading the manifest or configuration, passing the fields in
 * the same order AboutProvider uses.
 */
namespace ValmeTec.Phone.Common.Providers
{
    using ValmeTec.Phone.Common.ViewModels;

    public class MockAboutProvider : IAboutProvider
    {
        public AboutSettingsData GetData()
        {
            return new AboutSettingsData(
                "XYZ App",
                "1.0.0.0",
                "ABC Corp", 
                "ABC", 
                "http://go.microsoft.com/fwlink/?LinkID=248241",
                "http://go.microsoft.com/fwlink/?LinkID=248241",
                "http://go.microsoft.com/fwlink/?LinkID=248241",
                "http://go.microsoft.com/fwlink/?LinkID=248241",
                "ICPNumber123");
        }
    }    
}
