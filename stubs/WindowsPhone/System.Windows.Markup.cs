// Stand-in for Silverlight's System.Windows.Markup: the language an element is shown in (text is not
// drawn here, so it holds nothing more).
namespace System.Windows.Markup
{
    public sealed class XmlLanguage
    {
        public static XmlLanguage GetLanguage(string ietfLanguageTag) => new XmlLanguage();
    }
}
