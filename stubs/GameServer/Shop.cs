// Game-server stand-in: the shop. PurchaseSuccess is the check of an app-store receipt; no store can confirm a receipt here, so
// every one is refused and nothing is bought.
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	void RegisterShop()
	{
		m_api["PurchaseSuccess"] = req => new JsonObject { ["success"] = false };
	}
}
