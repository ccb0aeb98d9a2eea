/*
 * Sits at a contact point of the bull and reacts to trigger colliders. A collider's first entry
 * spawns an impact effect and, on alternating entries, plays a step sound. While any collider
 * stays inside and the point moves, drag particles are emitted along the path it travelled.
 * Contacts are kept in a list, so repeated enters are ignored and exits end the dragging.
 */
using System.Collections.Generic;
using UnityEngine;

public class BullParticleEffectSpawnPoint : MonoBehaviour
{
	[SerializeField]
	private ParticleSystem impactParticleEffect;
	[SerializeField]
	private ParticleSystem dragParticleEffect;
	[SerializeField]
	private float dragParticleEmitRate = 100f;
	[SerializeField]
	private float baseDragVelocity = 1000f;
	private float spawnHemisphereRadius = 0.01f;

	private ParticleSystem dragParticleSystemInstance;
	private Vector3 lastPos;
	private Transform transformRef;
	private ParticleSystem.EmitParams emitParams;
	private float lastEmitTime;
	private int countToSpawn;
	private Vector3 sphericalOffset;
	private Vector3 directionVelocity;
	private Vector3 emitVelocity;
	/// <summary>
	/// Static, so the alternation is shared by every spawn point: entries play, skip, play in turn
	/// across all of them.
	/// </summary>
	private static int soundStepCount;

	private List<Collider> activeEffectCausers = new List<Collider>(); 

	private void Awake()
	{
		// Each instance gets its own child copy, stopped so that particles come only from the Emit
		// calls below.
		dragParticleSystemInstance = Instantiate(dragParticleEffect);
		dragParticleSystemInstance.transform.SetParent(transform);
		dragParticleSystemInstance.transform.localPosition = Vector3.zero;
		dragParticleSystemInstance.Stop();

		lastPos = transform.position;
		transformRef = transform;

		emitParams = new ParticleSystem.EmitParams();

		lastEmitTime = 0f;

		spawnHemisphereRadius = dragParticleSystemInstance.shape.radius;
	}

	private void OnTriggerEnter(Collider collider)
	{
		if (activeEffectCausers.Contains(collider) == false)
		{
			if (soundStepCount < 1)
			{
				soundStepCount++;
                SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.Effect.BULL_STEP);
			}
			else
			{
				soundStepCount = 0;
			}

			activeEffectCausers.Add(collider);

			// Trigger Impact Spawn
			if (impactParticleEffect != null)
			{
				Instantiate(impactParticleEffect, transform.position, Quaternion.identity);
			}
		}
	}

	private void OnTriggerExit(Collider collider)
	{
		activeEffectCausers.Remove(collider);
	}

	private void LateUpdate()
	{
		if (activeEffectCausers.Count > 0)
		{
			directionVelocity = transformRef.position - lastPos;

			if (Mathf.Approximately(directionVelocity.sqrMagnitude, 0f) == false)
			{
				lastEmitTime += Time.deltaTime;

				// Time accumulates while the point moves until rate times time reaches a whole
				// particle. At rate 100 and 0.016 s frames, 1.6 rounds down to 1 particle and the
				// timer resets.
				countToSpawn = Mathf.FloorToInt(dragParticleEmitRate * lastEmitTime);

				if (countToSpawn > 0)
				{
					for (int i = 0; i < countToSpawn; ++i)
					{
						emitVelocity = directionVelocity * lastEmitTime * baseDragVelocity;
						sphericalOffset = UnityEngine.Random.insideUnitSphere * spawnHemisphereRadius;
						sphericalOffset.y = Mathf.Abs(sphericalOffset.y);

						// Particles are spread along the segment from the last to the current
						// position, each lifted into the upper half of a sphere sized by the shape
						// radius. Their velocity follows the movement direction, scaled by
						// baseDragVelocity.
						emitParams.position = Vector3.Lerp(lastPos, transformRef.position, i/ (float)countToSpawn) + sphericalOffset;
						emitParams.velocity = emitVelocity;

						dragParticleSystemInstance.Emit(emitParams, 1);

						lastEmitTime = 0f;
					}
				}
			}
			else
			{
				lastEmitTime = 0f;
			}
		}

		// Updated even without contacts, so the first dragging frame measures only one frame of
		// movement.
		lastPos = transformRef.position;
	}

	public void OnDrawGizmos()
	{
		if (activeEffectCausers.Count > 0)
		{
			Gizmos.color = Color.red;
			Gizmos.DrawWireSphere(transform.position, 0.1f);
		}
	}
}
