/*
 * Drives in-app purchases on several platforms through the IAP_Manager on the Game object. Buy can
 * queue the next Facebook pay status, then calls BuyItem. Tests follow the result through
 * IAP_Manager events, the message box, the unverified purchases kept in PlayerPrefs and the coin
 * balance. The last test checks ScreenStack paths on their own.
 */
using System.Collections.Generic;
using Facebook.Unity;
using LitJson;
using Soomla.Store;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StoreTests : GameTest
{
	IAP_Manager Store { get { return Get<IAP_Manager>( "Game" ); } }

	/// <summary>
	/// Null while the dialog is hidden, so RunUntil can wait for a message to appear.
	/// </summary>
	string MessageBoxText { get { return Host.Find( "Dialog" ).activeInHierarchy ? Get<Text>( "Message" ).text : null; } }

	void Buy( string item, string payStatus = null )
	{
		if ( payStatus != null ) FB.Canvas.SetNextPayStatus( payStatus );
		Host.Run( "call Game BuyItem " + item );
	}

	[Fact]
	public void BuyOnDesktopShowsNotSupported()
	{
		Start();
		Buy( "coins_small" );
		Assert.Equal( "Purchases are not supported in this build", MessageBoxText );
		Assert.Equal( "mbPurchaseError", AlphaMenu.Instance.OpenScreens.GetCurrentScreenName() );
		Host.Run( "call MessageBox Close" );
		Assert.Null( MessageBoxText );
		Assert.Equal( "", AlphaMenu.Instance.OpenScreens.GetCurrentScreenName() );
	}

	[Fact]
	public void BuyOnAndroidIsCancelledUnpaid()
	{
		Start( RuntimePlatform.Android );
		string cancelled = null;
		Store.PurchaseCancelled += id => cancelled = id;
		Buy( "coins_small" );
		Host.Frames( 2 );
		Assert.Equal( "coins_small", cancelled );
		Assert.Empty( Stored );
	}

	[Fact]
	public void BuyOnFacebookStoresPlaceholderUntilDialogAnswersUnpaid()
	{
		Start( RuntimePlatform.WebGLPlayer );
		Buy( "coins_small" );
		// On WebGL the purchase is stored before the pay dialog answers, with the product id as
		// its transaction id. The unpaid answer then removes it and credits nothing.
		Assert.Equal( "coins_small", Assert.Single( Stored ).TransactionID );
		Host.Frames( 2 );
		Assert.Empty( Stored );
		Assert.Contains( "Facebook Pay result: {\"cancelled\":true}", Logs );
		Assert.Equal( 0, Coins );
	}

	[Fact]
	public void FacebookPaymentIsVerifiedThroughGraphAndCredited()
	{
		Start( RuntimePlatform.WebGLPlayer, frames: 0 );
		bool initialised = false;
		// Store initialisation is expected on the second frame, not the first.
		Store.StoreInitialized += () => initialised = true;
		Host.Frames( 1 );
		Assert.False( initialised );
		Host.Frames( 1 );
		Assert.True( initialised );
		Buy( "coins_medium", "completed" );
		RunUntil( () => Stored.Count == 0 );
		// coins_medium credits 550 coins once verification has emptied the stored list.
		Assert.Equal( 550, Coins );
	}

	[Fact]
	public void PurchasesAreVerifiedOneAtATime()
	{
		Start( RuntimePlatform.WebGLPlayer );
		var order = new List<string>();
		Store.VerificationStarted += ( id, transaction ) => order.Add( "start" );
		Store.PurchaseVerified += ( id, transaction, restoring ) => order.Add( "verified" );
		Buy( "coins_small", "completed" );
		Buy( "coins_small", "completed" );
		// Two purchases give four events, and their order shows the second verification starts
		// only after the first is verified. The 200 coins mean 100 per coins_small.
		RunUntil( () => order.Count == 4 );
		Assert.Equal( new[] { "start", "verified", "start", "verified" }, order );
		Assert.Equal( 200, Coins );
	}

	[Fact]
	public void RepeatNoAdsPurchaseIsDropped()
	{
		Start( RuntimePlatform.WebGLPlayer );
		Buy( "no_ads", "completed" );
		// Waits until ads are removed and the first purchase has left storage, so a second no_ads
		// purchase is dropped with no verification and no stored entry.
		RunUntil( () => MetaGameService.Instance.GetIAPRemovedAds() && Stored.Count == 0 );
		bool started = false;
		Store.VerificationStarted += ( id, transaction ) => started = true;
		Buy( "no_ads", "completed" );
		Host.Frames( 5 );
		Assert.False( started );
		Assert.Empty( Stored );
	}

	[Fact]
	public void InitiatedPaymentShowsMessageAndStaysStored()
	{
		Start( RuntimePlatform.WebGLPlayer );
		// An initiated payment stays stored and credits nothing until it completes.
		Buy( "coins_large", "initiated" );
		Host.Frames( 3 );
		Assert.Equal( "Payment initiated - goods will be available when payment is complete", MessageBoxText );
		Assert.Equal( "coins_large", Assert.Single( Stored ).ProductID );
		Assert.Equal( 0, Coins );
	}

	[Fact]
	public void AndroidPurchaseFailsUnreachableAndIsRetriedAfterRestart()
	{
		Start( RuntimePlatform.Android );
		// The Soomla purchase is paid, yet the flow ends with Error 1: one failed attempt is
		// stored and the item balance stays 0.
		SoomlaStore.PayNextPurchase();
		Buy( "coins_small" );
		RunUntil( () => MessageBoxText != null );
		Assert.Equal( "Error during purchase. Please try again later. (Error 1)", MessageBoxText );
		Assert.Equal( 1, Assert.Single( Stored ).FailedAttemptCount );
		Assert.Equal( 0, StoreInventory.GetItemBalance( "coins_small" ) );

		// A restart with the same data retries the stored purchase on its own, raising the count
		// to 2 without crediting coins.
		Start( RuntimePlatform.Android, keepData: true );
		RunUntil( () => Stored[ 0 ].FailedAttemptCount == 2 );
		Assert.Equal( 0, Coins );
	}

	[Fact]
	public void EleventhFailureDropsThePurchase()
	{
		Start( RuntimePlatform.WebGLPlayer, frames: 0 );
		var purchase = new UnverifiedPurchase() { ProductID = "coins_small", TransactionID = "unknown-payment", FailedAttemptCount = 9 };
		PlayerPrefs.SetString( "store-unverified-transactions", JsonMapper.ToJson( new[] { purchase } ) );
		string aborted = null;
		Store.PurchaseReverifyAborted += ( id, transaction ) => aborted = transaction;
		// Starting from 9 failures, the automatic retry reaches 10 without aborting. Only the
		// retry from RestorePurchases aborts the purchase and removes it.
		RunUntil( () => Stored[ 0 ].FailedAttemptCount == 10 );
		Assert.Null( aborted );
		Host.Run( "call Game RestorePurchases" );
		RunUntil( () => aborted != null );
		Assert.Equal( "unknown-payment", aborted );
		Assert.Empty( Stored );
	}

	[Theory]
	[InlineData( RuntimePlatform.LinuxPlayer )]
	[InlineData( RuntimePlatform.Android )]
	[InlineData( RuntimePlatform.WebGLPlayer )]
	public void RestorePurchasesFinishes( RuntimePlatform platform )
	{
		Start( platform );
		Host.Run( "call Game RestorePurchases" );
		Host.Frames( 5 );
		// On every tested platform the restore must have ended within 5 frames.
		Assert.False( Store.IsRestoringTransactions );
	}

	[Fact]
	public void ScreenStackPathFollowsOpenScreens()
	{
		var stack = new ScreenStack();
		string entered = null;
		stack.EnteredScreen += path => entered = path;
		var shop = new CancellationToken();
		stack.PushUntil( "Main", ScreenStack.Type.TopLevelMenu, new CancellationToken() );
		stack.PushUntil( "Shop", ScreenStack.Type.ChildMenu, shop );
		stack.PushUntil( "Confirm", ScreenStack.Type.Dialog, new CancellationToken() );
		Assert.Equal( "Main/Shop/Confirm", entered );
		Assert.False( stack.IsNearBaseOfStack() );
		// Cancelling Shop's token removes it from the middle of the stack, so the path skips it
		// and the stack counts as near its base.
		shop.Cancel();
		Assert.Equal( "Main/Confirm", stack.GetCurrentScreenName() );
		Assert.True( stack.IsNearBaseOfStack() );
	}
}
