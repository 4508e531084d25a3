/*
 * Tests vendors, items and prices, discounts, stock counts, purchase orders and deliveries against
 * the shared database, with decimals written with a comma. The Database helpers give each new
 * vendor and item a code made of the first three letters of its name, and several expected codes
 * such as "Can", "Flo" or "Egg" come from that. Stock is set with SetQuantity, which leaves an
 * audit row, and grows with each delivery made against a purchase order. New ids are read with
 * MAX(id) right after each insert.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using POS;
using Xunit;

[Collection("database"), CloseMessageBoxes, CommaDecimals]
public class StockTests
{
	readonly Database db;
	/// <summary>
	/// Not readonly because Vendor's constructor takes the Datasource by ref, which needs an
	/// assignable variable.
	/// </summary>
	Datasource data;
	readonly Item item;

	public StockTests(Database db)
	{
		this.db = db;
		data = db.Pos.Datasource;
		item = new Item(data);
	}

	[Fact]
	public void VendorsAreAddedUpdatedAndListed()
	{
		Vendor vendor = new Vendor(ref data);
		vendor.NewVendor("V2", "Zeta Foods", "Cebu", 0);
		int zeta = db.LastId("Vendor");
		vendor.NewVendor("V1", "Alpha Supply", "Manila", 0);
		int alpha = db.LastId("Vendor");
		// Passing alpha's id as the last argument changes that vendor's code and name instead of
		// adding a third vendor.
		vendor.NewVendor("V1A", "Alpha Supply Co.", "Manila", alpha);

		List<object> ids = Database.Column(vendor.GetVendors(), 0);
		// Alpha must be listed and come before Zeta in the vendor list.
		Assert.InRange(ids.IndexOf(alpha), 0, ids.IndexOf(zeta) - 1);
		Assert.Equal("Cebu", vendor.GetVendorInfo(zeta).Rows[0]["contactinfo"]);
		Assert.Equal("V1A", vendor.GetVendorCode(alpha));
		Assert.Equal("Alpha Supply Co.", vendor.GetVendorName(alpha));
	}

	[Fact]
	public void ItemsKeepOneCurrentPrice()
	{
		int vendorId = db.NewVendor("Grocer");
		int rice = db.NewItem(vendorId, "Rice");
		int beans = db.NewItem(vendorId, "Bean's");
		// The apostrophe in the original name checks that such text can be stored; the update then
		// replaces both the code and the name.
		Assert.True(item.UpdateItem(beans, "B2", "Beans"));
		// With true and no price yet stored for rice, ItemValue answers false; the call with false
		// stores the first price, and the next call with true adds a second price.
		Assert.False(item.ItemValue(rice, 30, 40, 0, true));
		Assert.True(item.ItemValue(rice, 30, 40, 0, false));
		Assert.True(item.ItemValue(rice, 32.5, 45.5, 0, true));

		// Two price rows exist, yet only one, selling at 45.5, is returned as the item's current
		// price.
		Assert.Equal(45.5, item.GetItemValue(rice).Rows.Cast<DataRow>().Single()["selling"]);
		Assert.Equal(2, Convert.ToInt32(data.ExecScalar("SELECT COUNT(*) FROM ItemValue WHERE itemId = ?", rice)));
		// Listed by vendor, names in column 2 come back in name order: Beans before Rice.
		Assert.Equal(new object[] {"Beans", "Rice"}, Database.Column(item.GetItems(vendorId), 2));
		Assert.Equal("B2", item.GetItem(beans).Rows[0]["code"]);
		Assert.Equal("Rice", item.GetItemName(rice));
		Assert.Equal(45.5, item.GetItemData(rice).Rows[0][2]);
		Assert.Equal(45.5, item.GetItems().Rows.Cast<DataRow>().Single(row => Convert.ToInt32(row[0]) == rice)[3]);
		// Without a vendor, GetItems lists rice with its selling price in column 3, while beans,
		// which has no price, is expected to be absent.
		Assert.DoesNotContain(beans, Database.Column(item.GetItems(), 0));
		Assert.Equal("Grocer", item.GetVendor(rice));
	}

	[Fact]
	public void DiscountsAreListedByDescription()
	{
		Assert.True(item.NewDiscount(12.5, "Senior's discount"));
		int senior = db.LastId("Discount");
		Assert.True(item.NewDiscount(5, "Employee discount"));
		int employee = db.LastId("Discount");

		Assert.Equal("Senior's discount", item.GetDiscount(senior).Rows[0]["description"]);
		List<object> ids = Database.Column(item.GetDiscounts(), 0);
		// Discounts are ordered by description, so "Employee discount" comes before "Senior's
		// discount".
		Assert.InRange(ids.IndexOf(employee), 0, ids.IndexOf(senior) - 1);
	}

	[Fact]
	public void StockChangesOnlyWithAnAuditRow()
	{
		int clerk = db.NewPerson(1, "E6");
		int candles = db.NewItem(0, "Candles");
		// An item that was never counted has 0.0 on hand.
		Assert.Equal(0.0, item.QuantityOnHand(candles));
		Assert.True(item.SetQuantity(clerk, candles, 0, 12.5, "Count"));
		int reset = db.LastId("ResetInventory");
		// A 300-character reason is refused: the call answers false, shows one box, and the
		// quantity stays 12.5.
		Assert.False(item.SetQuantity(clerk, candles, 12.5, 3, new string('x', 300)));
		Assert.Equal(1, CloseMessageBoxes.Shown);

		Assert.Equal(12.5, item.QuantityOnHand(candles));
		Assert.Contains(reset, Database.Column(item.LoadResets(DateTime.Today, DateTime.Today), 2));
		// A window covering only the two previous days leaves out today's reset.
		Assert.DoesNotContain(reset, Database.Column(item.LoadResets(DateTime.Today.AddDays(-2), DateTime.Today.AddDays(-1)), 2));
		DataRow row = item.LoadResetItem(reset).Rows[0];
		// The reset row holds the person's last name, the item code, the old quantity 0, the new
		// 12.5 and the reason.
		Assert.Equal(new object[] {"Reyes", "Can", 0.0, 12.5, "Count"}, new[] {row[1], row[3], row[5], row[6], row[7]});
	}

	[Fact]
	public void PurchaseOrdersAreListedUntilDelivered()
	{
		int vendorId = db.NewVendor("Bakery");
		int flour = db.NewItem(vendorId, "Flour");
		int yeast = db.NewItem(vendorId, "Yeast");
		PurchaseOrder order = new PurchaseOrder(data);
		// Order lines are item id, name and quantity; the first argument comes back as the first
		// column of LoadPurchaseOrder below.
		Assert.True(order.NewPO(3, vendorId, DateTime.Today, Database.Rows(new object[] {flour, "Flour", 10}, new object[] {yeast, "Yeast", 2.5})));
		int po = db.LastId("PurchaseOrder");

		Assert.Contains(po, Database.Column(order.GetUndelivered(), 0));
		Assert.Equal(new object[] {"Flo", "Yea"}, Database.Column(order.GetPOItems(po), 0));
		// Quantities are sorted before comparing, so the order in which the items are listed does
		// not matter here.
		Assert.Equal(new object[] {2.5, 10.0}, Database.Column(order.LoadPurchaseOrderItems(po), 2).OrderBy(qty => qty));
		Assert.Equal(new object[] {3, vendorId, DateTime.Today}, order.LoadPurchaseOrder(po).Rows[0].ItemArray);
		// The first row of today's window is expected to be this order.
		Assert.Equal(po, order.LoadPurchaseOrder(DateTime.Today, DateTime.Today).Rows[0][0]);
		// Once marked delivered, the order no longer appears among the undelivered ones.
		Assert.True(order.Delivered(po));
		Assert.DoesNotContain(po, Database.Column(order.GetUndelivered(), 0));
	}

	[Fact]
	public void DeliveriesAddToStock()
	{
		int clerk = db.NewPerson(1, "E8");
		int vendorId = db.NewVendor("Dairy");
		int milk = db.NewItem(vendorId, "Milk");
		int eggs = db.NewItem(vendorId, "Eggs");
		item.SetQuantity(clerk, milk, 0, 2.5, "Count");
		new PurchaseOrder(data).NewPO(clerk, vendorId, DateTime.Today, Database.Rows(new object[] {milk, "Milk", 1}, new object[] {eggs, "Eggs", 12}));
		int po = db.LastId("PurchaseOrder");
		Delivery delivery = new Delivery(data);
		// Item ids and quantities are parallel arrays: milk becomes 2.5 + 1.25 = 3.75 and eggs 0 +
		// 12 + 6 = 18, more than the 12 ordered.
		Assert.True(delivery.NewDelivery(clerk, po, new[] {milk, eggs}, new[] {1.25, 12.0}));
		int id = db.LastId("Delivery");
		Assert.True(delivery.NewDelivery(clerk, po, new[] {eggs}, new[] {6.0}));
		int second = db.LastId("Delivery");

		Assert.Equal(3.75, item.QuantityOnHand(milk));
		Assert.Equal(18.0, item.QuantityOnHand(eggs));
		Assert.Equal(new object[] {"Egg"}, Database.Column(delivery.LoadDeliveryItems(second), 0));
		// The window rows hold the delivery id, the order id and the vendor's name; Select picks
		// out the second delivery.
		Assert.Equal(new object[] {second, po, "Dairy"}, delivery.LoadDelivery(DateTime.Today, DateTime.Today).Select("id = " + second).Single().ItemArray);
		// A single delivery reads back as the vendor's name, the date and the code of the person
		// who received it.
		Assert.Equal(new object[] {"Dairy", DateTime.Today, "E8"}, delivery.LoadDelivery(id).Rows[0].ItemArray);
		// The first row of a window starting yesterday is expected to be the most recent delivery.
		Assert.Equal(new object[] {second, po, "Dairy"}, delivery.LoadDelivery(DateTime.Today.AddDays(-1), DateTime.Today).Rows[0].ItemArray);
		Assert.Equal(new object[] {"Egg", "Mil"}, Database.Column(delivery.LoadDeliveryItems(id), 0).OrderBy(code => code));
	}
}
