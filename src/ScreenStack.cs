/*
 * Tracks open menu screens as an ordered list of named, typed entries. Each push lasts until its
 * CancellationToken is cancelled, which removes every entry with that name. EnteredScreen
 * listeners receive the whole path joined by slashes. ScreenStacker keeps one reusable token per
 * screen, so its show and hide calls become a push and a removal.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

public class ScreenStack
{
	public event Action< string > EnteredScreen;

	public enum Type
	{
		TopLevelMenu,
		ChildMenu,
		Dialog,
	}

	struct Entry
	{
		public string Name;
		public ScreenStack.Type Type;
	}

	List< Entry > stack = new List< Entry >();
    StringBuilder stackStringBuilder = new StringBuilder();

    public void PushUntil( GameObject screenObj, Type screenType, CancellationToken screenLifetime )
    {
        PushUntil( screenObj.name, screenType, screenLifetime );
    }

    public void PushUntil( string screenName, Type screenType, CancellationToken screenLifetime )
	{
		stack.Add( new Entry() { Name = screenName, Type = screenType } );

		screenLifetime.OnCancel += () => RemoveEntryNamed( screenName );

		if ( EnteredScreen != null ) EnteredScreen( GetCurrentScreenName() );
	}

    public string GetCurrentScreenName()
    {
        // Reuses one builder; entries Main then Shop give "Main/Shop", and an empty stack gives an
        // empty string.
        stackStringBuilder.Length = 0;
        for ( int i = 0, cnt=stack.Count; i < cnt; i++)
        {
            stackStringBuilder.Append(stack[i].Name);
            if ( i < stack.Count -1)
                stackStringBuilder.Append("/");
        }
        return stackStringBuilder.ToString();
    }

    public bool IsNearBaseOfStack()
    {
        // Starts at 1, so the bottom entry's type is ignored; the result is true when no entry
        // above it is a ChildMenu.
        for ( int i = 1; i < stack.Count; ++i )
        {
            if ( stack[ i ].Type == Type.ChildMenu ) return false;
        }

        return true;
    }

    bool ContainsScreenName( string screenName )
	{
		for ( int i = 0, cnt = stack.Count; i < cnt; i++ )
			if ( stack[ i ].Name == screenName ) return true;

		return false;
	}

	void RemoveEntryNamed( string screenNameToRemove )
	{
		// Walks backwards so RemoveAt skips nothing; it removes every entry with the name, not
		// only the newest.
		for ( int i = stack.Count - 1; i >= 0; i-- )
			if ( stack[ i ].Name == screenNameToRemove ) stack.RemoveAt( i );
	}
}

public class ScreenStacker
{
	ScreenStack.Type type;
	CancellationToken whileOpen = new CancellationToken();

	public ScreenStacker( ScreenStack.Type type )
	{
		this.type = type;
		// Cancelled at construction so the token reads as closed until the first OnShow resets it.
		whileOpen.Cancel();
	}

	public void OnShow( GameObject toStack )
	{
	    OnShow( toStack.name );
	}

    public void OnShow( string toStack)
    {
        // The same token is reset and reused for each showing, and OnHide cancels it to pop the
        // entry.
        whileOpen.Reset();
        SingletonBehaviour<AlphaMenu>.Instance.OpenScreens.PushUntil( toStack, type, whileOpen );
	}

	public void OnHide()
	{
		whileOpen.Cancel();
	}

	public void EnsureHidden()
	{
		whileOpen.EnsureCancelled();
	}
}
