{
  "clusters": [
    {
      "type": "Hero",
      "hero": {
        "heroImage": {
          "anchorPoint": "Top",
          "headerFont": "Bold",
          "image": { "attribution": "Test pictures", "altText": "A bridge", "images": [
            { "name": "HeroComponentRectangle", "url": "{server}/images/square.jpg", "width": 300, "height": 300, "heroFocalPoint": { "x": 10, "y": 20 } },
            { "name": "Default", "url": "{server}/images/wide.jpg", "width": 800, "height": 450 }
          ] }
        },
        "content": {
          "headline": "<p>Bridge <b>opens</b> &amp; traffic flows</p>",
          "source": { "name": "Test Wire" },
          "publicationDate": { "published": { "utctime": "134416170000000000" } }
        },
        "destination": "bingnews://application/view?entitytype=article&contentId=H1",
        "template": "BreakingNews"
      }
    },
    {
      "type": "EntityList",
      "entityList": {
        "categoryName": "World",
        "collectionId": "world",
        "entities": [
          {
            "destination": "bingnews://application/view?entitytype=article&contentId=A1",
            "content": {
              "headline": "Talks resume &amp; hopes rise",
              "source": { "name": "Test Wire", "favicon": "/favicon.ico" },
              "publicationDate": { "published": { "utctime": "134416170000000000" } }
            },
            "image": { "altText": "Talks", "caption": "The table", "images": [
              { "name": "Thumbnail", "url": "{server}/images/square.jpg", "width": 100, "height": 100 },
              { "name": "screen", "url": "{server}/images/large.jpg", "width": 640, "height": 360 }
            ] }
          },
          {
            "destination": "bingnews://application/view?entitytype=slideshow&pageId=S1",
            "content": { "headline": "<b>Harbour</b> in pictures", "source": { "name": "Photo Desk" } }
          },
          {
            "destination": "bingnews://application/view?entitytype=video&contentId=V1",
            "content": { "headline": "Storm footage", "source": { "name": "Video Desk" } }
          }
        ]
      }
    },
    {
      "type": "EntityList",
      "entityList": {
        "categoryName": "Sports",
        "collectionId": "sports",
        "entities": [
          {
            "destination": "bingnews://application/view?entitytype=article&contentId=A2",
            "content": { "headline": "Final goes to extra time", "source": { "name": "Sports Desk" },
              "publicationDate": { "published": { "utctime": "134416224000000000" } } }
          }
        ]
      }
    },
    { "type": "Unknown" }
  ]
}
