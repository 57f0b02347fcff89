/*
 * Static hooks between the store mediators and the manager. Each starts as an empty lambda, so
 * raising one with no subscribers does nothing instead of throwing.
 */
using System;
using System.Collections.Generic;

public static class IAPEvents {
  public static Action StoreInitialized = () => { };
  public static Action RestoreStarted = () => { };
  public static Action<bool> RestoreFinished = ( success ) => { };
  public static Action<string> PurchaseError = (error) => { };
  public static Action<string> PurchaseCancelled = ( cancelledItemID ) => { };
  public static Action<string, Dictionary<string, string>> PurchaseDone = ( completedPurchaseID, extraResults ) => { };
  public static Action<string, Dictionary<string, string>> PurchaseAssync = ( purchaseID, extraResults ) => { };
}
