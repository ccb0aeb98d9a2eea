using UnityEngine;

/// <summary>
/// The bull's push on the rider's balance: a point inside the unit circle that wanders along
/// Perlin noise. Aggressiveness and power set how far it pushes, agility how fast its direction
/// turns and power how quickly the point follows.
/// </summary>
public class BalanceEngine
{
	private float reach;
	private float turnRate;
	private float response;
	private float time;
	private Vector2 noiseOffset;
	private Vector2 bullSimulationPos;

	/// <summary>
	/// Never longer than 1; its direction is where the bull throws the rider.
	/// </summary>
	public Vector2 BullSimulationPos { get { return bullSimulationPos; } }

	/// <summary>
	/// Back to the centre, with a new stretch of noise drawn from UnityEngine.Random.
	/// </summary>
	public void ResetSimulation()
	{
		time = 0f;
		bullSimulationPos = Vector2.zero;
		noiseOffset = new Vector2(Random.Range(0f, 100f), Random.Range(0f, 100f));
	}

	/// <summary>
	/// Stats are normalised by the GameplaySettings caps. Example: aggressiveness 2 and power 4
	/// give a reach of 0.35 + 0.65 * 0.75, about 0.84.
	/// </summary>
	public void SetParameters(float aggressiveness, float agility, float power)
	{
		float force = (Mathf.InverseLerp(0, GameplaySettings.MAX_AGGRESIVENESS, aggressiveness) + Mathf.InverseLerp(0, GameplaySettings.MAX_POWER, power)) * 0.5f;
		reach = Mathf.Lerp(0.35f, 1f, force);
		turnRate = Mathf.Lerp(0.1f, 0.5f, Mathf.InverseLerp(0, GameplaySettings.MAX_AGILITY, agility));
		response = Mathf.Lerp(2f, 6f, Mathf.InverseLerp(0, GameplaySettings.MAX_POWER, power));
	}

	public void Update(float dt)
	{
		time += dt * turnRate;
		// Scaled by two turns, the noise sweeps more than a full circle, so every direction comes
		// up; the strength noise keeps the push between half and the full reach.
		float angle = Mathf.PerlinNoise(noiseOffset.x + time, noiseOffset.y) * 4f * Mathf.PI;
		float strength = Mathf.Lerp(0.5f, 1f, Mathf.PerlinNoise(noiseOffset.y, noiseOffset.x + time));
		Vector2 target = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * (reach * strength);
		// The step is clamped, so a long frame lands on the target rather than past it.
		bullSimulationPos = Vector2.ClampMagnitude(Vector2.LerpUnclamped(bullSimulationPos, target, Mathf.Clamp01(response * dt)), 1f);
	}
}
