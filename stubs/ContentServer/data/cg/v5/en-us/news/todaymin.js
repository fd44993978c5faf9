{
  "clusters": [
    {
      "type": "Hero",
      "hero": {
        "heroImage": {
          "anchorPoint": "Center",
          "headerFont": "Light",
          "image": {
            "attribution": "Sample pictures",
            "altText": "Harbour at dawn",
            "images": [
              { "name": "HeroComponentRectangle", "url": "{server}/images/hero-rectangle.jpg", "width": 400, "height": 300, "heroFocalPoint": { "x": 0.5, "y": 0.5 } },
              { "name": "Default", "url": "{server}/images/hero-default.jpg", "width": 800, "height": 450, "heroFocalPoint": { "x": 0.5, "y": 0.4 } }
            ]
          }
        },
        "content": {
          "headline": "<p>Harbour reopens after the storm &amp; ferries run again</p>",
          "source": { "name": "Sample Wire", "favicon": "{server}/images/hero-rectangle.jpg" },
          "publicationDate": { "published": { "utctime": "134416170000000000" } }
        },
        "destination": "cms/api/amp/article/sample-harbour",
        "template": "Hero"
      }
    },
    {
      "type": "EntityList",
      "entityList": { "title": "Top stories", "entities": [] }
    }
  ]
}
