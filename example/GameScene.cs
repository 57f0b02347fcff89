// The example scene, built in code as a loaded scene would be: each root is made inactive, its
// fields are set, then the roots are activated in order.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class GameScene
{
	/// <summary>
	/// Every object made by Root with active left true, in creation order. Build switches them on
	/// only at its end, so each root's fields are already set when its components wake, as in a
	/// loaded scene.
	/// </summary>
	static readonly List<GameObject> roots = new List<GameObject>();

	public static void Build()
	{
		// Drops the roots of an earlier Build, so the final loop activates only the roots made by
		// this call.
		roots.Clear();

		var game = Root( "Game" );
		var iap = game.AddComponent<IAP_Manager>();
		// This must be set before activation, because AlphaGame.Start subscribes to the manager's
		// PurchaseError.
		game.AddComponent<AlphaGame>().IAP_Managing = iap;
		game.AddComponent<PersistenceController>();

		var match = Root( "Match" ).AddComponent<AlphaMatch>();
		var alphaGame = game.GetComponent<AlphaGame>();

		var board = Root( "Board" );
		// The two Tile children are what BoardElements.DisappearAll hides and what
		// AlphaMatch.StartMatch shows again.
		alphaGame.boardElements = board.AddComponent<BoardElements>();
		Child( "Tile", board ).AddComponent<SpriteRenderer>();
		Child( "Tile", board ).AddComponent<SpriteRenderer>();
		var matchUI = Root( "MatchUI" );
		Text( "MatchScore", matchUI );
		// Passing false keeps MenuBG out of roots, so it is still inactive after Build.
		alphaGame.menuBg = Root( "MenuBG", false ).AddComponent<MenuBG>();
		alphaGame.menuBg.gameObject.AddComponent<Image>();
		var curtain = Root( "Curtain" );
		// Alpha 0 means the curtain starts fully up. Curtain.Update then raises alpha only while a
		// down request's token is live.
		curtain.AddComponent<CanvasGroup>().alpha = 0f;
		alphaGame.curtain = curtain.AddComponent<Curtain>();
		var sound = Root( "Sound" );
		// The SoundManager gets its EggAwarded source from a child object, not from the Sound
		// object itself.
		sound.AddComponent<SoundManager>().EggAwarded = Child( "EggAwarded", sound ).AddComponent<AudioSource>();
		// The score screen is given this match and the MatchUI root, because ScoreUI holds
		// references to both.
		BuildScoreScreen( match, matchUI );
		BuildWidgets();

		Root( "Menu" ).AddComponent<AlphaMenu>();

		var messageBox = Root( "MessageBox" );
		var dialog = Child( "Dialog", messageBox );
		Child( "CloseButton", dialog ).AddComponent<Button>();
		// Set writes the private dialog and messageText fields by reflection. The dialog is
		// switched off next, so the message box starts hidden even though its root is activated.
		Set( messageBox.AddComponent<PopUpDialogRequest>(), "dialog", dialog, "messageText", Child( "Message", dialog ).AddComponent<Text>() );
		dialog.SetActive( false );

		// Roots wake in creation order: Game first, then Match, Board and the rest, with
		// MessageBox last.
		foreach ( var root in roots ) root.SetActive( true );
	}

	static void BuildScoreScreen( AlphaMatch match, GameObject matchUI )
	{
		// The score screen is left inactive; AlphaGame.QuitToMenu deactivates it again after each
		// match.
		var screen = Root( "ScoreScreen", false );
		match.scoreScreen = screen;
		var panel = Child( "ScorePanel", screen );
		var ui = screen.AddComponent<ScoreUI>();
		ui.matchUI = matchUI;
		ui.alphaMatch = match;
		ui.scoreScreenGroup = panel.AddComponent<CanvasGroup>();
		ui.line = Child( "Line", panel ).AddComponent<Image>();
		ui.textYourScore = Text( "YourScore", panel, "Your score" );
		ui.textLongestWord = Text( "LongestWord", panel, "Longest word" );
		ui.textLongestWordValue = Text( "LongestWordValue", panel );
		ui.textLetterScore = Text( "LetterScore", panel, "Letter score" );
		ui.textLetterScoreValue = Text( "LetterScoreValue", panel );
		// Row components are fetched back with GetComponent because BearRow returns the row object
		// and sets the view's fields itself.
		var bigBears = BearRow( "BigBears", panel );
		ui.bigBearsScoreView = bigBears.GetComponent<BearScoreBreakdownView>();
		ui.bigBearsCanvasGroup = bigBears.GetComponent<CanvasGroupTweener>();
		// This template row is the only original child of BearRows. QuitToMenu destroys its
		// siblings named "BearRow(Clone)" and keeps the template.
		ui.firstBearScoreBreakdown = BearRow( "BearRow", Child( "BearRows", panel ) );
		ui.textTotalScore = Text( "TotalScore", panel );
		// The ticker gets linear easing from 0 to 1 over 1 second, and the same instance becomes
		// the reward bar's totalTicker.
		var ticker = Set( ui.textTotalScore.gameObject.AddComponent<ScoreTicker>(), "easing", AnimationCurve.Linear( 0f, 0f, 1f, 1f ), "duration", 1f );
		var bar = Child( "RewardBar", panel );
		ui.rewardBarGroup = bar.AddComponent<CanvasGroup>();
		ui.rewardBar = Set( bar.AddComponent<RewardBarController>(), "fill", Child( "Fill", bar ).transform, "totalTicker", ticker );
		var continueButton = Child( "Continue", panel );
		continueButton.AddComponent<Button>();
		ui.continueButtonGroup = continueButton.AddComponent<CanvasGroup>();
		ui.highScoreNotifier = Child( "HighScore", panel );
		Text( "HighScoreText", ui.highScoreNotifier, "New high score!" );
		// The notifier starts hidden, and QuitToMenu hides it again.
		ui.highScoreNotifier.SetActive( false );

		// Prefabs stays inactive, so the three reward screen templates under it never run by
		// themselves.
		var prefabs = Root( "Prefabs", false );
		ui.eggRewardScreenPrefab = RewardScreenPrefab( "EggRewardScreen", prefabs );
		ui.competitiveRewardScreenPrefab = RewardScreenPrefab( "CompetitiveRewardScreen", prefabs );
		ui.competitiveResponseRewardScreenPrefab = RewardScreenPrefab( "ResponseRewardScreen", prefabs );
	}

	static void BuildWidgets()
	{
		// The two lists share one layout; the first uses Unity's ScrollRect and the second uses
		// AScrollRect.
		ScrollList( "List", true );
		ScrollList( "AList", false );

		// The list is 800 wide and its row is 500 wide, which leaves 300 of width that the row
		// does not cover.
		var padded = Root( "PaddedList" );
		( (RectTransform) padded.transform ).sizeDelta = new Vector2( 800f, 100f );
		var row = Child( "Row", padded );
		( (RectTransform) row.transform ).sizeDelta = new Vector2( 500f, 100f );
		Set( padded.AddComponent<ScrollPadder>(), "layoutToPad", row.AddComponent<LayoutGroup>(), "spaceToFill", padded.transform );

		// A left offset of 40 makes Host.Describe print this panel's offsets. Describe omits
		// all-zero offsets, so the screen command shows whether they change.
		var panel = Root( "Panel" );
		( (RectTransform) panel.transform ).offsetMin = new Vector2( 40f, 0f );
		Set( panel.AddComponent<Pillarboxer>(), "zeroLeftOnWide", panel.transform );

		// The default sprite's name differs from each of the three platform sprites, so the sprite
		// shown by screen tells which one is in use.
		var badge = Root( "StoreBadge" );
		badge.AddComponent<Image>().sprite = new Sprite() { name = "badge-default" };
		Set( badge.AddComponent<PlatformDependentImage>(), "androidSprite", new Sprite() { name = "badge-android" },
			"iOSSprite", new Sprite() { name = "badge-ios" }, "webSprite", new Sprite() { name = "badge-web" } );

		// Alpha 0.5 is set over a Text, an Image and a SpriteRenderer child. The Kept text carries
		// DontSetAlpha, which marks an object SetAlphaChildren leaves alone.
		var faded = Root( "FadedGroup" );
		faded.AddComponent<SetAlphaChildren>().alpha = 0.5f;
		Text( "Caption", faded, "Bears" );
		Child( "Icon", faded ).AddComponent<Image>();
		Child( "Shadow", faded ).AddComponent<SpriteRenderer>();
		Text( "Kept", faded, "Opaque" ).gameObject.AddComponent<DontSetAlpha>();
		// This group combines IsometricSorter with alpha 0.25. Its hat sprite is marked
		// DontSetAlpha and its bear sprite is not.
		var sorted = Root( "SortedGroup" );
		sorted.AddComponent<IsometricSorter>();
		sorted.AddComponent<SetAlphaChildren>().alpha = 0.25f;
		Child( "BearSprite", sorted ).AddComponent<SpriteRenderer>();
		Child( "HatSprite", sorted ).AddComponent<SpriteRenderer>().gameObject.AddComponent<DontSetAlpha>();

		var bear = Root( "Bear" );
		bear.AddComponent<Animator>();
		bear.AddComponent<BearAnimationMediator>();
		// The phone bone is a child of the bear object, not of the separate Phone root.
		bear.AddComponent<AlphaBear>().phoneBone = Child( "PhoneBone", bear ).transform;
		var phone = Root( "Phone" );
		phone.AddComponent<Animator>();
		phone.AddComponent<SelfiePhoneAnimatorMediator>();

		var console = Root( "Console" );
		console.AddComponent<CUDLR.Server>();
		Child( "ServerInfo", console ).AddComponent<ServerInfo>();
	}

	/// <summary>Four notches and an end piece that is not a notch, wider than the view.</summary>
	static void ScrollList( string name, bool unityScrollRect )
	{
		// Each list is a 400 by 200 view whose content is 1600 wide.
		var list = Root( name );
		( (RectTransform) list.transform ).sizeDelta = new Vector2( 400f, 200f );
		var content = (RectTransform) Child( "Content", list ).transform;
		// With a content width of 1600 in a 400 view, the overflow is 1200.
		// AScrollRect.NormalisedXPosition 0.5 therefore sets content offsetMin.x to -600.
		content.sizeDelta = new Vector2( 1600f, 200f );
		// Notch0 to Notch3 get an Image. The End child is added after them without one.
		for ( int i = 0; i < 4; i++ ) Child( "Notch" + i, content.gameObject ).AddComponent<Image>();
		Child( "End", content.gameObject );
		// The content is assigned before ScrollSnap is added, so each scroll component already has
		// its content.
		if ( unityScrollRect ) list.AddComponent<ScrollRect>().content = content;
		else list.AddComponent<AScrollRect>().content = content;
		// The list name is part of each log line, so the two lists' notch changes can be told
		// apart.
		list.AddComponent<ScrollSnap>().CurrentNotchIndexChanged += ( index ) => Debug.Log( name + " notch " + index );
	}

	static GameObject BearRow( string name, GameObject parent )
	{
		// The row gets a CanvasGroup before its CanvasGroupTweener, whose alpha property reads and
		// writes that group.
		var row = Child( name, parent );
		row.AddComponent<CanvasGroup>();
		row.AddComponent<CanvasGroupTweener>();
		Set( row.AddComponent<BearScoreBreakdownView>(), "nameText", Text( "Name", row ), "descriptionText", Text( "Description", row ),
			"pointsText", Text( "Points", row ), "tint", Child( "Tint", row ).AddComponent<Image>() );
		return row;
	}

	static GameObject RewardScreenPrefab( string name, GameObject prefabs )
	{
		var root = Child( name, prefabs );
		Child( "ContinueButton", root ).AddComponent<Button>();
		// The reward screen's private wonText and group fields point at its Won text and at the
		// CanvasGroup on its own root.
		Set( root.AddComponent<RewardScreen>(), "wonText", Text( "Won", root ), "group", root.AddComponent<CanvasGroup>() );
		return root;
	}

	/// <summary>
	/// Text is empty unless given, so value fields are left blank until the score screen fills
	/// them.
	/// </summary>
	static Text Text( string name, GameObject parent, string text = "" )
	{
		var t = Child( name, parent ).AddComponent<Text>();
		t.text = text;
		return t;
	}

	/// <summary>
	/// Every root is inactive at birth; the active flag decides only whether Build switches it on
	/// later.
	/// </summary>
	static GameObject Root( string name, bool active = true )
	{
		var o = new GameObject( name );
		o.SetActive( false );
		if ( active ) roots.Add( o );
		return o;
	}

	static GameObject Child( string name, GameObject parent )
	{
		var o = new GameObject( name );
		// With worldPositionStays false, the child keeps its local position and scale under the
		// parent.
		o.transform.SetParent( parent.transform, false );
		return o;
	}

	/// <summary>Sets fields by name, as the scene's serialised values are.</summary>
	static T Set<T>( T target, params object[] namesAndValues )
	{
		// Arguments come in name, value pairs, for example "fill", transform.
		for ( int i = 0; i < namesAndValues.Length; i += 2 )
		{
			FieldInfo field = null;
			// DeclaredOnly limits each GetField to one type, so the loop climbs BaseType until a
			// type declares the name, which also reaches private fields declared in base classes.
			for ( var t = target.GetType(); field == null; t = t.BaseType )
				field = t.GetField( (string) namesAndValues[ i ], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly );
			field.SetValue( target, namesAndValues[ i + 1 ] );
		}
		return target;
	}
}
