using System;

/// <summary>
/// A single value passed to a cloud script function, which reads it as args.value.
/// </summary>
[Serializable]
public class CloudScriptParameter<T>
{
	public T value;

	public CloudScriptParameter(T value)
	{
		this.value = value;
	}
}
