/*
 * Drives one build-menu button. Each frame it picks the button's sprite from whether the structure
 * is unlocked and from what the menu's current tile returns from CanBuild. On click it builds,
 * selects the button, or flashes the cost or requirement text that blocks building. The build
 * menu's currentTile and selectedButton hold the shared state, so only one button is selected at a
 * time. On the mobile interface a first click selects the button and a second click builds; on
 * desktop Click selects the button itself, so one click builds.
 */
using Base;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Game
{
	public class BuildMenuButton : BaseMonoBehaviour, IPointerEnterHandler, IPointerExitHandler
	{
		/// <summary>
		/// The structure this button offers; it is passed to CanBuild, Build, GetCost and
		/// ShowDescription, and it decides which unlock flag IsLocked reads.
		/// </summary>
		public TileType tileToBuild;
		public Sprite originalSprite;
		public Sprite originalDisabledSprite;

		Image image;

		void Awake()
		{
			image = GetComponent<Image>();
		}

		void Update()
		{
			// While the menu has no current tile, nothing changes and the sprite keeps whatever
			// was last set.
			if (UILogic.instance.canvas.buildMenu.currentTile != null)
			{
				if (!IsLocked())
				{
					SettingsData data = SaveData.GetSettingsData();
					int buildCheck = UILogic.instance.canvas.buildMenu.currentTile.CanBuild(tileToBuild, TileLogic.instance.highlightedPath, UILogic.instance.canvas.buildMenu.currentTile);
					// Locked takes precedence over everything else. The check sprites are used
					// only for the selected button on mobile. Otherwise any positive CanBuild
					// result shows the normal sprite, so 1 and 2 both give originalSprite while 0
					// gives originalDisabledSprite.
					if (UILogic.instance.canvas.buildMenu.selectedButton == this && data.mobileInterface)
					{
						if (buildCheck == 2)
						{
							image.sprite = UILogic.instance.canvas.buildMenu.checkSprite;
						} else{
							image.sprite = UILogic.instance.canvas.buildMenu.disabledCheckSprite;
						}
					}
					else if (buildCheck > 0)
					{
						image.sprite = originalSprite;
					}
					else
					{
						image.sprite = originalDisabledSprite;
					}
				}
				else
				{
					image.sprite = UILogic.instance.canvas.buildMenu.lockedSprite;
				}
			}
		}

		/// <summary>
		/// Hover descriptions are shown only on desktop; on mobile, Click shows the description
		/// when it selects the button.
		/// </summary>
		public void OnPointerEnter(PointerEventData eventData)
		{
			SettingsData data = SaveData.GetSettingsData();
			if (!data.mobileInterface)
			{
				if (!IsLocked())
				{
					UILogic.instance.canvas.buildMenu.ShowDescription(tileToBuild, TileLogic.instance.highlightedPath);
				}
			}
		}
		public void OnPointerExit(PointerEventData eventData)
		{
			SettingsData data = SaveData.GetSettingsData();
			if (!data.mobileInterface)
			{
				UILogic.instance.canvas.buildMenu.HideDescription();
			}
		}

		public void Click()
		{
			SettingsData data = SaveData.GetSettingsData();

			bool clickSound = true;
			InputManager.instance.uiClicked = true;

			// On desktop the button is selected before the checks below, so the selectedButton
			// branch is always taken and a single click tries to build.
			if (!data.mobileInterface)
			{
				UILogic.instance.canvas.buildMenu.selectedButton = this;
			}
			if (!IsLocked())
			{
				if (UILogic.instance.canvas.buildMenu.currentTile != null)
				{
					if (UILogic.instance.canvas.buildMenu.selectedButton == this)
					{
						// CanBuild is called again for each comparison. A result of 2 builds,
						// hides the menu and suppresses the click sound. A result of 1 flashes
						// each cost line whose amount exceeds the available resources. Any other
						// value flashes the requirement text.
						if (UILogic.instance.canvas.buildMenu.currentTile.CanBuild(tileToBuild, TileLogic.instance.highlightedPath, UILogic.instance.canvas.buildMenu.currentTile) == 2)
						{
							UILogic.instance.canvas.buildMenu.currentTile.Build(tileToBuild, TileLogic.instance.highlightedPath, UILogic.instance.canvas.buildMenu.currentTile);
							UILogic.instance.canvas.buildMenu.Hide();
							clickSound = false;
						}
						else if (UILogic.instance.canvas.buildMenu.currentTile.CanBuild(tileToBuild, TileLogic.instance.highlightedPath, UILogic.instance.canvas.buildMenu.currentTile) == 1)
						{
							if (!data.mobileInterface)
							{
								// The description is reopened only if it is not already showing,
								// so the flashed cost texts are visible.
								if (!UILogic.instance.canvas.buildMenu.descriptionPanel.isActiveAndEnabled)
								{
									UILogic.instance.canvas.buildMenu.ShowDescription(tileToBuild, TileLogic.instance.highlightedPath);
								}
							}

							MapResources cost = ResourceLogic.instance.GetCost(tileToBuild, TileLogic.instance.highlightedPath, UILogic.instance.canvas.buildMenu.currentTile);

							if (cost.seeds > ResourceLogic.instance.availableResources.seeds)
							{
								UILogic.instance.canvas.buildMenu.descriptionPanel.costSeedsText.GetComponent<BaseSimpleEffectsUI>().StartEffect(BaseSimpleEffectsUI.EffectUIType.flash, 1, 0.4f);
							}
							if (cost.water > ResourceLogic.instance.availableResources.water)
							{
								UILogic.instance.canvas.buildMenu.descriptionPanel.costWaterText.GetComponent<BaseSimpleEffectsUI>().StartEffect(BaseSimpleEffectsUI.EffectUIType.flash, 1, 0.4f);
							}
							if (cost.nutrients > ResourceLogic.instance.availableResources.nutrients)
							{
								UILogic.instance.canvas.buildMenu.descriptionPanel.costNutrientsText.GetComponent<BaseSimpleEffectsUI>().StartEffect(BaseSimpleEffectsUI.EffectUIType.flash, 1, 0.4f);
							}
						}
						else
						{
							UILogic.instance.canvas.buildMenu.descriptionPanel.requirementText.GetComponent<BaseSimpleEffectsUI>().StartEffect(BaseSimpleEffectsUI.EffectUIType.flash, 1, 0.4f);
						}
					}
					else
					{
						// A click on a button that is not selected only selects it and shows its
						// description; building waits for the next click.
						UILogic.instance.canvas.buildMenu.selectedButton = this;
						UILogic.instance.canvas.buildMenu.ShowDescription(tileToBuild, TileLogic.instance.highlightedPath);
					}
				}
			}
			
			// The click sound plays on every path except a successful build.
			if (clickSound)
			{
				UILogic.instance.PlaySound("click");
			}
		}

		/// <summary>
		/// Only the six listed structure types can be locked; any other TileType returns false.
		/// </summary>
		bool IsLocked()
		{
			if(tileToBuild == TileType.WATER_EXTRACTOR && !LevelLogic.instance.unlockedStructures.waterExtractor){
				return true;
			}
			if (tileToBuild == TileType.NUTRIENT_EXTRACTOR && !LevelLogic.instance.unlockedStructures.nutrientsExtractor)
			{
				return true;
			}
			if (tileToBuild == TileType.ROOTS && !LevelLogic.instance.unlockedStructures.roots)
			{
				return true;
			}
			if (tileToBuild == TileType.BARRACKS && !LevelLogic.instance.unlockedStructures.barracks)
			{
				return true;
			}
			if (tileToBuild == TileType.PROTECTOR && !LevelLogic.instance.unlockedStructures.protector)
			{
				return true;
			}
			if (tileToBuild == TileType.SEEDER && !LevelLogic.instance.unlockedStructures.seeders)
			{
				return true;
			}
			return false;
		}
	}
}
