/*
 * Drives one physics die: it labels its six faces success or failure, nudges it off edges until it
 * lies flat, and reports which face points up. DiceSpawner calls Setup on each new die, polls
 * IsSettleDown and the body's sleep state, then reads GetDiceValue. That index selects an entry of
 * faceValues. Start caches the collider's friction so FixedUpdate can zero it while nudging and
 * restore it afterwards. A cheat click can flip every face and make the spawner re-read the
 * results.
 */
using System.Collections.Generic;
using Elrizo.Legends.Model.Metagame.Dialogs.Challenges;
using Elrizo.Legends.Utils;
using UnityEngine;

public class DiceController : MonoBehaviour
{
	public Rigidbody body;
	/// <summary>
	/// Indexed like faces: entry i says whether face i shows the success sprite.
	/// </summary>
	public bool[] faceValues = new bool[6];
	public List<MeshFilter> faces = new List<MeshFilter>();
	private List<MeshRenderer> facesRender = new List<MeshRenderer>();

	private float dynamicFriction;
	private float staticFriction;

	private BoxCollider boxCollider;
	public Transform ground;
	public DiceKindAsset kindAsset;
	private DiceChallenge.DiceResult.DiceKind kind;
	
	public List<MeshRenderer> outlinesRenderer;

	/// <summary>
	/// Every outline renderer gets the same material and visibility.
	/// </summary>
	public void SetOutlineRenderer(Material material, bool isActive)
	{
		outlinesRenderer.ForEach(meshRenderer =>
		{
			meshRenderer.material = material;
			meshRenderer.gameObject.SetActive(isActive);
		});
	}
	/// <summary>
	/// Keeps the original friction values so FixedUpdate can restore them after zeroing them.
	/// </summary>
	void Start()
	{
		boxCollider = body.GetComponent<BoxCollider>();
		dynamicFriction = boxCollider.material.dynamicFriction;
		staticFriction = boxCollider.material.staticFriction;
	}

	public void EnableCollider()
	{
		boxCollider.enabled = true;
	}

	void FixedUpdate()
	{
		Vector3 angular = body.angularVelocity;
		Vector3 linear = body.velocity;
		const int offset = 1;
		// Runs while the die is nearly still (every velocity component below 1) but not lying
		// flat, that is balanced on an edge or corner. Friction is removed so it can slide off.
		if (Mathf.Abs(angular.x) < offset && Mathf.Abs(angular.y) < offset && Mathf.Abs(angular.z) < offset &&
		    Mathf.Abs(linear.x) < offset && Mathf.Abs(linear.y) < offset && Mathf.Abs(linear.z) < offset &&
		    !IsSettleDown())
		{
			boxCollider.material.dynamicFriction = 0f;
			boxCollider.material.staticFriction = 0f;
			
			// The push goes against ground.up with 0.2 added to z, so it tips the die sideways as
			// well as down. WakeUp keeps a resting body from ignoring the force.
			var currentUp = new Vector3(ground.up.x, ground.up.y, ground.up.z + 0.2f);
			body.AddForce(currentUp * -5f);
			body.WakeUp();
		}
		else
		{
			
			// Once the die is moving again or settled, the cached friction is restored.
			boxCollider.material.dynamicFriction = dynamicFriction;
			boxCollider.material.staticFriction = staticFriction;
		}
	}

	/// <summary>
	/// Settled means each local axis is within 0.1 degrees of 0, 90 or 180 degrees to ground.up,
	/// and the die is low enough. For example, with localScale.y 1.2 its y must be below ground y
	/// plus 0.4.
	/// </summary>
	public bool IsSettleDown()
	{
		var upAngle = Vector3.Angle(transform.up, ground.up);
		var forwardAngle = Vector3.Angle(transform.forward, ground.up);
		var rightAngle = Vector3.Angle(transform.right, ground.up);

		if (IsApproximately(upAngle, 0f) || IsApproximately(upAngle, 90f) || IsApproximately(upAngle, 180f))
		{
			if (IsApproximately(rightAngle, 0f) || IsApproximately(rightAngle, 90f) || IsApproximately(rightAngle, 180f))
			{
				if (IsApproximately(forwardAngle, 0f) || IsApproximately(forwardAngle, 90f) ||
				    IsApproximately(forwardAngle, 180f))
				{
					return transform.position.y < ground.transform.position.y + transform.localScale.y / 3f;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Compares the absolute value within plus or minus 0.1. For example, 89.95 against 90 gives
	/// true and 89.85 gives false.
	/// </summary>
	private bool IsApproximately(float value, float refValue)
	{
		const float errorMargin = 0.1f;
		value = Mathf.Abs(value);
		return value >= (refValue - errorMargin) && value <= (refValue + errorMargin);
	}

	/// <summary>
	/// Picks the face whose first mesh normal, turned into world space, makes the smallest angle
	/// with ground.up. Returns -1 when faces is empty.
	/// </summary>
	public int GetDiceValue()
	{
		int minIndex = -1;
		var minAngle = 360f;
		for (var i = 0; i < faces.Count; i++)
		{
			var face = faces[i];
			var normal = face.mesh.normals[0];

			var angle = Vector3.Angle(face.transform.TransformVector(normal), ground.up);
			if (angle < minAngle)
			{
				minAngle = angle;
				minIndex = i;
			}
		}
		return minIndex;
	}

	/// <summary>
	/// successFaces counts the faces to mark true. The first three go to faces 0, 1 and 4, and any
	/// more go to 2, 3 and 5. For example, 4 marks faces 0, 1, 4 and 2. A value above 6 runs past
	/// failureIndices and throws.
	/// </summary>
	public void Setup(DiceChallenge.DiceResult diceResult)
	{
		var diceConfig = kindAsset.GetDiceConfig(diceResult.kind);
		this.kind = diceResult.kind;
		for (var i = 0; i < faceValues.Length; i++)
		{
			faceValues[i] = false;
		}

		int successFaces = diceResult.successFaces;
		int[] successIndices = new int[] {0, 1, 4};
		int[] failureIndices = new int[] {2, 3, 5};

		for (var i = 0; i < successFaces; i++)
		{
			if (i < successIndices.Length)
			{
				faceValues[successIndices[i]] = true;
			}
			else
			{
				faceValues[failureIndices[i - successIndices.Length]] = true;
			}
		}

		for (var i = 0; i < faceValues.Length; i++)
		{
			var success = faceValues[i];

			// Each face takes the four UVs of its sprite, with the first two swapped relative to
			// the sprite's order.
			Vector2[] newUV = faces[i].mesh.uv;

			var currentTextureSprite = success ? diceConfig.trueTextureSprite : diceConfig.falseTextureSprite;
			newUV[0] = currentTextureSprite.uv[1];
			newUV[1] = currentTextureSprite.uv[0];
			newUV[2] = currentTextureSprite.uv[2];
			newUV[3] = currentTextureSprite.uv[3];

			faces[i].mesh.uv = newUV;
			faces[i].mesh.RecalculateNormals();
		}

		// Every face gets the success sprite's texture bound, so the failure sprite's UVs are also
		// read against that texture.
		var diceSpriteProp = new MaterialPropertyBlock();
		diceSpriteProp.SetTexture("_MainTex", diceConfig.trueTextureSprite.texture);
		for (int j = 0; j < faces.Count; j++)
		{
			faces[j].GetComponent<Renderer>().SetPropertyBlock(diceSpriteProp);
		}
		
	}
	
	/// <summary>
	/// Works only with the ChallengeCheats option on and while the body sleeps. It inverts the up
	/// face's value on all six faces, redraws them and makes the spawner recompute and show the
	/// results.
	/// </summary>
	void OnMouseDown()
	{
	    if (SROptions.Current.DefaultContainer.ChallengeCheats)
	    {
	        if (body.IsSleeping())
	        {
	            var diceValue = faceValues[GetDiceValue()];

	            for (var i = 0; i < faceValues.Length; i++)
	            {
	                faceValues[i] = !diceValue;
	            }

	            var diceConfig = kindAsset.GetDiceConfig(this.kind);

	            for (var i = 0; i < faceValues.Length; i++)
	            {
	                var success = faceValues[i];

	                Vector2[] newUV = faces[i].mesh.uv;

	                var currentTextureSprite = success ? diceConfig.trueTextureSprite : diceConfig.falseTextureSprite;
	                newUV[0] = currentTextureSprite.uv[1];
	                newUV[1] = currentTextureSprite.uv[0];
	                newUV[2] = currentTextureSprite.uv[2];
	                newUV[3] = currentTextureSprite.uv[3];

	                faces[i].mesh.uv = newUV;
	            }

	            MonoSingleton<DiceSpawner>.Instance.GetAndShowDicesValue();
	        }
	    }
	    
	}
}
