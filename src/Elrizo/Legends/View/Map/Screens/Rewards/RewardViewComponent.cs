/*
 * Builds one reward tile from a ResultDescription and plays its feedback once the reward is
 * applied. SetReward first hides every visual part. A switch on the description's kind then turns
 * back on only the parts that kind uses: target portrait, main or secondary icon, background and
 * signed number. Sprites and text materials come from the shared config asset, chosen by the sign
 * of the value. The description is kept so that RewardGiven, called later by the owning panel, can
 * trigger the loot gain or loss effect.
 */
using System.IO;
using System.Linq;
using ExoSkeleton.Code;
using Elrizo.ExoSkeleton;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.Model.Metagame.Results;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Map.Screens.Inventory;
using Elrizo.Legends.View.Utils;
using Elrizo.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Elrizo.Legends.View.Map.Screens.Rewards {
	public class RewardViewComponent
		: MonoBehaviour {

		[SerializeField]
		Image background;
		[SerializeField]
		Image mainIcon;
		[SerializeField]
		RectTransform mainIconRect;
		[SerializeField]
		Image secondaryIcon;
		[SerializeField]
		RectTransform secondaryIconRect;

		[SerializeField]
		RectTransform targetPortraitRect;
		[SerializeField]
		ExoSkeletonData targetPortraitExo;
		[SerializeField]
		Image targetPortraitParty;

		[SerializeField]
		TextMeshProUGUI number;
		[SerializeField]
		RectTransform numberRect;

		/// <summary>
		/// Sprites and text materials for every reward kind; each switch case reads its own
		/// sub-config.
		/// </summary>
		[SerializeField]
		RewardViewConfigAsset config;
		/// <summary>
		/// Searched by an item definition's icon name in the item case.
		/// </summary>
		[SerializeField]
		SpriteListAsset itemIcons;
		/// <summary>
		/// Searched by modifier id to get the secondary icon for applied modifiers.
		/// </summary>
		[SerializeField]
		HeroModifiersAsset modifierIcons;


		TooltipContentAndVisibilityController tooltip;
		/// <summary>
		/// Description from the last SetReward call; RewardGiven reads its kind, subtype and value.
		/// </summary>
		ResultDescription rewardDescription;

		public void SetReward( ResultDescription rewardDescription ) {

			// Every part starts hidden so a tile shows only what the current kind turns back on; a
			// reused tile would otherwise keep parts from its previous reward.
			background.gameObject.SetActive( false );
			targetPortraitRect.gameObject.SetActive( false );
			mainIconRect.gameObject.SetActive( false );
			secondaryIconRect.gameObject.SetActive( false );
			numberRect.gameObject.SetActive( false );

			switch( rewardDescription.kind ) {
				case "doDamage": {
					// A null target means the whole party, so the party sprite takes the place of
					// a hero portrait.
					if( rewardDescription.target == null ) {
						SetTargetPortrait( config.damageConfig.teamIcon );
					}
					else {
						SetTargetPortrait( rewardDescription.target );
					}
					// The magnitude is shown with the minus material, so 12 and -12 display the
					// same amount.
					SetSignedNumber( Mathf.Abs( rewardDescription.value ), config.damageConfig.materialTextMinus );
					SetMainIcon( config.damageConfig.icon );
					break;
				}
				case "doHeal": {
					if( rewardDescription.target == null ) {
						SetTargetPortrait( config.healConfig.teamIcon );
					}
					else {
						SetTargetPortrait( rewardDescription.target );
					}
					SetSignedNumber( Mathf.Abs( rewardDescription.value ), config.healConfig.materialTextMinus );
					SetMainIcon( config.healConfig.icon );
					break;
				}
				case "guild.attribute": {
					// Only the loot subtype is drawn; any other subtype logs an error and leaves
					// every part hidden.
					if( rewardDescription.stringValue != "loot" ) {
						Debug.LogErrorFormat( "REWARD: guild.attribute subtype {0} not supported", rewardDescription.stringValue );
						break;
					}

					// Zero counts as a gain here: a value of 0 gets the positive icon and the plus
					// material.
					SetMainIcon( rewardDescription.value >= 0 ? config.lootConfig.icon : config.lootConfig.iconNegative );
					var rewardText = ( rewardDescription.value < 0 ) ?
						config.lootConfig.localizationNegative :
						config.lootConfig.localizationPositive;
					SetSignedNumber( rewardDescription.value, rewardDescription.value >= 0 ? config.lootConfig.materialTextPlus : config.lootConfig.materialTextMinus );
					break;
				}
				case "item": {
					// The item id arrives in stringValue; its definition supplies the icon name
					// used to find the sprite.
					var item = MetagameManager.instance.InventoryManager.GetItemDefinition( rewardDescription.stringValue );
					var itemSprite = itemIcons.GetSpriteByName( item.icon );
					var itemName = LocalizationManager.instance.LocalizeString( LocalizationHelper.ItemNameKey( item ) );
					// The background carries the gain or loss sprite, while the main icon shows
					// the item itself.
					SetBackground( rewardDescription.value >= 0 ? config.itemConfig.icon : config.itemConfig.iconNegative );
					SetMainIcon( itemSprite );
					var rewardText = ( rewardDescription.value < 0 ) ?
						config.itemConfig.localizationNegative :
						config.itemConfig.localizationPositive;
					SetSignedNumber( rewardDescription.value, rewardDescription.value >= 0 ? config.itemConfig.materialTextPlus : config.itemConfig.materialTextMinus );
					break;
				}
				case "unit.attribute": {
					// The attribute name in stringValue selects the first entry with the same key;
					// that entry supplies the portrait, icons and materials for both signs.
					var cfg = config.attributesConfig.FirstOrDefault( cfg => cfg.key == rewardDescription.stringValue );

					if( rewardDescription.target == null ) {
						SetTargetPortrait( cfg.teamIcon );
						var rewardText = ( rewardDescription.value < 0 ) ?
							cfg.localizationNegativeParty :
							cfg.localizationPositiveParty;
					}
					else {
						SetTargetPortrait( rewardDescription.target );
						var rewardText = ( rewardDescription.value < 0 ) ?
							cfg.localizationNegative :
							cfg.localizationPositive;
					}


					SetSignedNumber( rewardDescription.value, rewardDescription.value >= 0 ? cfg.materialTextPlus : cfg.materialTextMinus );
					// The sign chooses between the positive and negative attribute icon, shown in
					// the secondary slot at native size.
					SetSecondaryIcon( rewardDescription.value >= 0 ? cfg.icon : cfg.iconNegative, true );
					break;
				}
				// Text rewards show only the generic icon and no number.
				case "text": {
					SetMainIcon( config.textConfig.icon );
					break;
				}
				// Both XP kinds share one look and always use the plus material, whatever the
				// sign.
				case "gainXP":
				case "giveXP": {
					SetMainIcon( config.xpConfig.icon );
					SetSignedNumber( rewardDescription.value, config.xpConfig.materialTextPlus );
					break;
				}
				case "giveStar": {
					SetMainIcon( config.starConfig.icon );
					SetSignedNumber( rewardDescription.value, config.starConfig.materialTextPlus );
					break;
				}
				case "darkness": {
					SetMainIcon( config.darknessConfig.icon );
					var rewardText = ( rewardDescription.value < 0 ) ?
						config.darknessConfig.localizationNegative :
						config.darknessConfig.localizationPositive;
					SetSignedNumber( rewardDescription.value, rewardDescription.value >= 0 ? config.darknessConfig.materialTextPlus : config.darknessConfig.materialTextMinus );
					break;
				}
				case "applyModifier": {
					// The modifier id in stringValue resolves to a modifier whose id then keys the
					// icon lookup; this kind shows no number.
					var modifier = MetagameManager.instance.HeroManager.GetModifier( rewardDescription.stringValue );
					var key = modifier.Name;
					var modifierName = LocalizationManager.instance.LocalizeString( key );

					if( rewardDescription.target == null ) {
						SetTargetPortrait( config.applyModifierConfig.teamIcon );
					}
					else {
						SetTargetPortrait( rewardDescription.target );
					}

					var modifierIcon = modifierIcons.GetConfigByKey( modifier.id ).modifierIcon;
					SetSecondaryIcon( modifierIcon, true );
					break;
				}
				// An unrecognised kind still gets the text icon.
				default: {
					SetMainIcon( config.textConfig.icon );
					break;
				}
			}

			// Stored after the visuals are set; RewardGiven depends on it, so SetReward must run
			// first.
			this.rewardDescription = rewardDescription;
		}

		/// <summary>
		/// Plays the inventory loot effect for loot rewards and does nothing for other kinds; the
		/// panel calls it after the results have executed.
		/// </summary>
		public void RewardGiven() {
			switch( rewardDescription.kind ) {
				case "guild.attribute": {
					if( rewardDescription.stringValue != "loot" ) {
						Debug.LogErrorFormat( "REWARD: guild.attribute subtype {0} not supported", rewardDescription.stringValue );
						break;
					}

					// Only strictly positive values play the gain effect; a value of 0 or below
					// plays the loss effect.
					if( rewardDescription.value > 0 ) {
						UIInventoryPanel.Instance.lootPanel.ShowGainFX();
					}
					else {
						UIInventoryPanel.Instance.lootPanel.ShowLoseFX();
					}
					break;
				}
			}
		}

		/// <summary>
		/// SetNativeSize resizes the image to its sprite's pixel size, so the layout follows each
		/// sprite's dimensions.
		/// </summary>
		public void SetBackground( Sprite sprite ) {
			background.sprite = sprite;
			background.gameObject.SetActive( true );
			background.SetNativeSize();
		}
		public void SetMainIcon( Sprite sprite ) {
			mainIcon.sprite = sprite;
			mainIconRect.gameObject.SetActive( true );
			mainIcon.SetNativeSize();
		}
		/// <summary>
		/// Native sizing is optional here; every call in this class passes true.
		/// </summary>
		public void SetSecondaryIcon( Sprite sprite, bool setNativeSize = false ) {
			secondaryIcon.sprite = sprite;
			secondaryIcon.gameObject.SetActive( true );
			if( setNativeSize ) {
				secondaryIcon.SetNativeSize();
			}
		}
		/// <summary>
		/// Shows a hero portrait, either the hero's skeleton asset posed on a static portrait frame
		/// or a custom image file when one exists.
		/// </summary>
		public void SetTargetPortrait( Hero hero ) {
			targetPortraitExo.gameObject.SetActive( true );
			targetPortraitExo.UpdateAsset( hero.exoSkeletonDataAsset );
			targetPortraitExo.SetAnimFrame( "Portrait", "StandStatic", 0 );

			// Custom portrait path: the portraits folder, then the unit's uniqueId, then uniqueId
			// plus "_CHALLENGE.png".
			string portraitPath = Path.Combine( ModManager.GetPortraitsPath(), hero.unitDefinition.uniqueId, hero.unitDefinition.uniqueId + "_CHALLENGE.png" );
			if( File.Exists( portraitPath ) ) {
				GameObject go = targetPortraitExo.gameObject;
				// DestroyImmediate removes the skeleton components at once, before the Image is
				// added below, rather than at the end of the frame as Destroy would.
				DestroyImmediate( go.GetComponent<ExoSkeletonUIGraphic>() );
				DestroyImmediate( go.GetComponent<ExoSkeletonData>() );
				RectTransform rt = go.GetComponent<RectTransform>();
				// Centred anchors and pivot keep the loaded sprite centred in its parent.
				rt.anchorMin = new Vector2( 0.5f, 0.5f );
				rt.anchorMax = new Vector2( 0.5f, 0.5f );
				rt.pivot = new Vector2( 0.5f, 0.5f );
				byte[] bytes = File.ReadAllBytes( portraitPath );
				// The 2x2 size is a placeholder; LoadImage resizes the texture to the decoded
				// image.
				Texture2D tex = new Texture2D( 2, 2, TextureFormat.ARGB32, false, true );
				tex.LoadImage( bytes );
				Sprite sprite = Sprite.Create( tex, new Rect( 0, 0, tex.width, tex.height ), new Vector2( 0.5f, 0.5f ) );
				go.AddComponent<Image>();
				go.GetComponent<Image>().sprite = sprite;
				go.transform.SetParent( go.transform );
			}


			// Hides the party sprite so only the hero portrait shows.
			targetPortraitParty.gameObject.SetActive( false );
			targetPortraitRect.gameObject.SetActive( true );
		}
		/// <summary>
		/// Party variant: shows a flat sprite and hides the hero portrait object.
		/// </summary>
		public void SetTargetPortrait( Sprite sprite ) {

			targetPortraitParty.sprite = sprite;
			targetPortraitParty.gameObject.SetActive( true );
			targetPortraitExo.gameObject.SetActive( false );
			targetPortraitRect.gameObject.SetActive( true );
		}
		public void SetNumber( int value, Material material ) {

			number.text = value.ToString();
			number.fontSharedMaterial = material;
			numberRect.gameObject.SetActive( true );
		}
		/// <summary>
		/// Same as SetNumber but formats the value with IntWithSign; the shared font material gives
		/// the plus or minus look.
		/// </summary>
		public void SetSignedNumber( int value, Material material ) {

			number.text = value.IntWithSign();
			number.fontSharedMaterial = material;
			numberRect.gameObject.SetActive( true );
		}
	}
}
