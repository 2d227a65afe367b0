using System;

/// <summary>
/// Reset readies reuse; Cleanup runs when a full pool turns the object away.
/// </summary>
public interface IMemoryPoolableObject : IDisposable
{
	void Reset();

	void Cleanup();
}
