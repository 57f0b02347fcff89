using System;

/// <summary>
/// Marks the end of a lifetime. Cancelling runs the OnCancel handlers once and drops them; Reset
/// starts a new lifetime.
/// </summary>
public class CancellationToken
{
	public event Action OnCancel;

	public bool IsCancelled { get; private set; }

	public void Cancel()
	{
		IsCancelled = true;
		var handlers = OnCancel;
		OnCancel = null;
		if ( handlers != null ) handlers();
	}

	public void Reset()
	{
		IsCancelled = false;
	}

	public void EnsureCancelled()
	{
		if ( !IsCancelled ) Cancel();
	}
}
