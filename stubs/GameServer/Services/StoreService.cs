// Stand-in for the game's server side (not the real server): cid "store", the pay service. No real
// payment exists here: every order stays unpaid, and only a test's own call to MarkOrderPaid pays one.
// Its replies are the plain objects the client's root StoreSystem reads (not status/data/error).
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class StoreService : CmdService
	{
		public class Order
		{
			public string Id;
			public Account Account;
			public string PayType;
			public string ProductId;
			public long CreateTime;
			public bool Paid;
			public bool Granted;
			public bool Terminated;
		}

		/// <summary>receive_receipt "status" values the client reads.</summary>
		public const int ReceiptOk = 0;
		public const int ReceiptRejected = 1;
		public const int ReceiptUnpaid = 2;

		/// <summary>purchase_id of a refused order, as the client reads it.</summary>
		public const string RefusedOrder = "999";

		public readonly Dictionary<string, Order> Orders = new Dictionary<string, Order>();

		private int nextOrder = 1;

		public StoreService(Server server) : base(server, "store", 11)
		{
			On("get_pay_data", 1, GetPayData);
			On("create_order", 2, CreateOrder);
			On("receive_receipt", 3, ReceiveReceipt);
			On("terminate_receipt", 4, TerminateReceipt);
			On("item_given", 5, ItemGiven);
		}

		private JObject Products(string payType)
		{
			return ((JObject)Settings["pay_products"])[payType ?? string.Empty] as JObject ?? new JObject();
		}

		/// <summary>
		/// {pay_type, app_id?} -> {pay_type, products{key: {currency_id, price, pay_id, items,
		/// bonus_items, backend_id}}, isSendAll, iap_config}; a pay type without products gets none.
		/// </summary>
		private JObject GetPayData(Account account, JObject data)
		{
			string payType = (string)data["pay_type"];
			var products = new JObject();
			foreach (JProperty p in Products(payType).Properties())
			{
				var product = (JObject)p.Value.DeepClone();
				product.Remove("grant");
				products[p.Name] = product;
			}
			return new JObject
			{
				["pay_type"] = payType,
				["products"] = products,
				["isSendAll"] = false,
				["iap_config"] = new JObject(),
			};
		}

		/// <summary>
		/// {pay_type, pay_id, product_id, ...} -> a new unpaid order {purchase_id, CreateTime, payUrl};
		/// an unknown product is refused with purchase_id "999".
		/// </summary>
		private JObject CreateOrder(Account account, JObject data)
		{
			string payType = (string)data["pay_type"];
			string productId = (string)data["product_id"];
			if (productId == null || Products(payType)[productId] == null)
				return new JObject { ["purchase_id"] = RefusedOrder };

			var order = new Order
			{
				Id = "order" + (nextOrder++) + GameState.RandomHex(6),
				Account = account,
				PayType = payType,
				ProductId = productId,
				CreateTime = GameState.UnixNow,
			};
			Orders.Add(order.Id, order);
			return new JObject
			{
				["purchase_id"] = order.Id,
				["CreateTime"] = order.CreateTime,
				["payUrl"] = "/pay/" + order.Id,
				["code_url"] = string.Empty,
			};
		}

		private Order OrderOf(Account account, JObject data)
		{
			Order order;
			string id = (string)data["purchase_id"];
			if (id == null || !Orders.TryGetValue(id, out order) || order.Account != account)
				return null;
			return order;
		}

		/// <summary>
		/// {purchase_id, product_id, pay_data, ...} -> {status, product_id, receipt_id}: 0 once the
		/// order is paid (its product, "grant": profile field -> amount, is given once), 2 while it
		/// is unpaid, 1 for an order that is not the player's or was ended.
		/// </summary>
		private JObject ReceiveReceipt(Account account, JObject data)
		{
			Order order = OrderOf(account, data);
			int status = ReceiptRejected;
			if (order != null && !order.Terminated)
				status = order.Paid ? ReceiptOk : ReceiptUnpaid;
			if (status == ReceiptOk && !order.Granted)
			{
				order.Granted = true;
				JObject grant = Products(order.PayType)[order.ProductId]["grant"] as JObject;
				foreach (JProperty p in grant.Properties())
					account.Profile[p.Name] = (long)account.Profile[p.Name] + (long)p.Value;
			}
			return new JObject
			{
				["status"] = status,
				["product_id"] = order != null ? order.ProductId : (string)data["product_id"],
				["receipt_id"] = order != null ? order.Id : string.Empty,
			};
		}

		/// <summary>
		/// {purchase_id, ...}: the player ended an unpaid order.
		/// </summary>
		private JObject TerminateReceipt(Account account, JObject data)
		{
			Order order = OrderOf(account, data);
			if (order != null && !order.Paid)
				order.Terminated = true;
			return new JObject { ["purchase_id"] = (string)data["purchase_id"] };
		}

		/// <summary>
		/// {purchase_id, pay_type}: the client says it gave the order's items -> {status}: 0 for a
		/// paid order whose receipt the server accepted, 1 while it is not, 2 for an order that is
		/// not the player's.
		/// </summary>
		private JObject ItemGiven(Account account, JObject data)
		{
			Order order = OrderOf(account, data);
			int status = order == null ? ReceiptUnpaid : order.Granted ? ReceiptOk : ReceiptRejected;
			return new JObject { ["purchase_id"] = (string)data["purchase_id"], ["status"] = status };
		}

		/// <summary>
		/// The page the client's web view opens for an order (game_url + payUrl). No payment is
		/// taken here: it only shows the order's state.
		/// </summary>
		public void PayPage(HttpListenerContext ctx, string orderId)
		{
			string state;
			lock (server.State)
			{
				Order order;
				if (!Orders.TryGetValue(orderId, out order))
					state = "unknown order";
				else if (order.Paid)
					state = "paid";
				else
					state = "not paid: this stand-in server takes no payment";
			}
			Server.Reply(ctx, 200, "text/html", "<html><body>Order " + WebUtility.HtmlEncode(orderId) + ": " + state + "</body></html>");
		}

		/// <summary>
		/// Marks an order paid. For tests only: nothing else in the stand-in pays an order.
		/// </summary>
		public bool MarkOrderPaid(string orderId)
		{
			lock (server.State)
			{
				Order order;
				if (orderId == null || !Orders.TryGetValue(orderId, out order) || order.Paid || order.Terminated)
					return false;
				order.Paid = true;
				return true;
			}
		}
	}
}
