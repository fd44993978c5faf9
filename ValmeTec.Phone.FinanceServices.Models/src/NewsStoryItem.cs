/*
 * Describes a news story keyed by Identifier through IIdentifierModel; each property carries an
 * attribute from the common library's Mock namespace, and the class has no logic of its own.
 */
using ValmeTec.Phone.Common.Mock;
using ValmeTec.Phone.Common.ViewModels;

namespace ValmeTec.Phone.FinanceServices.Models
{
    public class NewsStoryItem : IIdentifierModel
    {
        [Word]
        public string Identifier { get; set; }

        [Sentence]
        public string Title { get; set; }

        [Url(false)]
        public string Image { get; set; }

        [Sentence]
        public string Headline { get; set; }

        [Sentence(2)]
        public string Attribution { get; set; }

        [Paragraph]
        public string Abstract { get; set; }
    }
}
