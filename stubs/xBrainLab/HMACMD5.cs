// Stand-in for xBrainLab's HMACMD5 (xBrainLab.Security.Cryptography): hands on to the framework's
// HMACMD5 over UTF-8 bytes.
using System.Text;

namespace xBrainLab.Security.Cryptography
{
	public class HMACMD5
	{
		readonly byte[] key;

		public HMACMD5( string key ) { this.key = Encoding.UTF8.GetBytes( key ); }

		public byte[] ComputeHash( string data )
		{
			return System.Security.Cryptography.HMACMD5.HashData( key, Encoding.UTF8.GetBytes( data ) );
		}
	}
}
