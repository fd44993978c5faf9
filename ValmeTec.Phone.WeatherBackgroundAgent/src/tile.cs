/*
 * XmlSerializer classes for the tile service's XML. The root tile element holds a unit, a cc
 * element with temp, loc and cap, any number of fc and img elements, and an ac count. Each leaf
 * element keeps its text in TileWithValue.Value. TileDataHelper deserializes into these classes
 * and reads them.
 */
using System.Xml.Serialization;

namespace ValmeTec.Phone.WeatherBackgroundAgent
{
    /// <summary>
    /// Matches a root element named tile in no namespace.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class tile
    {

        private TileWithValue unitField;

        private TileCC ccField;

        /// <summary>
        /// One entry per fc element. XmlElement on an array means the elements repeat directly
        /// under tile with no wrapper; TileDataHelper reads only the first.
        /// </summary>
        private tileFC[] fcField;

        /// <summary>
        /// One entry per img element, likewise unwrapped.
        /// </summary>
        private tileVisualBindingImage[] imageField;

        /// <summary>
        /// Alert count kept as text; TileDataHelper parses it into a number.
        /// </summary>
        private TileWithValue acField;

        [System.Xml.Serialization.XmlElementAttribute("unit")]
        public TileWithValue unit
        {
            get
            {
                return this.unitField;
            }
            set
            {
                this.unitField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("cc")]
        public TileCC cc
        {
            get
            {
                return this.ccField;
            }
            set
            {
                this.ccField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("fc")]
        public tileFC[] fc
        {
            get
            {
                return this.fcField;
            }
            set
            {
                this.fcField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("img")]
        public tileVisualBindingImage[] img
        {
            get
            {
                return this.imageField;
            }
            set
            {
                this.imageField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("ac")]
        public TileWithValue ac
        {
            get
            {
                return this.acField;
            }
            set
            {
                this.acField = value;
            }
        }
    }

    /// <summary>
    /// Current conditions; with no XmlElement attributes, the child element names are the property
    /// names temp, loc and cap.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class TileCC
    {

        private TileWithValue tileTemp;

        private TileWithValue tileLoc;

        private TileWithValue tileCap;

        public TileWithValue temp
        {
            get
            {
                return this.tileTemp;
            }
            set
            {
                this.tileTemp = value;
            }
        }

        public TileWithValue loc
        {
            get
            {
                return this.tileLoc;
            }
            set
            {
                this.tileLoc = value;
            }
        }

        public TileWithValue cap
        {
            get
            {
                return this.tileCap;
            }
            set
            {
                this.tileCap = value;
            }
        }
    }

    /// <summary>
    /// XmlText maps the element's text, so &lt;temp&gt;72&lt;/temp&gt; gives Value "72".
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class TileWithValue
    {

        private string valueField;

        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }

    /// <summary>
    /// One forecast entry with cap, hi and lo child elements, each read as text.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class tileFC
    {

        private TileWithValue tileCap;

        private TileWithValue tileHi;

        private TileWithValue tileLo;

        public TileWithValue cap
        {
            get
            {
                return this.tileCap;
            }
            set
            {
                this.tileCap = value;
            }
        }

        public TileWithValue hi
        {
            get
            {
                return this.tileHi;
            }
            set
            {
                this.tileHi = value;
            }
        }

        public TileWithValue lo
        {
            get
            {
                return this.tileLo;
            }
            set
            {
                this.tileLo = value;
            }
        }
    }

    /// <summary>
    /// An img element carrying id and url attributes, e.g. &lt;img id="2" url="..."/&gt;.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class tileVisualBindingImage
    {

        /// <summary>
        /// A byte, so an id outside 0 to 255 or a non-numeric id fails deserialization, which
        /// TileDataHelper turns into null.
        /// </summary>
        private byte idField;

        private string srcField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string url
        {
            get
            {
                return this.srcField;
            }
            set
            {
                this.srcField = value;
            }
        }
    }

}
