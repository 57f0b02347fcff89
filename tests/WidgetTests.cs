/*
 * Checks the scene's UI helper components: snapping lists, padding and pillarbox layout, platform
 * sprites, alpha propagation, the console address label, Facebook login and the selfie animation.
 * Most tests change a value or run a console command, advance frames and read the result.
 */
using CUDLR;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WidgetTests : GameTest
{
	static float Position( string list )
	{
		// List is a Unity ScrollRect, while any other name is read through AScrollRect's own
		// normalised position.
		return list == "List" ? Get<ScrollRect>( list ).horizontalNormalizedPosition : Get<AScrollRect>( list ).NormalisedXPosition;
	}

	[Theory]
	[InlineData( "List", 0.45f, 1 )]
	[InlineData( "List", 0.55f, 2 )]
	[InlineData( "AList", 0.9f, 3 )]
	public void ListSnapsToNearestNotchAfterDrag( string list, float dragTo, int notch )
	{
		Start();
		int changedTo = -1;
		Get<ScrollSnap>( list ).CurrentNotchIndexChanged += index => changedTo = index;
		Host.Run( "drag " + list + " " + dragTo );
		Host.Frames( 300 );
		Assert.Equal( notch, changedTo );
		// Notches sit at 0, 1/3, 2/3 and 1, so 0.45 is nearest 1/3 (notch 1), 0.55 is nearest 2/3
		// (notch 2) and 0.9 is nearest 1 (notch 3).
		Assert.Equal( notch / 3f, Position( list ), 3 );
	}

	[Fact]
	public void NoSnapWhileDraggingAndOneNotchPullsToStart()
	{
		Start();
		var list = Get<AScrollRect>( "AList" );
		list.OnBeginDrag( null );
		list.NormalisedXPosition = 0.45f;
		Host.Frames( 50 );
		// While a drag is open, 50 frames leave the position unmoved.
		Assert.Equal( 0.45f, list.NormalisedXPosition );
		list.OnEndDrag( null );

		var content = Host.Find( "Content" ).transform;
		Assert.Equal( 2, Get<ScrollSnap>( "List" ).GetNotchIndexOf( content.GetChild( 2 ).GetComponent<Image>() ) );
		// An image outside the list's content has notch index -1.
		Assert.Equal( -1, Get<ScrollSnap>( "List" ).GetNotchIndexOf( Get<Image>( "StoreBadge" ) ) );
		// Destroying children 1 to 3 leaves one notch, so 0.4 must snap back to 0.
		for ( int i = 1; i < 4; i++ ) Object.Destroy( content.GetChild( i ).gameObject );
		Host.Frames( 1 );
		Get<ScrollRect>( "List" ).horizontalNormalizedPosition = 0.4f;
		Host.Frames( 300 );
		Assert.Equal( 0f, Position( "List" ), 3 );
	}

	[Fact]
	public void PadderCentresContentUnlessWider()
	{
		Start();
		// At the default size the row is padded 150 on each side, and at width 900 the left
		// padding drops to 0.
		Assert.Equal( 150, Get<LayoutGroup>( "Row" ).padding.left );
		Assert.Equal( 150, Get<LayoutGroup>( "Row" ).padding.right );
		( (RectTransform) Host.Find( "Row" ).transform ).sizeDelta = new Vector2( 900f, 100f );
		Host.Find( "PaddedList" ).SetActive( false );
		Host.Find( "PaddedList" ).SetActive( true );
		Host.Frames( 3 );
		Assert.Equal( 0, Get<LayoutGroup>( "Row" ).padding.left );
	}

	[Fact]
	public void PillarboxerZeroesLeftOnWideScreens()
	{
		Start();
		var panel = (RectTransform) Host.Find( "Panel" ).transform;
		// The 1536x2048 screen is wider for its height than 1080x1920 and gets a zero left offset,
		// while the narrower screen gets 40.
		Host.Run( "resize 1536 2048" );
		Host.Frames( 1 );
		Assert.Equal( 0f, panel.offsetMin.x );
		Host.Run( "resize 1080 1920" );
		Host.Frames( 1 );
		Assert.Equal( 40f, panel.offsetMin.x );
	}

	[Fact]
	public void PlatformImageShowsThePlatformsSpriteWhereItHasOne()
	{
		Start( RuntimePlatform.IPhonePlayer );
		Assert.Equal( "badge-ios", Get<Image>( "StoreBadge" ).sprite.name );
		Start( RuntimePlatform.Android );
		Assert.Equal( "badge-android", Get<Image>( "StoreBadge" ).sprite.name );
		Start( RuntimePlatform.WebGLPlayer );
		Assert.Equal( "badge-web", Get<Image>( "StoreBadge" ).sprite.name );
		Start();
		Assert.Equal( "badge-default", Get<Image>( "StoreBadge" ).sprite.name );
	}

	[Fact]
	public void SetAlphaChildrenSkipsDontSetAlphaAndUsesSortersRenderers()
	{
		Start();
		// Caption and Shadow take the group's 0.5 and Kept keeps 1. Under the sorter, BearSprite
		// gets 0.25 while HatSprite keeps 1.
		Assert.Equal( 0.5f, Get<Text>( "Caption" ).color.a );
		Assert.Equal( 0.5f, Get<SpriteRenderer>( "Shadow" ).color.a );
		Assert.Equal( 1f, Get<Text>( "Kept" ).color.a );
		Assert.Equal( 0.25f, Get<SpriteRenderer>( "BearSprite" ).color.a );
		Assert.Equal( 1f, Get<SpriteRenderer>( "HatSprite" ).color.a );

		var added = new GameObject( "Scarf" ).AddComponent<SpriteRenderer>();
		added.transform.SetParent( Host.Find( "SortedGroup" ).transform );
		// A renderer added under SortedGroup picks up 0.25 after one frame.
		Host.Frames( 1 );
		Assert.Equal( 0.25f, added.color.a );
	}

	[Fact]
	public void ServerInfoShowsAddressOrRemovesItself()
	{
		Start();
		// The single GUI label must name a host with port 55000 and a count.
		Assert.Matches( @"^Console: \S+:55000 \(1/\d+\)$", Assert.Single( GUI.labels ) );
		var lone = new GameObject( "LoneInfo" ).AddComponent<ServerInfo>();
		Host.Frames( 2 );
		// A ServerInfo added on its own object destroys itself within two frames, so the reference
		// compares equal to null.
		Assert.True( lone == null );
	}

	[Fact]
	public void FacebookLoginWaitsForTheSdk()
	{
		Start( RuntimePlatform.WebGLPlayer, frames: 0 );
		bool? result = null, loggedIn = false;
		FacebookMediator.Instance.LoggedIn += () => loggedIn = true;
		FacebookMediator.Instance.FacebookLogin( success => result = success );
		Assert.False( Facebook.Unity.FB.IsInitialized );
		// Before the SDK is initialised the login callback has not run. Three frames later it
		// reports success, LoggedIn has fired and FBUserId matches the SDK token.
		Assert.Null( result );
		Host.Frames( 3 );
		Assert.True( result );
		Assert.True( loggedIn );
		Assert.Equal( Facebook.Unity.AccessToken.CurrentAccessToken.UserId, FacebookMediator.Instance.FBUserId );
	}

	[Fact]
	public void SelfieFlashRunsCallback()
	{
		Start();
		bool flashed = false;
		Get<SelfiePhoneAnimatorMediator>( "Phone" ).TakeSelfieOn( Get<AlphaBear>( "Bear" ), () => flashed = true );
		// TakeSelfieOn reparents the phone to PhoneBone and sets the bear's selfie parameter, and
		// the flash callback runs only after OnSelfiePose and OnFlash.
		Assert.Same( Host.Find( "PhoneBone" ).transform, Host.Find( "Phone" ).transform.parent );
		Assert.Equal( true, Get<Animator>( "Bear" ).parameters[ "selfie" ] );
		Host.Run( "call Bear OnSelfiePose" );
		Assert.True( Get<Animator>( "Phone" ).parameters.ContainsKey( "on-flash" ) );
		Host.Run( "call Phone OnFlash" );
		Assert.True( flashed );
	}
}
