/*
 * Runs an asset-bundle loading test. Start hides the canvas and loads three bundles one per frame,
 * then shows the canvas again. The public Load methods then create a prop or unit prefabs from
 * those bundles under propRoot. Units can be loaded synchronously or through asynchronous
 * requests, one coroutine frame at a time.
 */
using System.Collections;
using System.Linq;
using Elrizo.AssetBundles;
using Elrizo.Legends;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.Order;
using UnityEngine;

public class AsyncLoadingTestController : MonoBehaviour
{
	public Canvas canvas;
	public GameObject propRoot;

	// Start is called before the first frame update
	void Start()
	{
		StartCoroutine(MainCorroutine());
	}

	/// <summary>
	/// The canvas stays hidden until every bundle has been requested. The manager's directory and
	/// variants are set before Initialize, and Initialize runs before any LoadAssetBundle call.
	/// </summary>
	IEnumerator MainCorroutine()
	{
		canvas.gameObject.SetActive(false);
		AssetBundleManager.SetSourceAssetBundleDirectory("AssetBundles");
		AssetBundleManager.ActiveVariants = new string[] { "x1" };
		AssetBundleManager.Instance.Initialize();
		var bundleNames = new[]
		{
			AssetBundleIds.IMAGES,
			"scenario",
			"units"
		};
		foreach (string bundleName in bundleNames)
		{
			// Yielding after each request spreads the three bundle loads over three frames.
			AssetBundleManager.LoadAssetBundle(bundleName);
			yield return null;
		}
		canvas.gameObject.SetActive(true);
	}

	// Update is called once per frame
	void Update()
	{

	}

	public void LoadProp()
	{
		// Expects the "scenario" bundle to be loaded already; the instance is parented to propRoot
		// and then its transform gets ResetLocal.
		GameObject propInstance = Instantiate(AssetBundleManager.LoadAsset<GameObject>("scenario", "Forest_Deco_Generic_FallenTree_2x1_02"), propRoot.transform);
		// GetComponentInChildren finds only the first LayerBehaviour, so only that one is
		// destroyed.
		Destroy(propInstance.GetComponentInChildren<LayerBehaviour>());

		propInstance.transform.ResetLocal();
	}

	public void LoadUnit()
	{
		StartCoroutine(LoadUnitCoroutine2(false, "units", new string[]{"HumanMage"}));
	}

	public void LoadUnitAsync()
	{
		// Loads six prefabs, one at a time, each waiting for its own asynchronous request.
		StartCoroutine(LoadUnitCoroutine2(true, "units", new string[]{"HumanMage","HumanWarrior","HumanPaladin","OrcWarrior","Ogre","OrcShaman"}));
	}

	/// <summary>
	/// Starts every request before waiting on any, then waits for them in order. A null request is
	/// logged and stays null in the array, so unitPrefabs[index] still lines up with things[index]
	/// when the prefabs are created.
	/// </summary>
	public IEnumerator LoadUnitCoroutine(bool async, string bundle, string[] things)
	{
		GameObject[] unitPrefabs;
		if (async)
		{
			AssetBundleRequest[] asyncOperations = things.Select(thing => AssetBundleManager.LoadAssetAsync<GameObject>(bundle, thing)).ToArray();
			for (int index = 0; index < asyncOperations.Length; index++)
			{
				AssetBundleRequest asyncOperation = asyncOperations[index];
				if (asyncOperation == null)
				{
					Debug.LogErrorFormat("The asset {0} was not found", things[index]);
					continue;
				}
				yield return asyncOperation;
			}
			// The null-conditional keeps the slot for a missing request as null rather than
			// throwing.
			unitPrefabs = asyncOperations.Select(request => request?.asset as GameObject).ToArray();
		}
		else
		{
			unitPrefabs = things.Select(thing => AssetBundleManager.LoadAsset<GameObject>(bundle, thing)).ToArray();

		}
		for (int index = 0; index < unitPrefabs.Length; index++)
		{
			GameObject unitPrefab = unitPrefabs[index];
			if (unitPrefab == null)
			{
				Debug.LogErrorFormat("The prefab {0} was not found", things[index]);
				continue;
			}

			GameObject unitInstance = Instantiate(unitPrefab, propRoot.transform);
			Destroy(unitInstance.GetComponentInChildren<LayerBehaviour>());

			unitInstance.transform.ResetLocal();
			// Creates at most one instance per frame.
			yield return null;
		}
	}

	/// <summary>
	/// Handles one name at a time: request, wait, then create, before moving on to the next name. A
	/// missing request or prefab is logged and skipped, and no instance is made for it.
	/// </summary>
	public IEnumerator LoadUnitCoroutine2(bool async, string bundle, string[] things)
	{
		foreach (string thing in things)
		{
			GameObject unitPrefab;
			if (async)
			{
				AssetBundleRequest asyncOperation = AssetBundleManager.LoadAssetAsync<GameObject>(bundle, thing);
				if (asyncOperation == null)
				{
					Debug.LogErrorFormat("The asset {0} was not found", thing);
					continue;
				}
				yield return asyncOperation;
				// Reading asset is only safe after the request has been yielded; a non-GameObject
				// asset becomes null and is logged below.
				unitPrefab = asyncOperation.asset as GameObject;
			}
			else
			{
				unitPrefab = AssetBundleManager.LoadAsset<GameObject>(bundle, thing);
			}

			if (unitPrefab == null)
			{
				Debug.LogErrorFormat("The prefab {0} was not found", thing);
				continue;
			}

			GameObject unitInstance = Instantiate(unitPrefab, propRoot.transform);
			Destroy(unitInstance.GetComponentInChildren<LayerBehaviour>());

			unitInstance.transform.ResetLocal();
			yield return null;
		}
	}

}
