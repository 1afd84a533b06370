	/*
	 * Spawns one spark particle per call through a legacy ParticleEmitter, taken from a child in
	 * Awake when none is assigned. EmitSparks moves the world hit point into this object's local
	 * space and jitters it slightly. It adds the caller's velocity to the emitter's base and
	 * random velocity, and draws size and lifetime from the emitter's ranges.
	 */
	using UnityEngine;

	public class Sparks : MonoBehaviour {
		public ParticleEmitter sparksEmitter;
		
		void Awake() {
			if (!sparksEmitter) {
				sparksEmitter = GetComponentInChildren<ParticleEmitter>();
			}
		}
		
		//call me to spawn particles
		public void EmitSparks(Vector3 position, Vector3 velocity, float factor) 
		{
			if (!sparksEmitter) {
				return;
			}
			
			position = transform.InverseTransformPoint(position);

			// Position jitter is small vertically (±0.02) and wider along local z (±0.1).
			Vector3 jitter = new Vector3(0, Random.Range(-0.02f, 0.02f), Random.Range(-0.1f, 0.1f));
			Vector3 emitterVelocity = sparksEmitter.localVelocity + new Vector3(
				Random.Range(-sparksEmitter.rndVelocity.x, sparksEmitter.rndVelocity.x),
				Random.Range(-sparksEmitter.rndVelocity.y, sparksEmitter.rndVelocity.y),
				Random.Range(-sparksEmitter.rndVelocity.z, sparksEmitter.rndVelocity.z)
			);
			float size = Random.Range(sparksEmitter.minSize, sparksEmitter.maxSize);
			float energy = Random.Range(sparksEmitter.minEnergy, sparksEmitter.maxEnergy);
			
			sparksEmitter.Emit(position + jitter, velocity + emitterVelocity, size, energy, Color.white);
		}
	}
