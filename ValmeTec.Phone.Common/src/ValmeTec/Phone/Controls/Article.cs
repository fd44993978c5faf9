namespace ValmeTec.Phone.Controls
{
    using System.Collections.ObjectModel;
    using System.Windows.Input;

    /// <summary>
    /// The kinds of block an article shows; the article view picks its template by it.
    /// </summary>
    public enum BlockType
    {
        BlankBlock,
        Headline,
        Body,
        Author,
        Publisher,
        Date,
        PartnerLogo,
        FocusImage,
        InlineImage,
        InlineVideo,
        InlineSlideshow,
        MoreFromSource,
        InlineAd
    }

    /// <summary>
    /// One block of an article.
    /// </summary>
    public interface IArticleBlock
    {
        BlockType BlockType { get; }
    }

    /// <summary>
    /// An article: its blocks in reading order, and what the reader logs about it.
    /// </summary>
    public class Article : ObservableCollection<IArticleBlock>
    {
        public Article()
        {
            Metadata = new ArticleInfo();
        }

        public ArticleInfo Metadata { get; private set; }
    }

    public class ArticleInfo
    {
        public string HeadlineSlug { get; set; }
        public string SourceName { get; set; }
    }

    /// <summary>
    /// A block with nothing but its kind, such as the blank block that ends an article.
    /// </summary>
    public class ArticleBlocks : IArticleBlock
    {
        public ArticleBlocks(BlockType blockType)
        {
            BlockType = blockType;
        }

        public BlockType BlockType { get; private set; }
    }

    /// <summary>
    /// A block of text (or, for the partner logo, an image address).
    /// </summary>
    public abstract class TextBlock : ArticleBlocks
    {
        protected TextBlock(BlockType blockType, string content)
            : base(blockType)
        {
            Content = content;
        }

        public string Content { get; private set; }
    }

    public class Headline : TextBlock
    {
        public Headline(string content) : base(BlockType.Headline, content) { }
    }

    public class Body : TextBlock
    {
        public Body(string content) : base(BlockType.Body, content) { }
    }

    public class Author : TextBlock
    {
        public Author(string content) : base(BlockType.Author, content) { }
    }

    public class Publisher : TextBlock
    {
        public Publisher(string content) : base(BlockType.Publisher, content) { }
    }

    public class Date : TextBlock
    {
        public Date(string content) : base(BlockType.Date, content) { }
    }

    public class PartnerLogo : TextBlock
    {
        public PartnerLogo(string content) : base(BlockType.PartnerLogo, content) { }
    }

    /// <summary>
    /// A picture, video or slideshow block: its image, size, caption and attribution, and the
    /// command a tap runs.
    /// </summary>
    public abstract class MediaBlock : ArticleBlocks
    {
        protected MediaBlock(BlockType blockType, string url, int height, int width, string caption, string attribution, ICommand command)
            : base(blockType)
        {
            Url = url;
            Height = height;
            Width = width;
            Caption = caption;
            Attribution = attribution;
            Command = command;
        }

        public string Url { get; private set; }
        public int Height { get; private set; }
        public int Width { get; private set; }
        public string Caption { get; private set; }
        public string Attribution { get; private set; }
        public ICommand Command { get; private set; }
    }

    public class FocusImage : MediaBlock
    {
        public FocusImage(string url, int height, int width, string caption, string attribution, ICommand command)
            : base(BlockType.FocusImage, url, height, width, caption, attribution, command) { }
    }

    public class InlineImage : MediaBlock
    {
        public InlineImage(string url, int height, int width, string caption, string attribution, ICommand command)
            : base(BlockType.InlineImage, url, height, width, caption, attribution, command) { }
    }

    public class InlineVideo : MediaBlock
    {
        public InlineVideo(string url, int height, int width, string attribution, ICommand command)
            : base(BlockType.InlineVideo, url, height, width, null, attribution, command) { }
    }

    public class InlineSlideshow : MediaBlock
    {
        public InlineSlideshow(string url, int height, int width, string caption, ICommand command)
            : base(BlockType.InlineSlideshow, url, height, width, caption, null, command) { }
    }

    /// <summary>
    /// The "more from this source" link: the source's label and icon.
    /// </summary>
    public class MoreFromSource : MediaBlock
    {
        public MoreFromSource(string label, string url, int height, int width, ICommand command)
            : base(BlockType.MoreFromSource, url, height, width, label, null, command) { }
    }

    public class InlineAd : ArticleBlocks
    {
        public InlineAd(Ad ad)
            : base(BlockType.InlineAd)
        {
            Ad = ad;
        }

        public Ad Ad { get; private set; }
    }
}
