// Stand-in for the Unity engine's event system (UnityEngine.EventSystems, UnityEngine.Events):
// drag handler interfaces and EventTrigger calling its entries when a drag begins or ends.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction<T0>( T0 arg0 );

	public delegate void UnityAction<T0, T1>( T0 arg0, T1 arg1 );

	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

		public void AddListener( UnityAction<T0> call ) { listeners.Add( call ); }

		public void Invoke( T0 arg0 )
		{
			foreach ( var listener in listeners.ToArray() ) listener( arg0 );
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
	}

	public class PointerEventData : BaseEventData
	{
	}

	public interface IEventSystemHandler
	{
	}

	public interface IBeginDragHandler : IEventSystemHandler
	{
		void OnBeginDrag( PointerEventData eventData );
	}

	public interface IEndDragHandler : IEventSystemHandler
	{
		void OnEndDrag( PointerEventData eventData );
	}

	public enum EventTriggerType { BeginDrag, EndDrag }

	/// <summary>
	/// Only drag begin and end reach the entries here, whereas Unity's EventTrigger also handles
	/// pointer, drop, scroll, select and submit events.
	/// </summary>
	public class EventTrigger : MonoBehaviour, IBeginDragHandler, IEndDragHandler
	{
		public class TriggerEvent : Events.UnityEvent<BaseEventData>
		{
		}

		public class Entry
		{
			public EventTriggerType eventID;
			public TriggerEvent callback = new TriggerEvent();
		}

		public List<Entry> triggers = new List<Entry>();

		public void OnBeginDrag( PointerEventData eventData ) { Execute( EventTriggerType.BeginDrag, eventData ); }

		public void OnEndDrag( PointerEventData eventData ) { Execute( EventTriggerType.EndDrag, eventData ); }

		void Execute( EventTriggerType id, BaseEventData eventData )
		{
			foreach ( var entry in triggers )
				if ( entry.eventID == id ) entry.callback.Invoke( eventData );
		}
	}
}
