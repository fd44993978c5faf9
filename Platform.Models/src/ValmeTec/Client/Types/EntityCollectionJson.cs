namespace ValmeTec.Client.Types.EntityCollectionJson
{
    using System.Collections.Generic;

    /// <summary>
    /// A table of entities: its columns (id and position) and its rows, one list of cells each.
    /// </summary>
    public class EntityCollectionDataView
    {
        public IList<ColumnDataView> Columns { get; set; }
        public IList<IList<object>> Topics { get; set; }
        public EntityCollectionImageView Image { get; set; }
    }

    public class ColumnDataView
    {
        public string Id { get; set; }
        public int Position { get; set; }
    }

    /// <summary>
    /// The address of a row's image: a format string taking the row's image location.
    /// </summary>
    public class EntityCollectionImageView
    {
        public string Path { get; set; }
    }
}
