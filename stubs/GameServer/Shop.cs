// Game-server stand-in: the shop. The item shop and the platinum exchange sell the rows of data/shop.json ("items") for coins,
// gold, iron or platinum; the app-store products ("products") are listed, but PurchaseSuccess is the check of an app-store
// receipt: no store can confirm a receipt here, so every one is refused and nothing is bought. BuyDlg's purchases: a unit-box
// level, and the weekday quests' attempts, priced by the shop row that sells the item they stand for.
using System;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	// ShopData.SHOP_COST_TYPE_NORMAL
	const int COST_MONEY = 1, COST_GOLD = 2, COST_IRON = 3, COST_MONEY_LIMIT = 4, COST_PLATINUM = 5;
	// the items BuyDlg buys with coins
	const int ITEM_UNIT_BOX_TICKET = 66, ITEM_DAY_OF_THE_WEEK_SUPPLEMENT = 37;

	void RegisterShop()
	{
		m_api["GetShopData"] = req => new JsonObject { ["item"] = ShopItemsJson(req.Player) };
		m_api["SendItemPurchase"] = SendItemPurchase;
		m_api["LoadPurachina"] = req => new JsonObject { ["Possession"] = req.Player.Platinum };
		m_api["PurachinaExchange"] = PurachinaExchange;
		m_api["GetProductList"] = req => new JsonObject
		{
			// nothing is ever bought here: every pack can still be bought, every first-purchase bonus is still there
			["productData"] = new JsonArray(m_master["shop"]["products"].AsArray().Select(product =>
			{
				JsonObject row = product.DeepClone().AsObject();
				row["isEnable"] = true;
				return (JsonNode)row;
			}).ToArray()),
		};
		m_api["PurchaseSuccess"] = req => new JsonObject { ["success"] = false };
		m_api["BuyUnitBoxLv"] = BuyUnitBoxLv;
		m_api["SendResetDayOfTheWeekCountCoin"] = SendResetDayOfTheWeekCountCoin;
	}

	/// <summary>The shop's rows (SH), each on sale while the player has not bought it up to its limit.</summary>
	JsonArray ShopItemsJson(Player p)
	{
		var items = new JsonArray();
		foreach (JsonNode row in m_master["shop"]["items"].AsArray())
		{
			JsonObject item = row.DeepClone().AsObject();
			item.Remove("limit");
			int bought;
			p.ShopBought.TryGetValue((ulong)row["shop_id"], out bought);
			item["sale"] = (int)row["limit"] == 0 || bought < (int)row["limit"];
			items.Add(item);
		}
		return items;
	}

	JsonNode ShopRow(Func<JsonNode, bool> match)
	{
		return m_master["shop"]["items"].AsArray().FirstOrDefault(row => match(row));
	}

	/// <summary>Takes a price in coins, the free ones first (as the client's dialogs count them) unless only bought ones may pay;
	/// false, and nothing taken, when they are short.</summary>
	static bool SpendCoins(Player p, uint price, bool paidOnly, out uint paidUsed, out uint bonusUsed)
	{
		bonusUsed = paidOnly ? 0 : Math.Min(price, p.MoneyBonus);
		paidUsed = price - bonusUsed;
		if (paidUsed > p.Money)
		{
			paidUsed = bonusUsed = 0;
			return false;
		}
		p.MoneyBonus -= bonusUsed;
		p.Money -= paidUsed;
		return true;
	}

	/// <summary>Sells a row of the shop: takes its price in its currency and gives its items; the items given with the number now
	/// owned (I), or null when the row is not on sale or the player cannot pay.</summary>
	JsonArray Sell(Player p, JsonNode row)
	{
		ulong shopId = (ulong)row["shop_id"];
		int bought, limit = (int)row["limit"];
		p.ShopBought.TryGetValue(shopId, out bought);
		if (limit > 0 && bought >= limit) return null;
		uint price = (uint)row["price"], paid, bonus;
		switch ((int)row["cost"])
		{
			case COST_MONEY:
			case COST_MONEY_LIMIT:
				if (!SpendCoins(p, price, (int)row["cost"] == COST_MONEY_LIMIT, out paid, out bonus)) return null;
				break;
			case COST_GOLD:
				if (p.Gold < price) return null;
				p.Gold -= price;
				break;
			case COST_IRON:
				if (p.Iron < price) return null;
				p.Iron -= price;
				break;
			case COST_PLATINUM:
				if (p.Platinum < price) return null;
				p.Platinum -= (int)price;
				break;
			default:
				return null;
		}
		p.ShopBought[shopId] = bought + 1;
		var given = new JsonArray();
		for (int i = 0; i < 6; i++)
		{
			int itemId = (int?)row["item_id" + i] ?? 0;
			if (itemId == 0) continue;
			p.AddItem(itemId, (uint)row["item_num" + i]);
			given.Add(ItemJson(itemId, p.Items[itemId]));
		}
		return given;
	}

	JsonObject SendItemPurchase(Request req)
	{
		Player p = req.Player;
		JsonNode row = ShopRow(r => (ulong)r["shop_id"] == req.ULong("shop_id") && (int)r["cost"] != COST_PLATINUM);
		JsonArray given = row == null ? null : Sell(p, row);
		return new JsonObject
		{
			["money"] = p.Money, ["money_bonus"] = p.MoneyBonus, ["gold"] = p.Gold, ["iron"] = p.Iron,
			["item_data"] = ShopItemsJson(p), ["item"] = given ?? new JsonArray(),
		};
	}

	JsonObject PurachinaExchange(Request req)
	{
		JsonNode row = ShopRow(r => (ulong)r["shop_id"] == req.ULong("shop_id") && (int)r["cost"] == COST_PLATINUM);
		return new JsonObject { ["item_data"] = (row == null ? null : Sell(req.Player, row)) ?? new JsonArray() };
	}

	/// <summary>The price in coins of what BuyDlg buys: the shop row that sells the item.</summary>
	uint CoinPrice(int itemId)
	{
		JsonNode row = ShopRow(r => (int)r["item_id0"] == itemId && (int)r["cost"] == COST_MONEY);
		return (uint)row["price"];
	}

	JsonObject BuyUnitBoxLv(Request req)
	{
		Player p = req.Player;
		uint paid = 0, bonus = 0;
		string error = null;
		if (p.UnitBoxLv >= UNIT_BOX_MAX_LV) error = "the unit box is at its largest";
		else if (!SpendCoins(p, CoinPrice(ITEM_UNIT_BOX_TICKET), false, out paid, out bonus)) error = "not enough coins";
		else p.UnitBoxLv++;
		return new JsonObject { ["box_lv"] = p.UnitBoxLv, ["money_used"] = paid, ["money_bonus_used"] = bonus, ["error"] = error };
	}

	/// <summary>Gives back today's weekday quest attempts for coins.</summary>
	JsonObject SendResetDayOfTheWeekCountCoin(Request req)
	{
		Player p = req.Player;
		uint paid, bonus;
		bool success = SpendCoins(p, CoinPrice(ITEM_DAY_OF_THE_WEEK_SUPPLEMENT), false, out paid, out bonus);
		if (success)
		{
			p.DayOfTheWeekCount = 0;
			p.DayOfTheWeekDay = DateTime.Today;
		}
		return new JsonObject { ["success"] = success, ["money"] = p.Money, ["money_bonus"] = p.MoneyBonus };
	}
}
