{
  "clusters": [
    { "type": "EntityList", "entityList": { "title": "Top stories", "entities": [] } },
    { "type": "Hero", "hero": { "content": { "source": { "name": "No headline" } } } },
    {
      "type": "Hero",
      "hero": {
        "heroImage": { "image": { "images": [
          { "name": "HeroComponentRectangle", "url": "{server}/images/square.jpg" },
          { "name": "Default", "url": "{server}/images/wide.jpg" }
        ] } },
        "content": { "headline": "<p>Bridge <b>opens</b> &amp; traffic flows</p>" }
      }
    },
    { "type": "Hero", "hero": { "content": { "headline": "Second hero" } } }
  ]
}
