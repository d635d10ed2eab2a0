/*
 * Shows one quick-play table tile. It sets the player count and picks a bet sprite from a fixed
 * bet-to-index table. It also wires the button to call ListRoomManager with that bet.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemMustyController : MonoBehaviour
{
    public Image img_musty;
    public Text tx_ccu;
    public Button btQuickPlay;
    public List<Sprite> listSpriteBet;
    private Dictionary<long, int> mapMoneyWithSpriteIndex;
    /// <summary>
    /// The table is filled in the constructor, so it exists before any onSetMustyTable call. Each
    /// bet maps to a position in listSpriteBet; for example, bet 5000 gives index 3.
    /// </summary>
    public ItemMustyController()
    {
        Dictionary<long, int> mapDataMoney = new Dictionary<long, int>();
        mapDataMoney.Add(100, 0);
        mapDataMoney.Add(500, 1);
        mapDataMoney.Add(1000, 2);
        mapDataMoney.Add(5000, 3);
        mapDataMoney.Add(10000, 4);
        mapDataMoney.Add(50000, 5);
        mapDataMoney.Add(100000, 6);
        mapDataMoney.Add(500000, 7);
        mapDataMoney.Add(1000000, 8);
        mapDataMoney.Add(5000000, 9);
        this.mapMoneyWithSpriteIndex = mapDataMoney;
    }

    void Start()
    {
    }

    void Update()
    {

    }
    public void onSetMustyTable(QuickPlayInfoEntity quickPlayEntity)
    {
        tx_ccu.text = quickPlayEntity.totalUser + string.Empty;
        // A bet missing from the table leaves the sprite and the button's current listener
        // unchanged.
        if (mapMoneyWithSpriteIndex.ContainsKey(quickPlayEntity.moneyReq))
        {
            int indexSprite = mapMoneyWithSpriteIndex[quickPlayEntity.moneyReq];
            // Guards against a listSpriteBet with fewer entries than the table expects; in that
            // case the sprite is kept but the button is still rewired.
            if (indexSprite >= 0 && indexSprite < listSpriteBet.Count)
            {
                img_musty.sprite = listSpriteBet[indexSprite];
            }
            // Clearing first stops a reused tile from firing handlers for earlier bets.
            btQuickPlay.onClick.RemoveAllListeners();
            btQuickPlay.onClick.AddListener(() =>
            {
                ListRoomManager.Instance.onClickQuickPlayItem(quickPlayEntity.moneyReq);
            });
        }
    }
}
