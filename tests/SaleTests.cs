/*
 * Tests sales, returns and taxes against the shared database while CommaDecimals makes the current
 * culture write decimals with a comma, so values such as 500.5 or 1.5 must still be stored and
 * read back as the same numbers. A sale goes in through NewTransaction with a table of lines and
 * is read back by invoice, by person and date window, and per item. A return is made by passing
 * the earlier invoice to a new transaction, which links the two. Taxes are inserted, updated by id
 * and activated.
 */
using System;
using System.Data;
using System.Linq;
using POS;
using Xunit;

/// <summary>
/// CommaDecimals sets a comma decimal separator and a dot group separator for each test and
/// restores the earlier culture after it.
/// </summary>
[Collection("database"), CloseMessageBoxes, CommaDecimals]
public class SaleTests
{
	readonly Database db;
	readonly Datasource data;
	readonly Item item;
	readonly Transaction sale;

	public SaleTests(Database db)
	{
		this.db = db;
		data = db.Pos.Datasource;
		item = new Item(data);
		sale = new Transaction(data);
	}

	[Fact]
	public void SaleIsRecordedAndReadBack()
	{
		// Vendor id 0 gives items that belong to no vendor.
		int soap = db.NewItem(0, "Soap");
		int rice = db.NewItem(0, "Rice");
		int clerk = db.NewPerson(1, "E11");
		// NewInvoice is called before the sale and is expected to give the number the sale then
		// receives, which LastTransactionId confirms.
		int invoice = sale.NewInvoice();

		// Line columns are item id, price, quantity, total, discount and net amount; rice's net is
		// 350 - 1.5 = 348.5.
		Assert.True(sale.NewTransaction(clerk, 0, 500.5, DateTime.Now, Database.Rows(
			new object[] {soap, 50, 2, 100, 0, 100},
			new object[] {rice, 350, 1, 350, 1.5, 348.5}), 0));

		Assert.Equal(invoice, sale.LastTransactionId());
		DataTable lines = sale.LoadInvoiceItems(invoice);
		// Lines come back with numbers as doubles and a seventh column that holds 0 for a sale
		// nothing has replaced; rice, added second, is expected as the first row.
		Assert.Equal(new object[] {rice, 350.0, 1.0, 350.0, 1.5, 348.5, 0}, lines.Rows[0].ItemArray);
		Assert.Equal(2, lines.Rows.Count);
		Assert.Equal(2, sale.LoadTransaction(clerk, DateTime.Today, DateTime.Today, false, invoice).Rows.Count);
		DataTable sold = item.LoadTransactionItem(soap, DateTime.Today, DateTime.Today);
		// Columns 1 to 3 of the per-item listing are the price, the quantity and the code of the
		// person who sold it.
		Assert.Equal(new object[] {50.0, 2.0, "E11"}, new[] {sold.Rows[0][1], sold.Rows[0][2], sold.Rows[0][3]});
	}

	[Fact]
	public void ReturnReplacesTheInvoiceAndRestocks()
	{
		int clerk = db.NewPerson(1, "E12");
		int customer = db.NewPerson(2, "C12");
		int soap = db.NewItem(0, "Salt");
		// Counts the stock at 10.5 so the final quantity on hand can be traced from it.
		item.SetQuantity(clerk, soap, 0, 10.5, "Count");
		sale.NewTransaction(clerk, customer, 150, DateTime.Now, Database.Rows(new object[] {soap, 50, 3, 150, 0, 150}), 0);
		int invoice = sale.LastTransactionId();

		Assert.True(item.UpdateQuantity(invoice, Database.Rows(new object[] {soap, 1})));
		// A non-zero last argument records this sale as the replacement of that invoice; every
		// other sale in this document passes 0.
		Assert.True(sale.NewTransaction(clerk, customer, 100, DateTime.Now, Database.Rows(new object[] {soap, 50, 2, 100, 0, 100}), invoice));
		int replacement = sale.LastTransactionId();

		// The count of 10.5 less the 2 sold on the replacement gives 8.5, and not 7.5 as it would
		// be after the 3 on the replaced invoice.
		Assert.Equal(8.5, item.QuantityOnHand(soap));
		// A returned row holds the original invoice, the customer's code and id, and the replacing
		// invoice.
		Assert.Equal(new object[] {invoice, "C12", customer, replacement}, sale.LoadReturnedTransaction(DateTime.Today, DateTime.Today).Rows[0].ItemArray);
		// With true and a customer id, both invoices are listed, replacement first.
		Assert.Equal(new object[] {replacement, invoice}, Database.Column(sale.LoadTransaction(customer, DateTime.Today, DateTime.Today, true, replacement), 0));
		Assert.Equal(replacement, sale.LoadInvoiceItems(invoice).Rows[0][6]);
		// Only the replacement's quantity of 2 is listed for the item; the replaced invoice's line
		// of 3 is left out.
		Assert.Equal(new object[] {2.0}, Database.Column(item.LoadTransactionItem(soap, DateTime.Today, DateTime.Today), 2));
	}

	[Fact]
	public void InvoicesStartAtOneAndDateWindowsIncludeTheWholeLastDay()
	{
		// Empties both sale tables and restarts their id sequences, so the first invoice can be
		// checked to be 1.
		data.ExecSQL("TRUNCATE TransactionItem, Transaction RESTART IDENTITY");
		int clerk = db.NewPerson(1, "E13");
		Assert.Equal(1, sale.NewInvoice());
		// A sale at 23:30 today shows whether a window ending today covers the whole day and not
		// only up to midnight at its start.
		sale.NewTransaction(clerk, 0, 10, DateTime.Today.AddHours(23.5), Database.Rows(new object[] {db.NewItem(0, "Water"), 10, 1, 10, 0, 10}), 0);

		Assert.Equal(1, sale.LastTransactionId());
		Assert.Single(sale.LoadTransaction(clerk, DateTime.Today, DateTime.Today, false, 1).Rows);
		Assert.Empty(sale.LoadTransaction(clerk, DateTime.Today.AddDays(-1), DateTime.Today.AddDays(-1), false, 1).Rows);
	}

	[Fact]
	public void TaxesAreInsertedUpdatedAndActivated()
	{
		Tax tax = new Tax(data);
		// A third argument of 0 adds a tax; passing an existing id, as for vat below, rewrites
		// that row's name, rate and flag.
		Assert.True(tax.NewTax("VAT", 12, 0, true));
		int vat = db.LastId("Tax");
		Assert.True(tax.NewTax("Service fee", 20, 0, false));
		int fee = db.LastId("Tax");
		Assert.True(tax.NewTax("Value added tax", 12.5, vat, false));

		Assert.Equal(new object[] {vat, "Value added tax", 12.5}, tax.LoadTax(vat, true).Rows[0].ItemArray.Take(3));
		// LoadTax by id gives the renamed vat row with its new rate but no row for fee, which was
		// added with false.
		Assert.Empty(tax.LoadTax(fee, true).Rows);
		Assert.Contains(fee, Database.Column(tax.LoadTax(0, false), 0));
		// The renamed tax is missing from this list until ActivateTax sets its flag, and an id
		// that matches no tax makes ActivateTax answer false.
		Assert.DoesNotContain("Value added tax", Database.Column(tax.LoadTax(true, true), 0));
		Assert.True(tax.ActivateTax(Database.Rows(new object[] {vat, true})));
		Assert.Contains("Value added tax", Database.Column(tax.LoadTax(true, true), 0));
		Assert.False(tax.ActivateTax(Database.Rows(new object[] {-1, true})));
	}
}
