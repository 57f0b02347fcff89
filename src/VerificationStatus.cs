/// <summary>
/// Outcome of a receipt check: verified, or why it wasn't.
/// </summary>
public enum VerificationStatus {
  Verified,
  Unverified_Unreachable,
  Unverified_UntrustedComms,
  Unverified_BadReceipt,
}
