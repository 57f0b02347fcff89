/*
 * Runs the end-of-match score screen. RefreshText waits for a curtain fade, hides the match board
 * and fills in the longest word, the per-bear breakdown rows and the score totals. It then
 * staggers fade-in tweens so the rows appear one after another. When the match defines rewards, a
 * reward bar animates and its completion event reveals the continue button; otherwise the total is
 * written at once and the button follows the last tween. OnContinue either quits the match or
 * fades into a reward screen prefab chosen by match mode, started with the reward and tier that
 * RefreshText stored.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class ScoreUI : MonoBehaviour
{
	public GameObject matchUI;
	public AlphaMatch alphaMatch;

	public Image line;
	public Text textYourScore;
	public Text textLongestWord;
	public Text textLetterScore;
	public BearScoreBreakdownView bigBearsScoreView;
	public CanvasGroupTweener bigBearsCanvasGroup;
	public Text textTotalScore;
	public RewardBarController rewardBar;
	public CanvasGroup rewardBarGroup;
	public CanvasGroup continueButtonGroup;
	public Text textLongestWordValue;
	public Text textLetterScoreValue;
	public GameObject firstBearScoreBreakdown;
	public CanvasGroup scoreScreenGroup;
	public GameObject highScoreNotifier;
	
	public GameObject eggRewardScreenPrefab;
	public GameObject competitiveRewardScreenPrefab;
	public GameObject competitiveResponseRewardScreenPrefab;
	/// <summary>
	/// Filled by InstantiateRewardScreen; TransitionToRewardScreen then drives the presentation
	/// through this controller.
	/// </summary>
	public RewardScreen rewardScreenController { get; set; }
	public GameObject rewardScreenRoot { get; set; }

	/// <summary>
	/// Kept from RefreshText so TransitionToRewardScreen can pass them to the reward screen later.
	/// </summary>
	MatchRewardsCard.Reward rewardContents;
	MatchRewardTier rewardTier;

	bool isHighScore;

	/// <summary>
	/// Scales every tween length and every gap between reveal steps; at 0.5 each step lasts half a
	/// second and starts half a second after the previous one.
	/// </summary>
	public float speed = 0.5f;

	public IEnumerator RefreshText( MatchRewardsCard.Reward reward, int letterScore, int bearsScore, IDictionary< string, int > bearContributions, MatchRewardTier rewardTier )
	{
		rewardContents = reward;
		this.rewardTier = rewardTier;

		// Summed before the loop below takes bear contributions out of letterScore, so the total
		// uses the score as it was passed in.
		var totalScore = letterScore + bearsScore;

		var matchID = SingletonBehaviour< AlphaMatch >.Instance.MatchDefinition.ID;
		isHighScore = MetaGameService.Instance.LocalLeaderboards.IsHighScore( matchID, totalScore );

		// The curtain stays down until this token is cancelled, which happens after the board is
		// hidden and the menu background is requested.
		var curtainDown = new CancellationToken();

		SingletonBehaviour< AlphaGame >.Instance.curtain.RequestCurtainDownUntil( curtainDown, Curtain.Drop.Fade );
		while ( !SingletonBehaviour< AlphaGame >.Instance.curtain.IsCurtainFullyDown )
			yield return null;

		SingletonBehaviour< AlphaGame >.Instance.boardElements.DisappearAll();
		matchUI.SetActive( false );
		SingletonBehaviour< AlphaGame >.Instance.menuBg.RequestMenuBG();
		curtainDown.Cancel();

		gameObject.SetActive( true );

		continueButtonGroup.alpha = 0f;
		continueButtonGroup.GetComponent< Button >().interactable = false;
		
		if( alphaMatch.LongestWord != null )
		{
			textLongestWordValue.text = "\"" + alphaMatch.LongestWord.ToUpper() + "\"";
		}
		else
		{
			textLongestWordValue.text = "\"\"";
		}

		// One slot per bear contribution; with no contributions the array is empty, so the fade
		// loop further down does nothing.
		GameObject[] breakdownTweeners = new GameObject[ bearContributions.Count ];
		if ( bearContributions.Count == 0 )
		{
			firstBearScoreBreakdown.SetActive( false );
		}
		else
		{
			var bearIndex = 0;
			var siblingRootIndex = firstBearScoreBreakdown.transform.GetSiblingIndex();

			var def = SingletonBehaviour<AlphaMatch>.Instance.MatchDefinition;
			foreach ( var kv in bearContributions )
			{
				// The letter score shown excludes bear contributions, e.g. letterScore 500 with
				// bears worth 120 and 80 shows 300.
				letterScore -= kv.Value;

				// The first entry reuses the template row; each later entry is a clone placed
				// right after it under the same parent, so the rows follow dictionary order.
				var breakdownObject = bearIndex == 0 ? firstBearScoreBreakdown : Object.Instantiate( firstBearScoreBreakdown );
				if ( bearIndex > 0 )
				{
					var breakdownTransform = breakdownObject.transform;
					breakdownTransform.SetParent( firstBearScoreBreakdown.transform.parent, true );
					breakdownTransform.SetSiblingIndex( siblingRootIndex + bearIndex );
					breakdownTransform.localScale = Vector3.one;
				}

				var breakdownView = breakdownObject.GetComponent< BearScoreBreakdownView >();
				var modifier = def.FindLevelledModifierNamed( kv.Key );
				var tint = SingletonBehaviour<AlphaMenu>.Instance.uiConstants.GetColorForModifier( modifier );
				breakdownView.Set( modifier.BearName, modifier.Description, tint, kv.Value );

				breakdownTweeners[ bearIndex ] = breakdownObject;
				bearIndex++;
			}
		}

		textLetterScoreValue.text = letterScore.ToString( "n0" );

		var bigBearsColor = SingletonBehaviour<AlphaMenu>.Instance.uiConstants.bigBearScoreColor;
		bigBearsScoreView.Set( "Big Bears", "Bigger bears = more pts", bigBearsColor, bearsScore );

		var delay = 0f;
		// HOTween.From with a relative colour whose alpha is -1 starts each element one alpha
		// lower and tweens it back to its set colour; delay grows after each group so the groups
		// fade in one at a time.
		HOTween.From( line, 1f * speed, "color", new Color( 0f, 0f, 0f, -1f ), true, EaseType.Linear, delay );
		HOTween.From( textYourScore, 1f * speed, "color", new Color( 0f, 0f, 0f, -1f ), true, EaseType.Linear, delay );
		delay += 1f * speed;

		HOTween.From( textLongestWord, 1f * speed, "color", new Color( 0f, 0f, 0f, -1f ), true, EaseType.Linear, delay );
		HOTween.From( textLongestWordValue, 1f * speed, "color", new Color( 0f, 0f, 0f, -1f ), true, EaseType.Linear, delay );
		delay += 1f * speed;

		HOTween.From( textLetterScore, 1f * speed, "color", new Color( 0f, 0f, 0f, -1f ), true, EaseType.Linear, delay );
		HOTween.From( textLetterScoreValue, 1f * speed, "color", new Color( 0f, 0f, 0f, -1f ), true, EaseType.Linear, delay );
		delay += 1f * speed;

		HOTween.From( bigBearsCanvasGroup, 1f * speed, "alpha", -1f, true, EaseType.Linear, delay );
		delay += 1f * speed;

		// Each bear row gets its own step; with speed 0.5 and two bears the rows start at 2.0 and
		// 2.5 seconds, and the total score starts at 3.0.
		for ( var breakdownIndex = 0; breakdownIndex < breakdownTweeners.Length; ++breakdownIndex )
		{
			var group = breakdownTweeners[ breakdownIndex ].GetComponent< CanvasGroupTweener >();
			HOTween.From( group, 1f * speed, "alpha", -1f, true, EaseType.Linear, delay );

			delay += 1f * speed;
		}

		HOTween.From( textTotalScore, 1f * speed, "color", new Color( 0f, 0f, 0f, -1f ), true, EaseType.Linear, delay );
		delay += 1f * speed;

		// With rewards, the bar starts animating when its fade-in tween starts, and the continue
		// button waits for AnimationCompleted rather than for a delay.
		var isRewardBarShown = alphaMatch.MatchDefinition.Rewards.Length > 0;
		if ( isRewardBarShown )
		{
			rewardBar.Reset( alphaMatch.MatchDefinition, totalScore );
			var rewardBarGroupTweener = rewardBarGroup.gameObject.AddComponent< CanvasGroupTweener >();
			HOTween.From( rewardBarGroupTweener, 1f * speed,
				new TweenParms()
				.Prop( "alpha", -1f, true )
				.Ease( EaseType.Linear )
				.Delay( delay )
				.OnStart( () => rewardBar.Animate() ) );
			delay += 1f * speed;

			rewardBar.AnimationCompleted += OnRewardBarFull;
		}
		else
		{
			// With no reward bar, the total is written here and the button appears after the last
			// reveal step.
			textTotalScore.text = totalScore.ToString( "n0" ) + "pts";

			rewardBarGroup.gameObject.SetActive( false );
			ShowContinueButtonAfterDelay( delay );
		}
	}

	void OnRewardBarFull( RewardBarController.Reward reward )
	{
		ShowContinueButtonAfterDelay( 0f );
	}

	void ShowContinueButtonAfterDelay( float delay )
	{
		// The button becomes clickable at once while its fade waits for the delay; the high score
		// notice appears when that fade starts.
		continueButtonGroup.GetComponent< Button >().interactable = true;
		HOTween.To( continueButtonGroup, speed,
			new TweenParms()
			.Prop( "alpha", 1f )
			.Ease( EaseType.Linear )
			.Delay( delay )
			.OnStart( () => { if ( isHighScore ) highScoreNotifier.SetActive( true ); } ) );
	}

	public void OnContinue()
	{
		// Outside competitive mode, the reward screen is skipped when the reward bar was hidden or
		// no tier was earned; competitive matches always go on to it.
		var skipRewardScreen =
			   SingletonBehaviour<AlphaMatch>.Instance.CurrentMatchMode != MenuMode.Competitive
			&& ( !rewardBarGroup.gameObject.activeInHierarchy || rewardTier == MatchRewardTier.None );
		if ( skipRewardScreen )
		{
		    alphaMatch.QuitMatch();
		    return;
	    }
		
		// Disabled so that a second press does not start another transition.
		continueButtonGroup.GetComponent< Button >().interactable = false;

		StartCoroutine( TransitionToRewardScreen() );
	}

	public void InstantiateRewardScreen()
	{
		var rewardScreenPrefab = SelectRewardScreenPrefab();
		rewardScreenRoot = Instantiate( rewardScreenPrefab );

		// Placed under the match's score screen; zero offsets put the first RectTransform's edges
		// on its anchors, at unit scale.
		rewardScreenRoot.transform.SetParent( SingletonBehaviour< AlphaMatch >.Instance.scoreScreen.transform );
		var rootRect = rewardScreenRoot.GetComponentInChildren< RectTransform >();
		rootRect.offsetMin = new Vector2( 0f, 0f );
		rootRect.offsetMax = new Vector2( 0f, 0f );
		rootRect.localScale = Vector3.one;

		rewardScreenController = rewardScreenRoot.GetComponentInChildren< RewardScreen >();
	}

	GameObject SelectRewardScreenPrefab()
	{
		// Non-competitive matches get the egg screen; competitive ones pick between the response
		// and standard prefabs.
		if ( SingletonBehaviour< AlphaMatch >.Instance.CurrentMatchMode != MenuMode.Competitive )
			return eggRewardScreenPrefab;

		if ( SingletonBehaviour< AlphaMatch >.Instance.MatchDefinition.IsCompetitiveResponseMatch )
			return competitiveResponseRewardScreenPrefab;

		return competitiveRewardScreenPrefab;
	}

	IEnumerator TransitionToRewardScreen()
	{
		var curtainDown = new CancellationToken();
		// The reward screen is built and initialised while the curtain is down; raiseAfterLower
		// has the curtain lift again afterwards.
		yield return StartCoroutine( SingletonBehaviour<AlphaGame>.Instance.LowerCurtain( Curtain.Drop.Fade, curtainDown, raiseAfterLower: true ) );
		curtainDown.Cancel();

		InstantiateRewardScreen();
		scoreScreenGroup.gameObject.SetActive( false );
		rewardScreenController.InitPresentation( rewardTier, rewardContents );

		// The presentation and the egg sound wait until the curtain is fully up.
		while ( !SingletonBehaviour< AlphaGame >.Instance.curtain.IsCurtainFullyUp )
			yield return null;
		rewardScreenController.StartPresentation();
		SoundManager.Instance.EggAwarded.Play();
	}
}
