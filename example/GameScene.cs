// The example scene, built in code as a loaded scene would be: each root is made inactive, its
// fields are set, then the roots are activated in order.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class GameScene
{
	static readonly List<GameObject> roots = new List<GameObject>();

	public static void Build()
	{
		roots.Clear();

		var game = Root( "Game" );
		var iap = game.AddComponent<IAP_Manager>();
		game.AddComponent<AlphaGame>().IAP_Managing = iap;
		game.AddComponent<PersistenceController>();

		Root( "Match" ).AddComponent<AlphaMatch>();

		Root( "Menu" ).AddComponent<AlphaMenu>();

		var messageBox = Root( "MessageBox" );
		var dialog = Child( "Dialog", messageBox );
		Child( "CloseButton", dialog ).AddComponent<Button>();
		Set( messageBox.AddComponent<PopUpDialogRequest>(), "dialog", dialog, "messageText", Child( "Message", dialog ).AddComponent<Text>() );
		dialog.SetActive( false );

		foreach ( var root in roots ) root.SetActive( true );
	}

	static GameObject Root( string name )
	{
		var o = new GameObject( name );
		o.SetActive( false );
		roots.Add( o );
		return o;
	}

	static GameObject Child( string name, GameObject parent )
	{
		var o = new GameObject( name );
		o.transform.SetParent( parent.transform, false );
		return o;
	}

	/// <summary>Sets fields by name, as the scene's serialised values are.</summary>
	static T Set<T>( T target, params object[] namesAndValues )
	{
		for ( int i = 0; i < namesAndValues.Length; i += 2 )
		{
			FieldInfo field = null;
			for ( var t = target.GetType(); field == null; t = t.BaseType )
				field = t.GetField( (string) namesAndValues[ i ], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly );
			field.SetValue( target, namesAndValues[ i + 1 ] );
		}
		return target;
	}
}
