// Stand-in for Silverlight's System.Windows.Markup: the language tag an element is shown in.
namespace System.Windows.Markup
{
    public sealed class XmlLanguage
    {
        XmlLanguage(string ietfLanguageTag)
        {
            IetfLanguageTag = ietfLanguageTag;
        }

        public string IetfLanguageTag { get; }

        public static XmlLanguage GetLanguage(string ietfLanguageTag) => new XmlLanguage(ietfLanguageTag);
    }
}
