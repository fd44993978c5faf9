/*
 * Converts an RSS or Atom XML document into at most 50 entity models. ParseRSS finds the feed
 * title and the element holding the entries, GetNewsItems walks those entries, and ParseFeedNode
 * builds one model each, pulling link, date and thumbnail from helpers that try several common
 * element forms in turn. Entries lacking a headline or link are dropped, and element lookups use
 * the root's default namespace except for the media and date extensions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using ValmeTec.Phone.Common.Models;

namespace ValmeTec.Phone.Common.Providers.RSSProviders
{
    class RSSParser
    {
        public static List<EntityModel> ParseRSS(XDocument document)
        {
            List<EntityModel> newsItems = new List<EntityModel>();
            // Typically empty for plain RSS and the Atom namespace for Atom; every unprefixed
            // element lookup below depends on it.
            XNamespace nameSpace = document.Root.GetDefaultNamespace();
            // An Atom feed keeps its title on the root, so that is tried first; RSS keeps it
            // inside channel, read below only when this is empty.
            string feedSource = (document.Root.Element(nameSpace + "title") == null) ? string.Empty : document.Root.Element(nameSpace + "title").Value;

            XElement channelElement = document.Root.Element(nameSpace + "channel");
            if (channelElement != null)
            {
                if(string.IsNullOrEmpty(feedSource)) 
                {
                    feedSource = (channelElement.Element(nameSpace + "title") == null) ? string.Empty : channelElement.Element(nameSpace + "title").Value;
                }
                // The channel is accepted only when it produced at least one model; otherwise the
                // search falls through to the root, which covers feeds whose entries sit directly
                // under the root element.
                newsItems = GetNewsItems(channelElement, nameSpace, feedSource);
                if (newsItems.Count > 0)
                {
                    return newsItems;
                }
            }

            newsItems = GetNewsItems(document.Root, nameSpace, feedSource);
            return newsItems;
        }

        private static List<EntityModel> GetNewsItems(XElement rootElement, XNamespace nameSpace, string feedSource)
        {
            List<EntityModel> newsItems = new List<EntityModel>();
            // Atom entry elements are looked for first and RSS item elements only when there are
            // none, so an element holding both kinds yields only its entries.
            IEnumerable<XElement> items = rootElement.Elements(nameSpace + "entry").Select(entry => entry);
            if (items == null || items.Count() == 0)
            {
                items = rootElement.Elements(nameSpace + "item").Select(item => item);
            }

            if (items != null)
            {
                foreach (var item in items)
                {
                    EntityModel newsItem = ParseFeedNode(item, feedSource, nameSpace);
                    // Null models are skipped and do not count toward the 50-item limit.
                    if (newsItem != null)
                    {
                        newsItems.Add(newsItem);

                        // 50 items is enough. We want to keep the memory usage low on WP7
                        if (newsItems.Count == 50)
                        {
                            break;
                        }
                    }
                }
            }
            return newsItems;
        }

        private static EntityModel ParseFeedNode(XElement item, string feedSource, XNamespace nameSpace)
        {
            EntityModel model = new EntityModel();
            // Every model from one feed shares the same HTML-decoded source name, so "A &amp; B"
            // becomes "A & B".
            model.Source = WebUtility.HtmlDecode(feedSource);
            model.IsExternalUrl = true;
            model.ExternalUrl = GetRssLink(item, nameSpace);
            XElement titleElement = item.Element(nameSpace + "title");
            model.Headline = titleElement != null ? WebUtility.HtmlDecode(titleElement.Value) : null;
            // Headline and link are the only required parts; date, thumbnail and type are filled
            // in only once both are non-empty.
            if (string.IsNullOrEmpty(model.Headline) || string.IsNullOrEmpty(model.ExternalUrl))
            {
                return null;
            }
            else
            {
                model.UpdatedTimeUtc = GetPublishedDate(item, nameSpace);
                model.ImageLowRes = GetThumbnailUrl(item, nameSpace);
                model.Type = EntityType.RSS;
                return model;
            }
        }

        private static DateTime? GetPublishedDate(XElement item, XNamespace nameSpace)
        {
            XNamespace DCNamespace = "http://purl.org/dc/elements/1.1/";
            // Tries RSS pubDate, then Atom published, then the Dublin Core date element, using the
            // first that exists even if its text turns out unparsable.
            XElement pubDate = (item.Element(nameSpace + "pubDate") ?? item.Element(nameSpace + "published")) ?? item.Element(DCNamespace + "date");
            DateTime result;
            if (pubDate != null && !string.IsNullOrEmpty(pubDate.Value) && DateTime.TryParse(pubDate.Value, out result))
            {
                // Text with a zone or offset parses to a non-Unspecified kind and is normalized to
                // UTC; text without one is returned exactly as parsed.
                if (result.Kind != DateTimeKind.Unspecified)
                {
                    result = result.ToUniversalTime();
                }

                return result;
            }

            return null;
        }

        private static string GetThumbnailUrl(XElement item, XNamespace nameSpace)
        {
            string thumbnailUrl = null;
            XNamespace MediaNamespace = "http://search.yahoo.com/mrss/";
            // A media:thumbnail directly on the item wins; only when it is missing or rejected are
            // media:content and then enclosure examined.
            thumbnailUrl = GetThumbnailContent(item, MediaNamespace);
            if (thumbnailUrl == null)
            {
                // also check for media:content and enclosure 
                List<XElement> possibleContentThumbnails = new List<XElement>() { item.Element(MediaNamespace + "content"), item.Element(nameSpace + "enclosure") };
                foreach (var possibleNode in possibleContentThumbnails)
                {
                    if (possibleNode != null)
                    {
                        string url = GetAttribute(possibleNode, "url");
                        string mimeType = GetAttribute(possibleNode, "type");
                        string medium = GetAttribute(possibleNode, "medium");
                        // A node with an absolute url is accepted only when its type starts with
                        // image/ or its medium starts with image and its size passes
                        // IsThumbnailUniform; otherwise the next node is tried.
                        if (url != null && Uri.IsWellFormedUriString(url, UriKind.Absolute))
                        {
                            if (mimeType != null || medium != null)
                            {
                                if (((mimeType != null && mimeType.ToLowerInvariant().StartsWith("image/")) || (medium != null && medium.ToLowerInvariant().StartsWith("image"))) && IsThumbnailUniform(possibleNode))
                                {
                                    return url;
                                }
                            }
                        }
                        else if (url == null)
                        {
                            return GetThumbnailContent(possibleNode, MediaNamespace);
                        }
                    }
                }
            }

            return thumbnailUrl;
        }

        private static string GetThumbnailContent(XElement item, XNamespace media)
        {
            XElement thumbnail = item.Element(media + "thumbnail");
            if (thumbnail != null)
            {
                string thumbnailUrl = GetAttribute(thumbnail, "url");
                if (thumbnailUrl != null && Uri.IsWellFormedUriString(thumbnailUrl, UriKind.Absolute) && IsThumbnailUniform(thumbnail))
                {
                    return thumbnailUrl;
                }
            }

            return null;
        }

        private static bool IsThumbnailUniform(XElement item)
        {
            // A missing or unparsable dimension stays -1 and fails the check, so both width and
            // height must be given: 300 by 200 passes, 400 by 200 or a width alone does not.
            int width = -1;
            int height = -1;
            string widthAttriubute = GetAttribute(item, "width");
            int parsedAttribute;
            if (!string.IsNullOrEmpty(widthAttriubute) && int.TryParse(widthAttriubute, out parsedAttribute))
            {
                width = parsedAttribute;
            }

            string heightAttriubute = GetAttribute(item, "height");
            if (!string.IsNullOrEmpty(heightAttriubute) && int.TryParse(heightAttriubute, out parsedAttribute))
            {
                height = parsedAttribute;
            }
            // max width/height is 350
            return width > 0 && height > 0 && width <= 350 && height <= 350;
        }

        private static string GetRssLink(XElement item, XNamespace nameSpace)
        {
            XElement linkElement = item.Element(nameSpace + "link");
            if (linkElement == null)
            {
                return null;
            }

            // RSS puts the address in the link text; Atom uses an empty link with an href
            // attribute, which is read instead.
            if (!string.IsNullOrEmpty(linkElement.Value))
            {
                return linkElement.Value;
            }
            else
            {
                return GetAttribute(linkElement, "href");
            }
        }

        private static string GetAttribute(XElement item, string attributeName)
        {
            XAttribute urlAttribute = item.Attribute(attributeName);
            if (urlAttribute != null)
            {
                return urlAttribute.Value;
            }
            else
            {
                return null;
            }
        }
    }
}
