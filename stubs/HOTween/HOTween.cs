// Replacement for the HOTween tween library (Holoville.HOTween): tweens a float or Color property
// or field of any object, linearly, stepped by the engine loop every frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween
{
	public enum EaseType { Linear }

	public class TweenParms
	{
		internal readonly List<(string name, object value, bool relative)> props = new List<(string, object, bool)>();
		internal float delay;
		internal Action onStart;

		public TweenParms Prop( string propName, object endVal, bool isRelative = false )
		{
			props.Add( ( propName, endVal, isRelative ) );
			return this;
		}

		/// <summary>
		/// Ignores the ease type, so every tween in this stub is linear, whereas HOTween shapes the
		/// motion by the chosen ease.
		/// </summary>
		public TweenParms Ease( EaseType easeType ) { return this; }

		public TweenParms Delay( float delay ) { this.delay = delay; return this; }

		public TweenParms OnStart( Action function ) { onStart = function; return this; }
	}

	public static class HOTween
	{
		class Tween
		{
			public object target;
			public MemberInfo member;
			public object from, to, value;
			public bool relative, isFrom, started;
			public float duration, delay, elapsed;
			public Action onStart;
		}

		static readonly List<Tween> tweens = new List<Tween>();

		public static void From( object target, float duration, string propName, object fromVal, bool isRelative, EaseType easeType, float delay )
		{
			From( target, duration, new TweenParms().Prop( propName, fromVal, isRelative ).Delay( delay ) );
		}

		/// <summary>Sets the start value at once and moves back to the current value after the delay.</summary>
		public static void From( object target, float duration, TweenParms parms )
		{
			foreach ( var tween in Add( target, duration, parms, true ) )
			{
				tween.to = Get( tween );
				tween.from = tween.relative ? Sum( tween.to, tween.value ) : tween.value;
				Set( tween, tween.from );
			}
		}

		/// <summary>
		/// Returns nothing in this stub, whereas HOTween's To and From return the Tweener they
		/// create.
		/// </summary>
		public static void To( object target, float duration, TweenParms parms )
		{
			Add( target, duration, parms, false );
		}

		static List<Tween> Add( object target, float duration, TweenParms parms, bool isFrom )
		{
			var added = parms.props.Select( ( p, i ) => new Tween()
			{
				target = target,
				member = (MemberInfo) target.GetType().GetProperty( p.name ) ?? target.GetType().GetField( p.name ),
				value = p.value is double d ? (float) d : p.value,
				relative = p.relative,
				isFrom = isFrom,
				duration = duration,
				delay = parms.delay,
				onStart = i == 0 ? parms.onStart : null,
			} ).ToList();
			tweens.AddRange( added );
			return added;
		}

		internal static void Step( float deltaTime )
		{
			foreach ( var tween in tweens.ToList() )
			{
				if ( tween.target is UnityEngine.Object o && o == null )
				{
					tweens.Remove( tween );
					continue;
				}
				tween.elapsed += deltaTime;
				if ( tween.elapsed < tween.delay ) continue;
				if ( !tween.started )
				{
					tween.started = true;
					if ( !tween.isFrom )
					{
						tween.from = Get( tween );
						tween.to = tween.relative ? Sum( tween.from, tween.value ) : tween.value;
					}
					if ( tween.onStart != null ) tween.onStart();
				}
				float t = tween.duration > 0f ? Math.Min( 1f, ( tween.elapsed - tween.delay ) / tween.duration ) : 1f;
				// Only float and Color members can be tweened here, and any other type fails the
				// cast, while HOTween also tweens vectors and other types through its plugins.
				Set( tween, tween.from is Color c ? (object) Color.Lerp( c, (Color) tween.to, t ) : (float) tween.from + ( (float) tween.to - (float) tween.from ) * t );
				if ( t >= 1f ) tweens.Remove( tween );
			}
		}

		internal static void Clear() { tweens.Clear(); }

		static object Sum( object a, object b )
		{
			return a is Color c ? (object) ( c + (Color) b ) : (float) a + Convert.ToSingle( b );
		}

		static object Get( Tween tween )
		{
			return tween.member is PropertyInfo p ? p.GetValue( tween.target ) : ( (FieldInfo) tween.member ).GetValue( tween.target );
		}

		static void Set( Tween tween, object value )
		{
			if ( tween.member is PropertyInfo p ) p.SetValue( tween.target, value );
			else ( (FieldInfo) tween.member ).SetValue( tween.target, value );
		}
	}
}
