// Stand-in for the Unity engine (UnityEngine): objects, game objects, components and behaviours,
// written from what the game's scripts and the example host call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;

		public virtual string name { get; set; }

		// A destroyed object compares equal to null, as in the engine.
		public static bool operator ==( Object a, Object b )
		{
			bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals( a, b );
		}

		public static bool operator !=( Object a, Object b ) { return !( a == b ); }

		public static implicit operator bool( Object o ) { return o != null; }

		public override bool Equals( object o ) { return ReferenceEquals( this, o ); }

		public override int GetHashCode() { return base.GetHashCode(); }

		public static T Instantiate<T>( T original ) where T : Object
		{
			var map = new Dictionary<Object, Object>();
			// Only a GameObject can be cloned here, so passing a component throws an invalid cast,
			// whereas Unity clones the component's GameObject and returns the copied component.
			var clone = CloneTree( (GameObject) (Object) original, map );
			clone.name += "(Clone)";
			// Fields that point into the cloned tree are pointed at the clones.
			foreach ( var pair in map )
			{
				if ( !( pair.Value is Component ) || pair.Value is Transform ) continue;
				for ( var t = pair.Value.GetType(); t != typeof( Component ); t = t.BaseType )
					foreach ( var f in t.GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ) )
						if ( f.GetValue( pair.Value ) is Object target && map.TryGetValue( target, out var mapped ) )
							f.SetValue( pair.Value, mapped );
			}
			Engine.Sync( clone );
			return (T) (Object) clone;
		}

		static GameObject CloneTree( GameObject original, Dictionary<Object, Object> map )
		{
			var clone = new GameObject( original.name );
			clone.SetActiveQuiet( original.activeSelf );
			map[ original ] = clone;
			var from = (RectTransform) original.transform;
			var to = (RectTransform) clone.transform;
			map[ from ] = to;
			to.localScale = from.localScale;
			to.offsetMin = from.offsetMin;
			to.offsetMax = from.offsetMax;
			to.sizeDelta = from.sizeDelta;
			foreach ( var c in original.components.Where( c => !( c is Transform ) ) )
			{
				// Components are copied shallowly, so a list or array field is shared between the
				// original and the clone, whereas Unity copies serialized fields into new objects.
				var copy = (Component) c.MemberwiseClone();
				copy.go = clone;
				if ( copy is Behaviour b ) b.awoke = b.enabledSent = b.started = false;
				clone.components.Add( copy );
				map[ c ] = copy;
			}
			foreach ( var child in from.children.ToList() )
			{
				var childClone = CloneTree( child.gameObject, map ).transform;
				childClone.parentTransform = to;
				to.children.Add( childClone );
			}
			return clone;
		}

		public static void Destroy( Object o )
		{
			Engine.pendingDestroy.Add( o );
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach ( var go in Engine.objects.ToList() )
				if ( go.activeInHierarchy )
					foreach ( var c in go.components )
						if ( c is T found && !c.destroyed ) return found;
			return null;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		bool active = true;

		public GameObject( string name = "New Game Object" )
		{
			this.name = name;
			// Every object gets a RectTransform here, whereas Unity gives a plain Transform to an
			// object made with new GameObject.
			transform = new RectTransform();
			transform.go = this;
			components.Add( transform );
			Engine.objects.Add( this );
		}

		public Transform transform { get; private set; }

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get { return !destroyed && active && ( transform.parent == null || transform.parent.gameObject.activeInHierarchy ); }
		}

		public void SetActive( bool value )
		{
			if ( active == value ) return;
			active = value;
			Engine.Sync( this );
		}

		internal void SetActiveQuiet( bool value ) { active = value; }

		public T AddComponent<T>() where T : Component
		{
			var c = (T) Activator.CreateInstance( typeof( T ), true );
			c.go = this;
			components.Add( c );
			Engine.Sync( this );
			return c;
		}

		public T GetComponent<T>()
		{
			foreach ( var c in components )
				if ( c is T found && !c.destroyed ) return found;
			return default( T );
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentsInChildren<T>().FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>( bool includeInactive = false )
		{
			var found = new List<T>();
			Collect( this, found, includeInactive );
			return found.ToArray();
		}

		static void Collect<T>( GameObject go, List<T> found, bool includeInactive )
		{
			if ( !includeInactive && !go.activeInHierarchy ) return;
			found.AddRange( go.components.Where( c => !c.destroyed ).OfType<T>() );
			foreach ( var child in ( (RectTransform) go.transform ).children.ToList() )
				Collect( child.gameObject, found, includeInactive );
		}

		public T GetComponentInParent<T>()
		{
			for ( var t = transform; t != null; t = t.parent )
				if ( t.gameObject.activeInHierarchy && t.gameObject.GetComponent<T>() is T found && found != null )
					return found;
			return default( T );
		}

		public void SendMessage( string methodName, object value = null )
		{
			foreach ( var c in components.ToList() )
				Engine.Send( c, methodName, value == null ? new object[ 0 ] : new[] { value } );
		}
	}

	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } }

		public Transform transform { get { return go.transform; } }

		public override string name { get { return go.name; } set { go.name = value; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }

		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }

		public T[] GetComponentsInChildren<T>( bool includeInactive = false ) { return go.GetComponentsInChildren<T>( includeInactive ); }

		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component
	{
		internal bool awoke, enabledSent, started;
		bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set { isEnabled = value; if ( go != null ) Engine.Sync( go ); }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine( System.Collections.IEnumerator routine )
		{
			var c = new Coroutine( this, routine );
			Engine.coroutines.Add( c );
			c.Step();
			return c;
		}

		public void StopAllCoroutines()
		{
			foreach ( var c in Engine.coroutines.Where( c => c.owner == this ) ) c.done = true;
		}
	}

	public class Transform : Component
	{
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Transform parent { get { return parentTransform; } }

		public void SetParent( Transform newParent ) { SetParent( newParent, true ); }

		// The stand-in has no world space, so worldPositionStays changes nothing.
		public void SetParent( Transform newParent, bool worldPositionStays )
		{
			if ( parentTransform != null ) parentTransform.children.Remove( this );
			parentTransform = newParent;
			if ( newParent != null ) newParent.children.Add( this );
			Engine.Sync( go );
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild( int index ) { return children[ index ]; }

		public int GetSiblingIndex() { return parentTransform == null ? 0 : parentTransform.children.IndexOf( this ); }

		public void SetSiblingIndex( int index )
		{
			if ( parentTransform == null ) return;
			parentTransform.children.Remove( this );
			parentTransform.children.Insert( Math.Max( 0, Math.Min( index, parentTransform.children.Count ) ), this );
		}

		public Vector3 localScale { get; set; } = Vector3.one;
	}

	public class RectTransform : Transform
	{
		public Vector2 offsetMin { get; set; }
		public Vector2 offsetMax { get; set; }
		public Vector2 sizeDelta { get; set; }
	}
}
