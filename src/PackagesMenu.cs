using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// One button per level package ("Package1", "Package2"...), locked until the package is unlocked;
/// a press selects the package and opens the level menu. "Play" continues the game.
/// </summary>
public class PackagesMenu : MonoBehaviour
{
	public Button m_playButton;
	public Button m_packageButtonPrefab;
	public Transform m_packagesParent;

	public void Initialize(UnityAction onGoToLevelMenu, UnityAction onGoToGame)
	{
		GameplayInfo info = GameplayInfo.Instance;
		List<LevelObjectContainer> packages = info.GetCurrentPackageObjectContainer().m_packages;

		for (int i = 0; i < packages.Count; ++i)
		{
			Button button = Instantiate(m_packageButtonPrefab, m_packagesParent);
			button.gameObject.name = "Package" + (i + 1);

			Text label = button.GetComponentInChildren<Text>();
			if (label != null)
				label.text = (i + 1).ToString();

			button.onClick.RemoveAllListeners();
			if (info.m_save.IsPackageUnlocked(i))
			{
				int nPackage = i;
				button.onClick.AddListener(() =>
				{
					info.OnLevelSelected(nPackage);
					if (onGoToLevelMenu != null)
						onGoToLevelMenu();
				});
			}
			else
				button.interactable = false;
		}

		ButtonOnPressCallParent.Wire(m_playButton, onGoToGame);
	}
}
