// Stand-in for the Unity engine (UnityEngine): value types, maths, time, logging, application,
// screen, immediate GUI, network address, attributes and the local social user.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;

		public Vector2( float x, float y ) { this.x = x; this.y = y; }

		public override string ToString() { return "(" + x + ", " + y + ")"; }
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3( float x, float y, float z ) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 one { get { return new Vector3( 1f, 1f, 1f ); } }
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color( float r, float g, float b, float a = 1f ) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public static Color white { get { return new Color( 1f, 1f, 1f, 1f ); } }

		public static Color black { get { return new Color( 0f, 0f, 0f, 1f ); } }

		public static Color operator +( Color x, Color y ) { return new Color( x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a ); }

		public static Color Lerp( Color x, Color y, float t )
		{
			// Unity's Color.Lerp clamps t to the range 0 to 1, but this one does not, so a t
			// outside that range extrapolates.
			return new Color( x.r + ( y.r - x.r ) * t, x.g + ( y.g - x.g ) * t, x.b + ( y.b - x.b ) * t, x.a + ( y.a - x.a ) * t );
		}
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect( float x, float y, float width, float height ) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public class RectOffset
	{
		public int left { get; set; }
		public int right { get; set; }
		public int top { get; set; }
		public int bottom { get; set; }

		public RectOffset() { }

		public RectOffset( int left, int right, int top, int bottom ) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }

		public override string ToString() { return string.Format( "(l {0}, r {1}, t {2}, b {3})", left, right, top, bottom ); }
	}

	public static class Mathf
	{
		public static int Max( int a, int b ) { return Math.Max( a, b ); }

		public static float Max( float a, float b ) { return Math.Max( a, b ); }

		public static int FloorToInt( float f ) { return (int) Math.Floor( f ); }

		public static float Floor( float f ) { return (float) Math.Floor( f ); }

		public static float Lerp( float a, float b, float t )
		{
			t = Math.Max( 0f, Math.Min( 1f, t ) );
			return a + ( b - a ) * t;
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		public static void Log( object message ) { Write( message, LogType.Log ); }

		public static void LogWarning( object message ) { Write( message, LogType.Warning ); }

		public static void LogError( object message ) { Write( message, LogType.Error ); }

		static void Write( object message, LogType type )
		{
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine( ( type == LogType.Log ? "" : "[" + type + "] " ) + text );
			Application.RaiseLog( text, type );
		}
	}

	public enum RuntimePlatform { LinuxPlayer, IPhonePlayer, Android, WebGLPlayer }

	public static class Application
	{
		public delegate void LogCallback( string condition, string stackTrace, LogType type );

		public static event LogCallback logMessageReceived;

		public static string persistentDataPath { get; set; } = System.IO.Path.Combine( System.IO.Path.GetTempPath(), "player-data" );

		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

		internal static void RaiseLog( string text, LogType type )
		{
			// The stack trace passed to listeners is always empty here, whereas Unity passes the
			// logging call's stack trace.
			if ( logMessageReceived != null ) logMessageReceived( text, "", type );
		}

		/// <summary>Sends OnApplicationQuit to every behaviour and keeps the preferences.</summary>
		public static void Quit()
		{
			foreach ( var b in Engine.Behaviours().ToList() ) Engine.Send( b, "OnApplicationQuit" );
			PlayerPrefs.Save();
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Screen size can be set here and starts at 1080 by 1920, whereas Unity's is read-only and
		/// reports the real display.
		/// </summary>
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
	}

	public static class GUI
	{
		internal static readonly List<string> labels = new List<string>();

		public static Color color { get; set; } = Color.white;

		/// <summary>
		/// Only records the text for the current frame and draws nothing, unlike Unity's GUI.Label.
		/// </summary>
		public static void Label( Rect position, string text ) { labels.Add( text ); }
	}

	public struct NetworkPlayer
	{
		/// <summary>This machine's first IPv4 address that is up and not loopback.</summary>
		public string ipAddress
		{
			get
			{
				var address = NetworkInterface.GetAllNetworkInterfaces()
					.Where( n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback )
					.SelectMany( n => n.GetIPProperties().UnicastAddresses )
					.FirstOrDefault( a => a.Address.AddressFamily == AddressFamily.InterNetwork );
				return address == null ? "127.0.0.1" : address.Address.ToString();
			}
		}
	}

	public static class Network
	{
		public static NetworkPlayer player { get { return new NetworkPlayer(); } }
	}

	[AttributeUsage( AttributeTargets.Field )]
	public class SerializeField : Attribute { }

	[AttributeUsage( AttributeTargets.Field )]
	public class RangeAttribute : Attribute
	{
		/// <summary>
		/// Min and max are discarded here, whereas Unity's RangeAttribute keeps them as fields.
		/// </summary>
		public RangeAttribute( float min, float max ) { }
	}

	[AttributeUsage( AttributeTargets.Class, AllowMultiple = true )]
	public class RequireComponent : Attribute
	{
		public RequireComponent( Type type ) { }
	}

	public static class Random { }

	public struct Keyframe
	{
		public float time, value;

		public Keyframe( float time, float value ) { this.time = time; this.value = value; }
	}

	public class AnimationCurve
	{
		readonly Keyframe[] keys;

		public AnimationCurve( params Keyframe[] keys ) { this.keys = keys.OrderBy( k => k.time ).ToArray(); }

		public static AnimationCurve Linear( float timeStart, float valueStart, float timeEnd, float valueEnd )
		{
			return new AnimationCurve( new Keyframe( timeStart, valueStart ), new Keyframe( timeEnd, valueEnd ) );
		}

		/// <summary>Straight lines between the keys, held flat before the first and after the last.</summary>
		public float Evaluate( float time )
		{
			if ( keys.Length == 0 ) return 0f;
			if ( time <= keys[ 0 ].time ) return keys[ 0 ].value;
			// Unity evaluates the keys as cubic curves shaped by their tangents, whereas here each
			// segment is a straight line.
			for ( int i = 1; i < keys.Length; i++ )
				if ( time <= keys[ i ].time )
					return keys[ i - 1 ].value + ( keys[ i ].value - keys[ i - 1 ].value ) * ( time - keys[ i - 1 ].time ) / ( keys[ i ].time - keys[ i - 1 ].time );
			return keys[ keys.Length - 1 ].value;
		}
	}

	public class LocalUser
	{
		public bool authenticated { get; internal set; }

		/// <summary>The engine's local platform signs the user in at once.</summary>
		public void Authenticate( Action<bool> callback )
		{
			authenticated = true;
			callback( true );
		}
	}

	public static class Social
	{
		public static LocalUser localUser { get; } = new LocalUser();
	}
}
