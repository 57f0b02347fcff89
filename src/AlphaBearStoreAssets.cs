using System;
using System.Collections.Generic;

/// <summary>
/// The store's catalogue: the currency packs with the coins each one gives, and the item that
/// removes ads.
/// </summary>
public class AlphaBearStoreAssets {

  public const string NO_ADS_ID = "no_ads";

  public class CurrencyPack {
    public string ID;
    public int Quantity;
  }

  private static readonly CurrencyPack[] s_currencyPacks = {
    new CurrencyPack() { ID = "coins_small", Quantity = 100 },
    new CurrencyPack() { ID = "coins_medium", Quantity = 550 },
    new CurrencyPack() { ID = "coins_large", Quantity = 1200 },
  };

  public string FacebookProductRootURL = "https://store.example/products";

  public IList<CurrencyPack> DetailedCurrencyPacks {
    get { return s_currencyPacks; }
  }

  public bool IsCurrencyPack( string itemID, out CurrencyPack pack ) {
    pack = Array.Find( s_currencyPacks, p => p.ID == itemID );
    return pack != null;
  }
}
