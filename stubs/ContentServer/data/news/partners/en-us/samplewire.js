{
 "clusters": [
  {
   "type": "EntityList",
   "entityList": {
    "categoryName": "Top",
    "collectionId": "top",
    "entities": [
     {
      "destination": "news://application/view?entitytype=article&contentId=SW1",
      "content": {
       "headline": "Ferries run again after the storm",
       "source": {
        "name": "Sample Wire"
       },
       "publicationDate": {
        "published": {
         "utctime": "134416134000000000"
        }
       }
      }
     },
     {
      "destination": "news://application/view?entitytype=article&contentId=SW2",
      "content": {
       "headline": "New lighthouse keeper starts today",
       "source": {
        "name": "Sample Wire"
       },
       "publicationDate": {
        "published": {
         "utctime": "134416098000000000"
        }
       }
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
      "destination": "news://application/view?entitytype=article&contentId=SW3",
      "content": {
       "headline": "Island nations share fishing waters",
       "source": {
        "name": "Sample Wire"
       },
       "publicationDate": {
        "published": {
         "utctime": "134416062000000000"
        }
       }
      }
     }
    ]
   }
  },
  {
   "type": "EntityList",
   "entityList": {
    "categoryName": "Business",
    "collectionId": "business",
    "entities": [
     {
      "destination": "news://application/view?entitytype=article&contentId=SW4",
      "content": {
       "headline": "Harbour market opens a second hall",
       "source": {
        "name": "Sample Wire"
       },
       "publicationDate": {
        "published": {
         "utctime": "134416026000000000"
        }
       }
      }
     }
    ]
   }
  },
  {
   "type": "EntityList",
   "entityList": {
    "categoryName": "Science",
    "collectionId": "science",
    "entities": [
     {
      "destination": "news://application/view?entitytype=article&contentId=SW5",
      "content": {
       "headline": "Tide gauges get a new home",
       "source": {
        "name": "Sample Wire"
       },
       "publicationDate": {
        "published": {
         "utctime": "134415990000000000"
        }
       }
      }
     }
    ]
   }
  },
  {
   "type": "EntityList",
   "entityList": {
    "categoryName": "Travel",
    "collectionId": "travel",
    "entities": [
     {
      "destination": "news://application/view?entitytype=article&contentId=SW6",
      "content": {
       "headline": "Coast path walks for the winter",
       "source": {
        "name": "Sample Wire"
       },
       "publicationDate": {
        "published": {
         "utctime": "134415954000000000"
        }
       }
      }
     }
    ]
   }
  }
 ]
}
