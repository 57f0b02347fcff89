// Stand-in for the Unity engine's player loop: activation messages, the frame (FixedUpdate, Update,
// coroutines, LateUpdate, OnGUI, destroys), coroutines and the reset between tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal const float Step = 0.02f;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Action> nextFrame = new List<Action>();
		internal static int frameCount;
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>Runs one frame of the player loop.</summary>
		public static void Frame()
		{
			frameCount++;
			// Time.deltaTime and Time.unscaledTime advance by a fixed 0.02 seconds each frame
			// here, unlike Unity, where they follow the measured frame time.
			Time.deltaTime = Step;
			Time.unscaledTime += Step;

			var later = nextFrame.ToList();
			nextFrame.Clear();
			foreach ( var action in later ) Guard( action );

			var live = Behaviours().ToList();
			foreach ( var b in live.Where( b => !b.started ) )
			{
				b.started = true;
				if ( IsLive( b ) ) Send( b, "Start" );
			}
			// FixedUpdate runs exactly once per frame here, before Update, whereas Unity runs it
			// zero or more times per frame on its own fixed timestep.
			foreach ( var b in live ) if ( IsLive( b ) ) Send( b, "FixedUpdate" );
			foreach ( var b in live ) if ( IsLive( b ) ) Send( b, "Update" );
			Holoville.HOTween.HOTween.Step( Step );
			foreach ( var c in coroutines.ToList() )
			{
				if ( c.owner.destroyed || !c.owner.gameObject.activeInHierarchy ) c.done = true;
				else if ( !c.done && c.steppedFrame < frameCount && c.Ready() ) c.Step();
			}
			coroutines.RemoveAll( c => c.done );
			foreach ( var b in live ) if ( IsLive( b ) ) Send( b, "LateUpdate" );
			GUI.labels.Clear();
			foreach ( var b in live ) if ( IsLive( b ) ) Send( b, "OnGUI" );
			DestroyPending();
		}

		/// <summary>Destroys every object and clears the engine's state, for tests.</summary>
		public static void Reset()
		{
			pendingDestroy.AddRange( objects.Where( o => o.transform.parent == null ) );
			DestroyPending();
			objects.Clear();
			coroutines.Clear();
			nextFrame.Clear();
			frameCount = 0;
			Time.unscaledTime = Time.deltaTime = 0f;
			GUI.labels.Clear();
			PlayerPrefs.Unload();
			Social.localUser.authenticated = false;
			SceneManagement.SceneManager.Clear();
			Holoville.HOTween.HOTween.Clear();
			Facebook.Unity.FB.Clear();
			PlayFab.PlayFabClientAPI.Clear();
			Soomla.Store.SoomlaStore.Clear();
		}

		internal static IEnumerable<Behaviour> Behaviours()
		{
			return objects.ToList().Where( o => o.activeInHierarchy ).SelectMany( o => o.components.OfType<Behaviour>().ToList() );
		}

		static bool IsLive( Behaviour b )
		{
			return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
		}

		/// <summary>Sends Awake, OnEnable and OnDisable where a subtree's activation changed.</summary>
		internal static void Sync( GameObject root )
		{
			foreach ( var b in root.components.OfType<Behaviour>().ToList() )
			{
				bool on = root.activeInHierarchy && !b.destroyed;
				if ( on && !b.awoke )
				{
					b.awoke = true;
					Send( b, "Awake" );
				}
				bool wanted = on && b.enabled;
				if ( wanted && !b.enabledSent )
				{
					b.enabledSent = true;
					Send( b, "OnEnable" );
				}
				else if ( !wanted && b.enabledSent )
				{
					b.enabledSent = false;
					Send( b, "OnDisable" );
				}
			}
			foreach ( var child in root.transform.children.ToList() ) Sync( child.gameObject );
		}

		/// <summary>Calls a message by name at any access level; an exception is logged, as the engine does.</summary>
		internal static void Send( Component target, string message, params object[] args )
		{
			var key = ( target.GetType(), message );
			if ( !messages.TryGetValue( key, out var method ) )
			{
				for ( var t = target.GetType(); method == null && t != null; t = t.BaseType )
					method = t.GetMethods( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly )
						.FirstOrDefault( m => m.Name == message );
				messages[ key ] = method;
			}
			if ( method == null ) return;
			var parameters = method.GetParameters().Length;
			Guard( () => method.Invoke( target, args.Take( parameters ).ToArray() ) );
		}

		internal static void Guard( Action action )
		{
			try
			{
				action();
			}
			catch ( Exception e )
			{
				Debug.LogError( ( e is TargetInvocationException && e.InnerException != null ? e.InnerException : e ).ToString() );
			}
		}

		internal static void DestroyPending()
		{
			while ( pendingDestroy.Count > 0 )
			{
				var batch = pendingDestroy.ToList();
				pendingDestroy.Clear();
				foreach ( var o in batch )
				{
					if ( o.destroyed ) continue;
					if ( o is GameObject go ) DestroyTree( go );
					else if ( o is Component c && !( c is Transform ) )
					{
						Teardown( c );
						c.gameObject.components.Remove( c );
					}
				}
			}
		}

		static void DestroyTree( GameObject go )
		{
			foreach ( var child in go.transform.children.ToList() ) DestroyTree( child.gameObject );
			foreach ( var c in go.components.ToList() ) Teardown( c );
			var parent = go.transform.parentTransform;
			if ( parent != null ) parent.children.Remove( go.transform );
			go.transform.parentTransform = null;
			go.destroyed = true;
			objects.Remove( go );
		}

		static void Teardown( Component c )
		{
			if ( c is Behaviour b )
			{
				if ( b.enabledSent ) Send( b, "OnDisable" );
				if ( b.awoke ) Send( b, "OnDestroy" );
				b.enabledSent = false;
			}
			c.destroyed = true;
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object waitingOn;
		internal bool done;
		internal int steppedFrame;

		internal Coroutine( MonoBehaviour owner, IEnumerator routine )
		{
			this.owner = owner;
			stack.Push( routine );
		}

		internal bool Ready()
		{
			switch ( waitingOn )
			{
				case WaitForSeconds wait: return Time.unscaledTime >= wait.until;
				case Coroutine other: return other.done;
				case CustomYieldInstruction custom: return !custom.keepWaiting;
				default: return true;
			}
		}

		/// <summary>Runs the routine to its next yield; a nested IEnumerator runs inside it.</summary>
		internal void Step()
		{
			steppedFrame = Engine.frameCount;
			try
			{
				while ( stack.Count > 0 )
				{
					var top = stack.Peek();
					if ( !top.MoveNext() )
					{
						stack.Pop();
						continue;
					}
					if ( top.Current is IEnumerator nested && !( top.Current is CustomYieldInstruction ) )
					{
						stack.Push( nested );
						continue;
					}
					waitingOn = top.Current;
					return;
				}
			}
			catch ( Exception e )
			{
				Debug.LogError( e.ToString() );
			}
			done = true;
		}
	}

	public class WaitForSeconds : YieldInstruction
	{
		internal readonly float until;

		public WaitForSeconds( float seconds )
		{
			// The wait counts unscaled time from when the object is built, whereas Unity's
			// WaitForSeconds counts scaled game time.
			until = Time.unscaledTime + seconds;
		}
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current { get { return null; } }

		public bool MoveNext() { return keepWaiting; }

		public void Reset() { }
	}
}
