/*
 * Shows the ground name and food cost of the tile given to SetTile and buys that tile when the
 * button is clicked. The button can be clicked only while food covers the cost and TileManager
 * allows the purchase. The view is rebuilt on every ResManager.OnUpdated event.
 */
using Config;
using Manager;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 空地菜单: shows the selected tile's ground and buy cost, and buys the tile with food.
/// </summary>
public class GroundMenu : MonoBehaviour
{
    public Text groundNameText;
    public Text costText;
    public Button buyButton;

    private Tile _tile;

    private void Start()
    {
        buyButton.onClick.AddListener(Buy);
        ResManager.OnUpdated += UpdateUi;
    }

    public void SetTile(Tile tile)
    {
        _tile = tile;
        UpdateUi();
    }

    private void UpdateUi()
    {
        // Until SetTile has been called there is nothing to show, so resource updates that arrive
        // earlier are ignored.
        if (_tile == null)
            return;

        var cost = _tile.ground.GetBuyCost();
        groundNameText.text = _tile.ground.groundName;
        costText.text = DigitsConfig.Instance.ShowSFloat(cost);
        buyButton.interactable = ResManager.IsEnough(ResConfig.BasicType.Food, cost)
                                 && TileManager.Instance.IsItCanBuy(_tile);
    }

    private void Buy()
    {
        SoundManager.Instance.PlaySound(SoundManager.SoundType.Button);
        // The cost is read again at click time, so the food taken matches what GetBuyCost returns
        // right now.
        ResManager.ReduceBasicRes(ResConfig.BasicType.Food, _tile.ground.GetBuyCost());
        _tile.Purchase();
    }
}
