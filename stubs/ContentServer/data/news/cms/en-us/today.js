{
  "clusters": [
    {
      "type": "EntityList",
      "entityList": {
        "categoryName": "Top stories",
        "collectionId": "topstories",
        "entities": [
          {
            "destination": "news://application/view?entitytype=article&contentId=N1",
            "content": {
              "headline": "Harbour reopens after the storm &amp; ferries run again",
              "source": { "name": "Sample Wire" },
              "publicationDate": { "published": { "utctime": "134416170000000000" } }
            },
            "image": { "altText": "The harbour at dawn", "images": [
              { "name": "Thumbnail", "url": "{server}/images/hero-rectangle.jpg", "width": 400, "height": 300 },
              { "name": "screen", "url": "{server}/images/hero-default.jpg", "width": 800, "height": 450 }
            ] }
          },
          {
            "destination": "news://application/view?entitytype=article&contentId=N2",
            "content": {
              "headline": "Town council agrees on a new <b>coast path</b>",
              "source": { "name": "Coast Herald" },
              "publicationDate": { "published": { "utctime": "134416134000000000" } }
            }
          },
          {
            "destination": "news://application/view?entitytype=article&contentId=N3",
            "content": {
              "headline": "Rail line to the valley opens a week early",
              "source": { "name": "Valley Times" },
              "publicationDate": { "published": { "utctime": "134416098000000000" } }
            }
          }
        ]
      }
    },
    {
      "type": "EntityList",
      "entityList": {
        "categoryName": "World",
        "collectionId": "world",
        "entities": [
          {
            "destination": "news://application/view?entitytype=article&contentId=N4",
            "content": {
              "headline": "Island nations meet to share fishing waters",
              "source": { "name": "Sample Wire" },
              "publicationDate": { "published": { "utctime": "134416152000000000" } }
            },
            "image": { "altText": "Boats in a bay", "images": [
              { "name": "Thumbnail", "url": "{server}/images/weather/paris-small.jpg", "width": 159, "height": 159 },
              { "name": "screen", "url": "{server}/images/weather/paris-wide.jpg", "width": 691, "height": 336 }
            ] }
          },
          {
            "destination": "news://application/view?entitytype=article&contentId=N5",
            "content": {
              "headline": "Mountain pass closed by early snow",
              "source": { "name": "Valley Times" },
              "publicationDate": { "published": { "utctime": "134416116000000000" } }
            }
          },
          {
            "destination": "news://application/view?entitytype=slideshow&pageId=SS1",
            "content": {
              "headline": "The storm in pictures",
              "source": { "name": "Sample Wire" },
              "publicationDate": { "published": { "utctime": "134416107000000000" } }
            }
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
            "destination": "news://application/view?entitytype=article&contentId=N6",
            "content": {
              "headline": "Harbour Rowers win the autumn cup",
              "source": { "name": "Coast Herald" },
              "publicationDate": { "published": { "utctime": "134416161000000000" } }
            },
            "image": { "altText": "Rowers on the water", "images": [
              { "name": "Thumbnail", "url": "{server}/images/sports-medium.jpg", "width": 300, "height": 300 },
              { "name": "screen", "url": "{server}/images/sports-wide.jpg", "width": 620, "height": 300 }
            ] }
          },
          {
            "destination": "news://application/view?entitytype=article&contentId=N7",
            "content": {
              "headline": "Valley league final goes to extra time",
              "source": { "name": "Sample Wire" },
              "publicationDate": { "published": { "utctime": "134416125000000000" } }
            }
          },
          {
            "destination": "news://application/view?entitytype=article&contentId=N8",
            "content": {
              "headline": "New pool opens for the winter season",
              "source": { "name": "Valley Times" },
              "publicationDate": { "published": { "utctime": "134416089000000000" } }
            }
          }
        ]
      }
    }
  ]
}
