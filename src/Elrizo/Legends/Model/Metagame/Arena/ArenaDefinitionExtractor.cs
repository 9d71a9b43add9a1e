/*
 * Turns a level editor save into an arena definition. It walks every layer, sublayer and piece,
 * keeps only spawn pieces, and merges each one's config. Hero-spawn pieces are grouped by their
 * variant-quest-context value into party variants, with a legend flag and arena level per hero.
 * All other pieces add only their distinct context values. The private record carries each save
 * entry and its merged config from the walk to the grouping.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame.Arena
{
	public class ArenaDefinitionExtractor
	{
		public static ArenaDefinitionInfo ExtractInfo(LevelEditorSave save)
		{
			var info = new ArenaDefinitionInfo();
			info.combatId = save.name;

			var validPieces = new List<ArenaDefinitionExractorPieceInfo>();

			foreach (LevelEditorSave.LevelLayerInfoSave layerInfoSave in save.level.layers)
			{
				foreach (LevelEditorSave.LevelSublayerInfoSave sublayerInfoSave in layerInfoSave.sublayers)
				{
					foreach (LevelEditorSave.LevelPieceInfoSave pieceInfoSave in sublayerInfoSave.pieces)
					{
						// Null or non-GameObject content is logged with its layer and sublayer
						// names and skipped, and the rest of the save is still processed.
						var rootPiece = pieceInfoSave.contentPiece as GameObject;
						if (rootPiece == null)
						{
							Debug.Log("Piece is null in " + save.name + " - layer:" + layerInfoSave.name + " - sublayer: " + sublayerInfoSave.name);
							continue;
						}

						// Pieces without a SpawnUnitPiece component never reach the grouping
						// below.
						if (rootPiece.GetComponent<SpawnUnitPiece>() == null)
						{
							continue;
						}

						var pieceConfigHolder = rootPiece.GetComponent<LevelPieceConfigHolder>();

						LevelPieceConfig pieceTypeConfig = null;
						if (pieceConfigHolder != null)
						{
							pieceTypeConfig = pieceConfigHolder.config;
						}

						// The save entry's config is combined through FullCopy with the prefab's
						// type config. That type config is null when the prefab has no
						// LevelPieceConfigHolder. The result is combined again with the sublayer
						// config only when that config is non-empty.
						LevelPieceConfig finalConfig = pieceInfoSave.pieceConfig.FullCopy(pieceTypeConfig);
						if (!sublayerInfoSave.config.IsEmpty())
						{
							finalConfig = finalConfig.FullCopy(sublayerInfoSave.config);
						}

						validPieces.Add(new ArenaDefinitionExractorPieceInfo()
						{
							levelPiece = pieceInfoSave,
							finalConfig = finalConfig
						});
					}
				}
			}

			// A missing isHeroSpawn counts as false, so unflagged pieces end up in the generic
			// variants list at the bottom.
			var heroPieces = validPieces.Where(pieceInfo => pieceInfo.finalConfig.GetBool("isHeroSpawn", null, false));
			
			info.partyVariants = heroPieces.GroupBy(pieceInfo => pieceInfo.finalConfig.GetConfig("variant-quest-context")).
				Select(infos =>
			{
				var variantId = infos.Key;
				var party = new List<ArenaDefinitionInfo.ArenaDefinitionInfoHero>();
				foreach (var pieceInfo in infos)
				{
					var isLegendSpawn = pieceInfo.finalConfig.GetBool("isLegendSpawn", null, false);
					// A hero piece without arenaLevel defaults to level 1.
					var arenaLevel = pieceInfo.finalConfig.GetInt("arenaLevel", null, 1);
					
					party.Add(new ArenaDefinitionInfo.ArenaDefinitionInfoHero
					{
						legend = isLegendSpawn,
						level = arenaLevel
					});
				}
				
				return new ArenaDefinitionInfo.ArenaDefinitionInfoParty
				{
					variantId = variantId,
					party = party
				};
			}).ToList();

			var variantPieces = validPieces.Where(pieceInfo => !pieceInfo.finalConfig.GetBool("isHeroSpawn", null, false));

			// Only group keys are kept, so three non-hero pieces sharing one context give a single
			// variant entry.
			info.variants = variantPieces.GroupBy(pieceInfo => pieceInfo.finalConfig.GetConfig("variant-quest-context"))
				.Select(infos => infos.Key).ToList();
			
			return info;
		}

		private class ArenaDefinitionExractorPieceInfo
		{
			public LevelEditorSave.LevelPieceInfoSave levelPiece;
			public LevelPieceConfig finalConfig;
		}
	}
}
