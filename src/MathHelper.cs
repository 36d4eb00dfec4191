using System;

public static class MathHelper
{
	/// <summary>
	/// Seeds the engine's random numbers.
	/// </summary>
	public static void Init()
	{
		UnityEngine.Random.seed = Environment.TickCount;
	}
}
