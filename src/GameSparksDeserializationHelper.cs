using GameSparks.Core;
using GameSparks.RT;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns GameSparks clan messages into NewsItems. A news entry's body is read again as JSON to pick
/// the concrete subtype.
/// </summary>
public class GameSparksDeserializationHelper
{
    public static NewsItem GetNewsItemFromTeamChatMessage(GameSparks.Api.Messages.TeamChatMessage message)
    {
        var newsItem = new NewsItem();
        newsItem.header = message.Who;
        newsItem.body = message.Message;
        // A player's chat text stays a chat message; only news entries are read again as gifts or
        // battle requests.
        newsItem.newsType = NewsItemType.ClanChatMesasge;
        return newsItem;
    }

    public static NewsItem GetNewsItemFromObject(object serializedObject)
    {
        Dictionary<string, object> serializedDiscData = (serializedObject as Dictionary<string, object>);
        var newsItem = GameDataLoader.DictionaryToObject<NewsItem>(serializedDiscData);

        newsItem = UpdateIfSpecificNewsItemType(newsItem);

        return newsItem;
    }


    // NewsItem can actually hold more information in body document, deserialize one more time to get to it
    static NewsItem UpdateIfSpecificNewsItemType(NewsItem newsItem)
    {
        // Only bodies that start with "{" are treated as JSON. Everything else stays a plain chat
        // message.
        if (newsItem.body.StartsWith("{"))
        {
            var deserializedBody = Zaltavik.JsonWrapper.DeserializeObject<Dictionary<object, object>>(newsItem.body);

            if (deserializedBody.ContainsKey("type"))
            {
                string messageType = deserializedBody["type"].ToString();

                if(messageType == "ClanFriendlyBattleRequest")
                {
                    // now we could deserialize into the actual class
                    var deserializedNewsItem = Zaltavik.JsonWrapper.DeserializeObject<ClanNewsFriendlyBattleRequest>(newsItem.body);
                    deserializedNewsItem.newsType = NewsItemType.ClanFriendlyBattleRequest;
                    return deserializedNewsItem;
                }
                else if (messageType == "ClanCardGift")
                {
                    // now we could deserialize into the actual class
                    var deserializedNewsItem = Zaltavik.JsonWrapper.DeserializeObject<ClanNewsGiftItem>(newsItem.body);
                    deserializedNewsItem.newsType = NewsItemType.ClanCardGift;
                    return deserializedNewsItem;
                }
                else
                {
                    // Any "type" value other than the two handled here throws, instead of falling
                    // back to plain chat.
                    throw new System.Exception("GameSparksDeserializationHelper: Returned type is currently unhandled! Type: " + deserializedBody["type"]);
                }
            }
            else
            {
                // Right now we only have cardgifts as body-serialized- msgs
                 var deserializedNewsItem = Zaltavik.JsonWrapper.DeserializeObject<ClanNewsGiftItem>(newsItem.body);
                deserializedNewsItem.newsType = NewsItemType.ClanCardGift;
                return deserializedNewsItem;
              
            }
        }
        else
        {
            // normal chat message
            newsItem.newsType = NewsItemType.ClanChatMesasge;
        }
        return newsItem;
    }
}
