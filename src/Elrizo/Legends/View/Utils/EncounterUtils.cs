using Elrizo.Legends.Utils;
using UnityEngine;
using Tiled2Unity;

//Instantiates an encounter template (EncounterTemplate) by cloning it and then creates an EncounterTemplateDef based on it.
//Initializes an encounter template. Takes the first encounter defs, applies wordGridPosOffset and enables them.
//Finally gets the TestController and constrains the background map to its limits.
namespace Elrizo.Legends.View.Utils {
	public static class EncounterUtils {
		public static EncounterTemplate Instantiate(this EncounterTemplate encounterTemplate, Transform parent){
			var clonedEncounterTemplate = Object.Instantiate(encounterTemplate, parent);
			var templateDefinition = GetTemplateDef(clonedEncounterTemplate);

			clonedEncounterTemplate.templateDefinition = templateDefinition;
			InitializeTemplate(clonedEncounterTemplate);
			return clonedEncounterTemplate;
		}

		/// <summary>
		/// Width is tile width times export scale times tile count, e.g. 32 × 0.01 × 40 = 12.8;
		/// height is left at 0.
		/// </summary>
		public static EncounterTemplateDef GetTemplateDef(this EncounterTemplate template) {
			var tiledMap = template.GetComponent<TiledMap>();
			var numTilesWide = tiledMap.NumTilesWide;
			var tileWidth = tiledMap.TileWidth;
			var exportScale = tiledMap.ExportScale;

			return new EncounterTemplateDef() {
				templatePrefab = template.gameObject,
				size = new Vector2(tileWidth * exportScale * numTilesWide, 0f)
			};
		}

		public static void InitializeTemplate(EncounterTemplate template) {

			// Always picks the first encounter and background; empty lists throw.
			var encounterDef = template.encounterDefinitions[0];
			var encounterBkgDef = template.encounterBkgDefinitions[0];

			template.selectedEncounterDef = encounterDef;
			template.selectedEncounterBkg = encounterBkgDef;
			// Initialize uses templateDefinition, so GetTemplateDef must be assigned before this
			// runs.
			template.selectedEncounterDef.Initialize(template.templateDefinition.wordGridPosOffset);
			template.selectedEncounterDef.gameObject.SetActive(true);

			encounterBkgDef.Initialize(template.templateDefinition.wordGridPosOffset);
			encounterBkgDef.gameObject.SetActive(true);

			var tileTestController = encounterBkgDef.GetComponentInChildren<TileTestController>();
			if (tileTestController != null) {
				tileTestController.ConstrainMap(true);
			}
		}

		public static Bounds TemplateBounds(this EncounterTemplate instantiatedTemplate) =>
			instantiatedTemplate.selectedEncounterBkg.backgroundLimits.bounds;
	}
}
