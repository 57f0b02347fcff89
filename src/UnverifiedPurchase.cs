using System;

/// <summary>
/// A purchase kept until it is verified. LitJson writes and reads the public properties; two
/// purchases are the same purchase when product and transaction match, whatever their counters.
/// </summary>
public class UnverifiedPurchase {
  public string ProductID { get; set; }
  public string TransactionID { get; set; }
  public DateTime PurchaseTime { get; set; }
  public bool IsRestoring { get; set; }
  public bool IsAwarded { get; set; }
  public int FailedAttemptCount { get; set; }

  public override bool Equals( object obj ) {
    var other = obj as UnverifiedPurchase;
    return other != null && other.ProductID == ProductID && other.TransactionID == TransactionID;
  }

  public override int GetHashCode() {
    return ( ProductID + "|" + TransactionID ).GetHashCode();
  }

  public override string ToString() {
    return "purchase " + ProductID + " (transaction " + TransactionID + ")";
  }
}
