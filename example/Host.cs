// The example host's commands: frames, call, drag, resize, focus, pause, load, screen and quit.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
	/// <summary>Runs one command line; false once the game has quit.</summary>
	public static bool Run( string line )
	{
		// Runs of spaces are removed, so a blank or all-space line yields no words and is ignored.
		var words = line.Split( ' ', StringSplitOptions.RemoveEmptyEntries );
		if ( words.Length == 0 ) return true;
		try
		{
			// Only argument, format and index errors are reported and survive. For example,
			// "frames" with no count fails at words[1] and prints "bad command".
			return Run( words );
		}
		catch ( Exception e ) when ( e is ArgumentException || e is FormatException || e is IndexOutOfRangeException )
		{
			Console.WriteLine( "bad command: " + e.Message );
			return true;
		}
	}

	static bool Run( string[] words )
	{
		switch ( words[ 0 ] )
		{
			case "frames":
				// Each unit of the count runs one Engine.Frame, so "frames 3" runs three frames.
				Frames( int.Parse( words[ 1 ] ) );
				break;
			case "call":
				// Every word after the method name is passed on as an argument string.
				Call( Find( words[ 1 ] ), words[ 2 ], words.Skip( 3 ).ToArray() );
				break;
			case "drag":
				Drag( Find( words[ 1 ] ), float.Parse( words[ 2 ], CultureInfo.InvariantCulture ) );
				break;
			case "resize":
				Screen.width = int.Parse( words[ 1 ] );
				Screen.height = int.Parse( words[ 2 ] );
				break;
			case "focus":
				// Only the exact word "on" sends true; any other word sends false.
				SendToAll( "OnApplicationFocus", words[ 1 ] == "on" );
				break;
			case "pause":
				SendToAll( "OnApplicationPause", words[ 1 ] == "on" );
				break;
			case "load":
				SceneManager.LoadScene( words[ 1 ] );
				break;
			case "screen":
				// Only active objects are printed, each with its active children indented,
				// followed by any GUI labels.
				foreach ( var root in SceneManager.GetActiveScene().GetRootGameObjects() ) Print( root, "" );
				foreach ( var label in GUI.labels ) Console.WriteLine( "GUI label: " + label );
				break;
			case "quit":
				Application.Quit();
				// Returning false ends the read loop in Program.Main.
				return false;
			default:
				Console.WriteLine( "unknown command " + words[ 0 ] );
				break;
		}
		return true;
	}

	public static void Frames( int count )
	{
		for ( int i = 0; i < count; i++ ) Engine.Frame();
	}

	public static GameObject Find( string name )
	{
		// If several objects share a name, the first one in Engine.objects wins. An unknown name
		// throws ArgumentException, which Run reports as a bad command.
		return Engine.objects.FirstOrDefault( o => o.name == name ) ?? throw new ArgumentException( "no object " + name );
	}

	/// <summary>Calls a method of a component on the object, as a button, a menu or an animation event does.</summary>
	public static void Call( GameObject target, string methodName, params string[] args )
	{
		// The true argument includes inactive components, and the filter keeps only the target's
		// own. The first component with a fitting method is the one called.
		foreach ( var component in target.GetComponentsInChildren<Component>( true ).Where( c => c.gameObject == target ) )
		{
			// A method fits when its required parameters are no more than the arguments and its
			// total parameters no fewer. For example, M(int a, int b = 2) accepts one or two
			// arguments.
			var method = component.GetType().GetMethods( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic )
				.FirstOrDefault( m => m.Name == methodName && m.GetParameters().Count( p => !p.IsOptional ) <= args.Length && m.GetParameters().Length >= args.Length );
			if ( method == null ) continue;
			// Parameters beyond the given arguments take their declared defaults.
			var values = method.GetParameters().Select( ( p, i ) => i < args.Length ? Convert( args[ i ], p.ParameterType ) : p.DefaultValue ).ToArray();
			try
			{
				var result = method.Invoke( component, values );
				// An IEnumerator result is started as a coroutine on that behaviour, as Unity does
				// for a coroutine method.
				if ( result is IEnumerator routine && component is MonoBehaviour behaviour ) behaviour.StartCoroutine( routine );
			}
			catch ( TargetInvocationException e )
			{
				// Exceptions thrown inside the called method arrive wrapped, so the inner
				// exception is printed.
				Console.WriteLine( "call failed: " + e.InnerException );
			}
			return;
		}
		Console.WriteLine( "no method " + methodName + " on " + target.name );
	}

	static object Convert( string arg, Type type )
	{
		// Enum arguments are matched by member name, for example "Competitive".
		if ( type.IsEnum ) return Enum.Parse( type, arg );
		// A component argument names an object. The first component of the parameter's type on
		// that object or its children is passed.
		if ( typeof( Component ).IsAssignableFrom( type ) ) return Find( arg ).GetComponentsInChildren<Component>( true ).First( type.IsInstanceOfType );
		// An Action argument becomes a callback that logs the argument word when it runs.
		if ( type == typeof( Action ) ) return (Action) ( () => Debug.Log( "callback " + arg + " ran" ) );
		// Invariant culture makes "1.5" parse the same on any locale.
		return System.Convert.ChangeType( arg, type, CultureInfo.InvariantCulture );
	}

	/// <summary>Drags a scroll list to a normalised position: begin-drag, move, end-drag.</summary>
	public static void Drag( GameObject list, float position )
	{
		var data = new PointerEventData();
		foreach ( var handler in list.GetComponentsInChildren<IBeginDragHandler>().Where( h => ( (Component) h ).gameObject == list ) ) handler.OnBeginDrag( data );
		// One frame runs between begin-drag and the position change, and another after it. Update
		// therefore sees the list while it is being dragged.
		Engine.Frame();
		foreach ( var component in list.GetComponentsInChildren<Component>().Where( c => c.gameObject == list ) )
		{
			// Unity's ScrollRect exposes horizontalNormalizedPosition, and AScrollRect exposes
			// NormalisedXPosition.
			var property = component.GetType().GetProperty( "horizontalNormalizedPosition" ) ?? component.GetType().GetProperty( "NormalisedXPosition" );
			if ( property != null ) property.SetValue( component, position );
		}
		Engine.Frame();
		foreach ( var handler in list.GetComponentsInChildren<IEndDragHandler>().Where( h => ( (Component) h ).gameObject == list ) ) handler.OnEndDrag( data );
	}

	static void SendToAll( string message, bool value )
	{
		// ToList takes a snapshot, so objects a handler adds are not visited in this pass.
		foreach ( var o in Engine.objects.ToList().Where( o => o.activeInHierarchy ) ) o.SendMessage( message, value );
	}

	static void Print( GameObject o, string indent )
	{
		// An inactive object is skipped along with its whole subtree.
		if ( !o.activeInHierarchy ) return;
		var parts = o.GetComponentsInChildren<Component>().Where( c => c.gameObject == o ).Select( Describe ).Where( s => s != null );
		Console.WriteLine( indent + o.name + " " + string.Join( " ", parts ) );
		foreach ( Transform child in Enumerable.Range( 0, o.transform.childCount ).Select( o.transform.GetChild ) ) Print( child.gameObject, indent + "  " );
	}

	static string Describe( Component c )
	{
		switch ( c )
		{
			case RectTransform r:
				// All-zero offsets return null, which Print drops, so only moved rects show
				// offsets.
				return r.offsetMin.x == 0f && r.offsetMin.y == 0f && r.offsetMax.x == 0f && r.offsetMax.y == 0f ? null : "offsets=" + r.offsetMin + "/" + r.offsetMax;
			case Text t: return "text=\"" + t.text + "\" alpha=" + t.color.a.ToString( "0.##" );
			case Image i: return "sprite=" + ( i.sprite == null ? "none" : i.sprite.name ) + " alpha=" + i.color.a.ToString( "0.##" );
			case SpriteRenderer s: return "sprite=" + ( s.sprite == null ? "none" : s.sprite.name ) + " alpha=" + s.color.a.ToString( "0.##" );
			case CanvasGroup g: return "alpha=" + g.alpha.ToString( "0.##" );
			case LayoutGroup l: return "padding=" + l.padding;
			case Button b: return "interactable=" + b.interactable;
			case ScrollRect s: return "position=" + s.horizontalNormalizedPosition.ToString( "0.###" );
			// An AudioSource appears in the listing only while it is playing.
			case AudioSource a: return a.isPlaying ? "playing" : null;
			case Animator a: return "animator=" + string.Join( ",", a.parameters.Select( p => p.Key + ":" + p.Value ) );
			default: return null;
		}
	}
}
