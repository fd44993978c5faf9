namespace ValmeTec.Client.Types.ClusterGroupJson
{
    using System;
    using System.Collections.Generic;
    using ValmeTec.Client.Types.CommonJson;

    /// <summary>
    /// The kinds of cluster in a cluster group. A list of destinations and a list of entities are
    /// both entity lists in the feed, so they share its value.
    /// </summary>
    public enum ClusterTypeView
    {
        EntityList,
        Hero,
        DestinationList = EntityList,
        Entities = EntityList
    }

    /// <summary>
    /// The font of a hero's header.
    /// </summary>
    public enum HeaderFont
    {
        Normal,
        Light,
        Bold
    }

    /// <summary>
    /// A feed of clusters in the order the server gives them.
    /// </summary>
    public class ClusterGroupView
    {
        public ClusterGroupView()
        {
            Clusters = new List<ClusterView>();
        }

        public IList<ClusterView> Clusters { get; set; }

        /// <summary>
        /// Adds a cluster; a cluster of a kind this client does not read (null) is left out.
        /// </summary>
        public void AddCluster(ClusterView cluster)
        {
            if (cluster != null)
            {
                Clusters.Add(cluster);
            }
        }
    }

    /// <summary>
    /// One cluster: an entity list or a hero.
    /// </summary>
    public class ClusterView
    {
        public ClusterView()
        {
        }

        public ClusterView(EntityListView entityList, DateTime timestamp)
        {
            ClusterType = ClusterTypeView.EntityList;
            EntityList = entityList;
            Timestamp = timestamp;
        }

        public ClusterView(HeroView hero, DateTime timestamp)
        {
            ClusterType = ClusterTypeView.Hero;
            Hero = hero;
            Timestamp = timestamp;
        }

        public ClusterTypeView ClusterType { get; set; }
        public EntityListView EntityList { get; set; }
        public HeroView Hero { get; set; }
        public DateTime Timestamp { get; set; }
    }

    public class EntityListView
    {
        public EntityListView(string categoryName, string collectionId, string title, IList<EntityView> entities)
        {
            CategoryName = categoryName;
            CollectionId = collectionId;
            Entities = entities ?? new List<EntityView>();
        }

        public string CategoryName { get; private set; }
        public string CollectionId { get; private set; }
        public IList<EntityView> Entities { get; private set; }

        public void Add(EntityView entity)
        {
            Entities.Add(entity);
        }
    }

    public class EntityView
    {
        public EntityView(ImageDescriptorView image, ContentDescriptorView content, string destination, string id, string title, IList<string> tags)
        {
            Image = image;
            Content = content;
            Destination = destination;
        }

        public ImageDescriptorView Image { get; private set; }
        public ContentDescriptorView Content { get; private set; }
        public string Destination { get; private set; }
    }

    public class HeroView
    {
        public HeroView(HeroImageView heroImage, ContentDescriptorView content, string destination, string template, string id, string title)
        {
            HeroImage = heroImage;
            Content = content;
            Destination = destination;
            Template = template;
        }

        public HeroImageView HeroImage { get; private set; }
        public ContentDescriptorView Content { get; private set; }
        public string Destination { get; private set; }
        public string Template { get; private set; }
    }

    public class HeroImageView
    {
        public HeroImageView(ImageDescriptorView image, AnchorPoint anchorPoint, HeaderFont headerFont)
        {
            Image = image;
            AnchorPoint = anchorPoint;
            HeaderFont = headerFont;
        }

        public ImageDescriptorView Image { get; private set; }
        public AnchorPoint AnchorPoint { get; private set; }
        public HeaderFont HeaderFont { get; private set; }
    }

    public class ContentDescriptorView
    {
        public ContentDescriptorView(string headline, string summary, string body, SourceView source, PublicationDateView publicationDate)
        {
            Headline = headline;
            Source = source;
            PublicationDate = publicationDate;
        }

        public string Headline { get; set; }
        public SourceView Source { get; private set; }
        public PublicationDateView PublicationDate { get; private set; }
    }

    public class SourceView
    {
        public SourceView(string sourceName, Uri favicon)
        {
            SourceName = sourceName;
            Favicon = favicon;
        }

        public string SourceName { get; private set; }
        public Uri Favicon { get; private set; }
    }

    public class PublicationDateView
    {
        public PublicationDateView(DateTime published, DateTime? updated)
        {
            Published = published;
            Updated = updated;
        }

        public DateTime Published { get; private set; }
        public DateTime? Updated { get; private set; }
    }
}
