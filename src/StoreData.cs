/*
 * Store catalog grouping lists of cards, crates, currency bundles, soft-currency bundles and
 * special offers.
 */
using System.Collections.Generic;

public class StoreData
{
    public List<StoreCardData> cards;

    public List<StoreCrateData> crates;

    public List<currencyBundleData> currencyBundles;

    public List<softCurrencyBundleData> softCurrencyBundles;

    public List<specialOfferData> specialOffers;
}
