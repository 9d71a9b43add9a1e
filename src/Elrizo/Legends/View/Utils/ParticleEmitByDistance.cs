/*
 * Emits particles along the path this object travels, spaced 1 / ratePerDistance apart in the XY
 * plane, and carries leftover distance from one frame to the next.
 */
using Elrizo.Legends.Utils;

using UnityEngine;

namespace Elrizo.Legends.View.Utils
{
	public class ParticleEmitByDistance : MonoBehaviour
	{
		private Vector3        oldPosition = new Vector3( 9999f,9999f,9999f );
		private ParticleSystem particleSystem;
		public  float          ratePerDistance;
		private float          accumulator;

		private void Awake ()
		{
			particleSystem = GetComponent<ParticleSystem>();
		}

		public void LateUpdate ()
		{
			Vector3 position = transform.position;
			Vector3 newPosition = position.WithZ( 0f );
			Vector3 d = newPosition - oldPosition;
			var dmagnitude = d.magnitude;

			if ( dmagnitude < 1000f )
			{
				// Ignore initialization for huge jumps
				Vector3 normalized = d.normalized;
				dmagnitude += accumulator;
				float d1 = 1f / ratePerDistance;
				// With ratePerDistance 2 the spacing is 0.5: a move of 1.2 plus a leftover 0.1
				// emits 2 particles and keeps 0.3.
				int count = Mathf.FloorToInt( dmagnitude / d1 );
				accumulator = dmagnitude - count * d1;
				// Emission starts behind the current position by the travelled distance plus the
				// leftover, then steps forward along the movement direction.
				Vector3 point = position + -normalized * dmagnitude;

				for ( int i = 0; i < count; i++ )
				{
					ParticleSystem.EmitParams emitParams = default;
					emitParams.position = point + normalized * ( d1 * i );
					particleSystem.Emit( emitParams, 1 );
				}
			}

			oldPosition = newPosition;
		}
	}
}
