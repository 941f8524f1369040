// Game-server stand-in: the battle's revivals. A defeated party is revived with a revival ticket, which can be bought for 10
// coins (the free ones first) when the player has none.
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	// the revival ticket (BattleDefeatDlg), and its price in coins (BattleDefeatCoinDialog.COIN_USE_NUM)
	const int ITEM_REVIVAL_TICKET = 63, REVIVAL_TICKET_COIN = 10;

	void RegisterBattle()
	{
		m_api["BuyRevivalTicket"] = req =>
		{
			if (SpendCoins(req.Player, REVIVAL_TICKET_COIN, false, out _, out _)) req.Player.AddItem(ITEM_REVIVAL_TICKET, 1);
			return ItemJson(ITEM_REVIVAL_TICKET, req.Player.ItemCount(ITEM_REVIVAL_TICKET));
		};
		m_api["UseRevivalTicket"] = req =>
		{
			TakeItem(req.Player, ITEM_REVIVAL_TICKET, 1);
			return new JsonObject { ["item"] = req.Player.ItemCount(ITEM_REVIVAL_TICKET) };
		};
	}
}
