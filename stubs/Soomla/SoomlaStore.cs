// Stand-in for the Soomla store (Soomla.Store): the app store's billing, held in memory. A purchase
// answers unpaid (cancelled) on a later frame unless a test's own call makes the next one pay.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Store
{
	public static class StoreEvents
	{
		public static event Action OnSoomlaStoreInitialized;
		public static event Action<string, Dictionary<string, string>> OnMarketPurchase;
		public static event Action<string> OnMarketPurchaseCancelled;
		public static event Action<string> OnUnexpectedStoreError;
		public static event Action OnRestoreTransactionsStarted;
		public static event Action<bool> OnRestoreTransactionsFinished;

		internal static void Initialized() { if ( OnSoomlaStoreInitialized != null ) OnSoomlaStoreInitialized(); }
		internal static void Purchased( string id, Dictionary<string, string> extra ) { if ( OnMarketPurchase != null ) OnMarketPurchase( id, extra ); }
		internal static void Cancelled( string id ) { if ( OnMarketPurchaseCancelled != null ) OnMarketPurchaseCancelled( id ); }
		internal static void Error( string message ) { if ( OnUnexpectedStoreError != null ) OnUnexpectedStoreError( message ); }
		internal static void RestoreStarted() { if ( OnRestoreTransactionsStarted != null ) OnRestoreTransactionsStarted(); }
		internal static void RestoreFinished( bool success ) { if ( OnRestoreTransactionsFinished != null ) OnRestoreTransactionsFinished( success ); }
	}

	public static class SoomlaStore
	{
		internal static bool initialized;
		internal static bool payNext;
		internal static readonly Dictionary<string, int> balances = new Dictionary<string, int>();

		/// <summary>
		/// Takes no store assets and raises the initialised event at once, whereas Soomla's
		/// Initialize takes the game's IStoreAssets.
		/// </summary>
		public static void Initialize()
		{
			initialized = true;
			StoreEvents.Initialized();
		}

		/// <summary>For tests only: the next purchase is paid.</summary>
		public static void PayNextPurchase() { payNext = true; }

		public static void RestoreTransactions()
		{
			StoreEvents.RestoreStarted();
			// A restore here always finishes successfully on the next frame and restores nothing.
			Engine.nextFrame.Add( () => StoreEvents.RestoreFinished( true ) );
		}

		internal static void Clear()
		{
			initialized = payNext = false;
			balances.Clear();
		}
	}

	public static class StoreInventory
	{
		/// <summary>
		/// Any item id is accepted here, whereas Soomla throws for an item that is not in the
		/// store's assets.
		/// </summary>
		public static void BuyItem( string itemId )
		{
			if ( !SoomlaStore.initialized )
			{
				StoreEvents.Error( "Store is not initialised" );
				return;
			}
			bool paid = SoomlaStore.payNext;
			SoomlaStore.payNext = false;
			Engine.nextFrame.Add( () =>
			{
				if ( !paid )
				{
					StoreEvents.Cancelled( itemId );
					return;
				}
				SoomlaStore.balances[ itemId ] = GetItemBalance( itemId ) + 1;
				StoreEvents.Purchased( itemId, new Dictionary<string, string>() { { "purchaseToken", Guid.NewGuid().ToString( "N" ) } } );
			} );
		}

		public static int GetItemBalance( string itemId )
		{
			return SoomlaStore.balances.TryGetValue( itemId, out var balance ) ? balance : 0;
		}

		public static void TakeItem( string itemId, int amount )
		{
			SoomlaStore.balances[ itemId ] = Math.Max( 0, GetItemBalance( itemId ) - amount );
		}
	}
}
