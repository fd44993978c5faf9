{ "clusters": [ { "type": "EntityList", "entityList": { "title": "Top stories", "entities": [] } } ] }
