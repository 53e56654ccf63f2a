// Part of the game's server stand-in: store status, card and offer purchases, currency bundles.
using System.Text.Json.Nodes;

namespace AlmeliaServer;

public partial class GameServer
{
    void RegisterStoreHandlers()
    {
        endpoints["GetStoreStatus"] = r => new JsonObject { ["storeStatus"] = Json.Clone(StoreStatus(Session(r))) };
        endpoints["UpdateStoreStatus"] = r =>
        {
            JsonObject status = StoreStatus(Session(r));
            string card = Json.Str(r, "cardID");
            if (string.IsNullOrEmpty(card)) throw new ApiError(400, "cardID missing");
            JsonObject purchases = Json.Obj(status, "cardPurchases");
            purchases[card] = Json.Int(purchases, card) + Json.Int(r, "amount");
            return new JsonObject { ["storeStatus"] = Json.Clone(status) };
        };
        endpoints["PurchaseCurrencyBundle_Google"] = PurchaseCurrencyBundle;
        endpoints["PurchaseCurrencyBundle_iOS"] = PurchaseCurrencyBundle;

        scripts["CC_BuyStoreCards"] = BuyStoreCards;
        scripts["CC_UpgradeCardSimple"] = UpgradeCard;
        scripts["CC_GetBoughtSpecialOffers"] = (p, a) => new JsonObject { ["boughtSpecialOffers"] = Json.Clone(Json.Arr(p, "boughtSpecialOffers")) };
        scripts["CC_BuySpecialOffer"] = BuySpecialOffer;
        scripts["CC_PurchaseSCBundle"] = (p, a) =>
        {
            JsonObject bundle = Tables.Row("softCurrencyBundleData", P(a, "bundleID"));
            if (bundle == null) throw new ApiError(404, "Unknown bundle " + P(a, "bundleID"));
            int price = Json.Int(bundle, "priceHC"), amount = Json.Int(bundle, "amount");
            if (Currency(p, "hardCurrency") < price) return new JsonObject { ["success"] = false, ["priceHC"] = price };
            Pay(p, 0, price);
            AddCurrency(p, "softCurrency", amount);
            return new JsonObject { ["success"] = true, ["amount"] = amount, ["priceHC"] = price };
        };
        scripts["CC_ResetLootTimer"] = (p, a) =>
        {
            Pay(p, 0, PInt(a, "costHC"));
            JsonObject boxes = Boxes(p);
            boxes["freeBoxes"] = Tables.GlobalInt("freeBoxMaximum", GameTables.FreeBoxMaximum);
            boxes["freeBoxSince"] = Json.EpochMs(Clock());
            return new JsonObject { ["success"] = true, ["hc"] = Currency(p, "hardCurrency") };
        };
    }

    /// <summary>The day's card purchases; a new day starts empty.</summary>
    JsonObject StoreStatus(JsonObject player)
    {
        string today = Clock().ToString("dd:MM:yyyy");
        if (player["store"] is not JsonObject status || Json.Str(status, "date") != today)
        {
            status = new JsonObject { ["date"] = today, ["cardPurchases"] = new JsonObject() };
            player["store"] = status;
        }
        return status;
    }

    /// <summary>Cards at the store's rising price: each card bought today adds
    /// cardPrizeIncreaseFaktor times the base price, as the client shows it.</summary>
    JsonObject BuyStoreCards(JsonObject player, Dictionary<string, string> param)
    {
        string cardId = P(param, "cardId");
        int amount = PInt(param, "amount", 1);
        int arena = Currency(player, "arenaLevel");
        var offers = Tables.Rows("cardStore").Where(r => Json.Str(r, "unitDataID") == cardId).ToList();
        JsonObject offer = offers.FirstOrDefault(r => Json.Int(r, "arena") == arena) ?? offers.FirstOrDefault();
        if (offer == null || amount < 1) return StoreError("CARD_NOT_IN_STORE", 3);
        int bought = Json.Int(Json.Obj(StoreStatus(player), "cardPurchases"), cardId);
        if (bought + amount > Json.Int(offer, "maxPurchaseAmount", int.MaxValue)) return StoreError("SOLD_OUT", 2);
        double factor = Tables.GlobalNum("cardPrizeIncreaseFaktor", 0), basePrice = Json.Int(offer, "priceSC");
        double price = 0;
        for (int i = bought; i < bought + amount; i++) price += basePrice + factor * basePrice * i;
        int cost = (int)(price + 0.5);
        if (Currency(player, "softCurrency") < cost) return StoreError("NOT_ENOUGH_SC", 1);
        Pay(player, cost, 0);
        JsonObject card = AddCards(player, cardId, amount);
        return new JsonObject
        {
            ["newSCAmount"] = Currency(player, "softCurrency"), ["scCosts"] = cost,
            ["updatedCardCollection"] = new JsonObject { [cardId] = Json.Clone(card) },
        };
    }

    /// <summary>A card goes up one level for the cards and soft currency its level's upgrade costs;
    /// the player gains its xp.</summary>
    JsonObject UpgradeCard(JsonObject player, Dictionary<string, string> param)
    {
        string cardId = P(param, "cardId") ?? "";
        if (Json.Obj(Profile(player), "cardCollection")[cardId] is not JsonObject card) return Error("CARD_NOT_OWNED");
        int level = Json.Int(card, "level", 1);
        var cost = Tables.UpgradeCost(Tables.Rarity(cardId), level);
        if (cost == null) return Error("MAX_LEVEL_REACHED");
        if (Json.Int(card, "owned") < cost.Value.amount) return Error("NOT_ENOUGH_CARDS");
        if (Currency(player, "softCurrency") < cost.Value.gold) return Error("NOT_ENOUGH_SC");
        Pay(player, cost.Value.gold, 0);
        card["owned"] = Json.Int(card, "owned") - cost.Value.amount;
        card["level"] = level + 1;
        AddCurrency(player, "xp", cost.Value.xp);
        return new JsonObject
        {
            ["updatedCardCollectionEntry"] = Json.Clone(card), ["newXPAmount"] = Currency(player, "xp"),
            ["newSCAmount"] = Currency(player, "softCurrency"),
        };
    }

    static JsonObject StoreError(string message, int id) => new JsonObject { ["ERROR_MSG"] = message, ["ERROR_ID"] = id };

    JsonObject BuySpecialOffer(JsonObject player, Dictionary<string, string> param)
    {
        string offerId = P(param, "specialOfferId");
        JsonObject offer = Tables.Row("specialOfferData", offerId);
        if (offer == null) return Error("UNKNOWN_OFFER");
        JsonArray bought = Json.Arr(player, "boughtSpecialOffers");
        if (bought.Any(n => n?.ToString() == offerId)) return Error("ALREADY_BOUGHT");
        int sc = Json.Int(offer, "priceSC"), hc = Json.Int(offer, "priceHC");
        if (Currency(player, "softCurrency") < sc || Currency(player, "hardCurrency") < hc) return Error("NOT_ENOUGH_CURRENCY");
        Pay(player, sc, hc);
        JsonObject card = AddCards(player, Json.Str(offer, "id"), Math.Max(1, Json.Int(offer, "amount")));
        bought.Add(offerId);
        return new JsonObject
        {
            ["updatedSCAmount"] = Currency(player, "softCurrency"), ["updatedHCAmount"] = Currency(player, "hardCurrency"),
            ["updatedCollectionEntry"] = Json.Clone(card), ["updatedBoughtSpecialOffers"] = Json.Clone(bought),
        };
    }

    /// <summary>A paid currency bundle (the billing stand-in decides whether it was paid): its
    /// cashBase in hard currency and its rewardIDs; for the first-time buyer pack (userSegment "ftb"), whose
    /// rewardIDs only name what it holds, a token for its box instead, which the client opens next.</summary>
    JsonObject PurchaseCurrencyBundle(JsonObject request)
    {
        JsonObject player = Session(request);
        string id = Json.Str(request, "bundleID");
        JsonObject bundle = Tables.Rows("currencyBundleData").FirstOrDefault(r =>
            Json.Str(r, "uniqueID") == id || Json.Str(r, "bundleID") == id || Json.Str(r, "iosbundleID") == id);
        if (bundle == null) throw new ApiError(404, "Unknown bundle " + id);
        int amount = Json.Int(bundle, "cashBase");
        AddCurrency(player, "hardCurrency", amount);
        if (Json.Str(bundle, "userSegment") == "ftb") Profile(player)["firstTimeBuyerToken"] = Json.Int(Profile(player), "firstTimeBuyerToken") + 1;
        else foreach (string reward in (Json.Str(bundle, "rewardIDs") ?? "").Split(':', '|', ',').Where(s => s.Length > 0)) GiveReward(player, reward);
        return new JsonObject { ["transactionID"] = NewId(), ["currencyConsumed"] = amount };
    }
}
