using Config;
using Manager;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 建筑菜单: the selected building's name, its upgrade menu, a barrack's training speed, and the
/// arrows of its input and output, which go away with the menu.
/// </summary>
public class BuildingMenu : MonoBehaviour
{
    public Text nameText;
    public UpgradeMenu upgradeMenu;
    [Header("训练速度（仅兵营显示）")] public Text trainText;

    public void SetBuilding(Building building)
    {
        nameText.text = building.buildingName;

        // Buff buildings have no level to upgrade, so their upgrade menu is hidden.
        if (building.buildingTag == BuildingConfig.Tag.Buff)
        {
            upgradeMenu.gameObject.SetActive(false);
        }
        else
        {
            upgradeMenu.gameObject.SetActive(true);
            upgradeMenu.SetBuilding(building);
        }

        Barrack barrack = building.GetComponent<Barrack>();
        trainText.gameObject.SetActive(barrack != null);
        if (barrack != null)
        {
            trainText.text = "训练速度 × " + barrack.GetTrainPointPer().ToString("0.##");
        }

        Tile tile = MessageWindow.Instance.currentTile;
        LineManager.ResetLine();
        LineManager.GenerateLine(tile, ResManager.GetInputTiles(tile), ResManager.GetOutputTiles(tile));
    }

    private void OnDisable()
    {
        LineManager.ResetLine();
    }
}
