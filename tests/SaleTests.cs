using System;
using System.Data;
using POS;
using Xunit;

[Collection("database"), CloseMessageBoxes]
public class SaleTests
{
	readonly Database db;
	readonly Datasource data;

	public SaleTests(Database db)
	{
		this.db = db;
		data = db.Pos.Datasource;
	}

	[Fact]
	public void SaleIsRecordedAndReadBack()
	{
		Item item = new Item(data);
		item.NewItem(0, "S1", "Soap");
		int soap = db.LastId("Item");
		item.NewItem(0, "S2", "Rice");
		int rice = db.LastId("Item");
		new Person(data).NewPerson(1, "E1", "Cruz", "Ana", "", "Ana", DateTime.Today, "", "", "", "");
		int clerk = db.LastId("Person");
		Transaction sale = new Transaction(data);
		int invoice = sale.NewInvoice();

		Assert.True(sale.NewTransaction(clerk, 0, 500, DateTime.Now, Database.Rows(
			new object[] {soap, 50, 2, 100, 0, 100},
			new object[] {rice, 350, 1, 350, 1.5, 348.5}), 0));

		Assert.Equal(invoice, sale.LastTransactionId());
		DataTable lines = sale.LoadInvoiceItems(invoice);
		Assert.Equal(2, lines.Rows.Count);
		Assert.Equal(rice, Convert.ToInt32(lines.Rows[0][0]));
		Assert.Equal(348.5, Convert.ToDouble(lines.Rows[0][5]));
		Assert.Equal(0, Convert.ToInt32(lines.Rows[0][6]));
		Assert.Equal(2, sale.LoadTransaction(clerk, DateTime.Today, DateTime.Today, false, invoice).Rows.Count);
		DataTable sold = item.LoadTransactionItem(soap, DateTime.Today, DateTime.Today);
		Assert.Equal(2.0, Convert.ToDouble(sold.Rows[0][2]));
	}
}
