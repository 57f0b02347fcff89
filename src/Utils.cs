using System;
using System.Security.Cryptography;
using System.Text;

public static class Utils {

  /// <summary>
  /// Lower-case hex HMAC-SHA256 of the data under the key, both taken as UTF-8.
  /// </summary>
  public static string ComputeHashSignature( string key, string data ) {
    byte[] hash = HMACSHA256.HashData( Encoding.UTF8.GetBytes( key ), Encoding.UTF8.GetBytes( data ) );
    return Convert.ToHexString( hash ).ToLowerInvariant();
  }
}
