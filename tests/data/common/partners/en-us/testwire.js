{
 "clusters": [
  {
   "type": "EntityList",
   "entityList": {
    "categoryName": "Top",
    "collectionId": "top",
    "entities": [
     {
      "destination": "bingnews://application/view?entitytype=article&contentId=top1",
      "content": {
       "headline": "Top story 1",
       "source": {
        "name": "Test Wire"
       },
       "publicationDate": {
        "published": {
         "utctime": "134416170000000000"
        }
       }
      }
     },
     {
      "destination": "bingnews://application/view?entitytype=article&contentId=top2",
      "content": {
       "headline": "Top story 2",
       "source": {
        "name": "Test Wire"
       },
       "publicationDate": {
        "published": {
         "utctime": "134416170000000000"
        }
       }
      }
     },
     {
      "destination": "bingnews://application/view?entitytype=article&contentId=top3",
      "content": {
       "headline": "Top story 3",
       "source": {
        "name": "Test Wire"
       },
       "publicationDate": {
        "published": {
         "utctime": "134416170000000000"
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
      "destination": "bingnews://application/view?entitytype=article&contentId=world1",
      "content": {
       "headline": "World story 1",
       "source": {
        "name": "Test Wire"
       },
       "publicationDate": {
        "published": {
         "utctime": "134416170000000000"
        }
       }
      }
     },
     {
      "destination": "bingnews://application/view?entitytype=article&contentId=world2",
      "content": {
       "headline": "World story 2",
       "source": {
        "name": "Test Wire"
       },
       "publicationDate": {
        "published": {
         "utctime": "134416170000000000"
        }
       }
      }
     },
     {
      "destination": "bingnews://application/view?entitytype=article&contentId=world3",
      "content": {
       "headline": "World story 3",
       "source": {
        "name": "Test Wire"
       },
       "publicationDate": {
        "published": {
         "utctime": "134416170000000000"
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
    "categoryName": "Sports",
    "collectionId": "sports",
    "entities": [
     {
      "destination": "bingnews://application/view?entitytype=article&contentId=sports1",
      "content": {
       "headline": "Sports story 1",
       "source": {
        "name": "Test Wire"
       },
       "publicationDate": {
        "published": {
         "utctime": "134416170000000000"
        }
       }
      }
     },
     {
      "destination": "bingnews://application/view?entitytype=article&contentId=sports2",
      "content": {
       "headline": "Sports story 2",
       "source": {
        "name": "Test Wire"
       },
       "publicationDate": {
        "published": {
         "utctime": "134416170000000000"
        }
       }
      }
     },
     {
      "destination": "bingnews://application/view?entitytype=article&contentId=sports3",
      "content": {
       "headline": "Sports story 3",
       "source": {
        "name": "Test Wire"
       },
       "publicationDate": {
        "published": {
         "utctime": "134416170000000000"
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
    "categoryName": "Money",
    "collectionId": "money",
    "entities": [
     {
      "destination": "bingnews://application/view?entitytype=article&contentId=money1",
      "content": {
       "headline": "Money story 1",
       "source": {
        "name": "Test Wire"
       },
       "publicationDate": {
        "published": {
         "utctime": "134416170000000000"
        }
       }
      }
     },
     {
      "destination": "bingnews://application/view?entitytype=article&contentId=money2",
      "content": {
       "headline": "Money story 2",
       "source": {
        "name": "Test Wire"
       },
       "publicationDate": {
        "published": {
         "utctime": "134416170000000000"
        }
       }
      }
     },
     {
      "destination": "bingnews://application/view?entitytype=article&contentId=money3",
      "content": {
       "headline": "Money story 3",
       "source": {
        "name": "Test Wire"
       },
       "publicationDate": {
        "published": {
         "utctime": "134416170000000000"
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
      "destination": "bingnews://application/view?entitytype=article&contentId=science1",
      "content": {
       "headline": "Science story 1",
       "source": {
        "name": "Test Wire"
       },
       "publicationDate": {
        "published": {
         "utctime": "134416170000000000"
        }
       }
      }
     },
     {
      "destination": "bingnews://application/view?entitytype=article&contentId=science2",
      "content": {
       "headline": "Science story 2",
       "source": {
        "name": "Test Wire"
       },
       "publicationDate": {
        "published": {
         "utctime": "134416170000000000"
        }
       }
      }
     },
     {
      "destination": "bingnews://application/view?entitytype=article&contentId=science3",
      "content": {
       "headline": "Science story 3",
       "source": {
        "name": "Test Wire"
       },
       "publicationDate": {
        "published": {
         "utctime": "134416170000000000"
        }
       }
      }
     }
    ]
   }
  }
 ],
 "adsData": {
  "clusterAds": [
   {
    "adUnit": {
     "id": "home-unit",
     "type": "mobile720small"
    },
    "adClusterId": "",
    "adClusterPosition": 2
   },
   {
    "adUnit": {
     "id": "world-unit",
     "type": "Mobile720Large"
    },
    "adClusterId": "World",
    "adClusterPosition": 1
   }
  ],
  "articleReaderAds": [
   {
    "id": "partner-unit",
    "type": "mobile720small"
   }
  ]
 }
}
