// Stand-in for the Microsoft.CSS.Core style-sheet parser: the members 009's theme code reads, filled
// by the ExCSS parser. Each rule set has its selectors (split into simple selectors) and its
// declarations (property name and the value as written).
using System.Collections.Generic;
using System.Linq;
using ExCSS;

namespace Microsoft.CSS.Core
{
    public class CssParser
    {
        public StyleSheet Parse(string text, bool insertComments)
        {
            Stylesheet sheet = new StylesheetParser().Parse(text ?? string.Empty);
            return new StyleSheet { RuleSets = sheet.StyleRules.OfType<StyleRule>().Select(rule => new RuleSet(rule)).ToList() };
        }
    }

    public class StyleSheet
    {
        public IList<RuleSet> RuleSets { get; set; }
    }

    public class RuleSet
    {
        internal RuleSet(StyleRule rule)
        {
            IEnumerable<ISelector> selectors = rule.Selector is ListSelector list ? list : new[] { rule.Selector };
            Selectors = selectors.Select(selector => new Selector(selector.Text)).ToList();
            Block = new RuleBlock { Declarations = rule.Style.Select(property => new Declaration(property)).ToList() };
        }

        public IList<Selector> Selectors { get; private set; }
        public RuleBlock Block { get; private set; }
    }

    public class Selector
    {
        internal Selector(string text)
        {
            SimpleSelectors = text.Split(new[] { ' ', '>', '+', '~' }, System.StringSplitOptions.RemoveEmptyEntries)
                .Select(part => new ParseItem { Text = part }).ToList();
        }

        public IList<ParseItem> SimpleSelectors { get; private set; }
    }

    public class RuleBlock
    {
        public IList<Declaration> Declarations { get; set; }
    }

    public class Declaration
    {
        internal Declaration(IProperty property)
        {
            PropertyName = new ParseItem { Text = property.Name };
            Values = new List<ParseItem> { new ParseItem { Text = property.Original } };
        }

        public ParseItem PropertyName { get; private set; }
        public IList<ParseItem> Values { get; private set; }
    }

    public class ParseItem
    {
        public string Text { get; set; }
    }
}
