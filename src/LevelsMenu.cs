using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// One LevelElement per level of the selected package ("Level1", "Level2"...). Levels past the
/// furthest one reached are locked and the furthest one is the current one; a press goes to that
/// level and into the game. "Back" calls onBack.
/// </summary>
public class LevelsMenu : MonoBehaviour
{
	public LevelElement m_levelElementPrefab;
	public Transform m_levelsParent;
	public Button m_backButton;

	public void Initialize(UnityAction onBack)
	{
		GameplayInfo info = GameplayInfo.Instance;
		int nPackage = info.GetSelectedPackage();
		LevelObjectContainer package = info.GetCurrentPackageObjectContainer().m_packages[nPackage];
		int nFurthest = info.m_save.GetLastLevelPlayedFromPackage(nPackage);

		LevelElement.s_onLevelPressed = OnLevelPressed;

		for (int i = 0; i < package.m_levelObjects.Count; ++i)
		{
			LevelElement element = Instantiate(m_levelElementPrefab, m_levelsParent);
			element.gameObject.name = "Level" + (i + 1);
			element.Initialize(i, (i + 1).ToString(), i == nFurthest, i > nFurthest);
		}

		ButtonOnPressCallParent.Wire(m_backButton, onBack);
	}

	private static void OnLevelPressed(int nLevel)
	{
		GameplayInfo.Instance.GoToLevel(nLevel);
		GameController.Instance.GoToGame();
	}
}
