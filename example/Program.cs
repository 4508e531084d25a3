// Example: opens the database through POS, sets it up, records a vendor, an item and its price and
// a sale, then prints that sale's receipt on the default printer.
using System;
using System.Data;
using POS;

class Example
{
	static int Main()
	{
		POS.POS pos = new POS.POS("pos.mdb");
		if(!pos.IsConnected) return 1;
		pos.CreateTable();
		pos.CreateProcedure();
		Datasource datasource = pos.Datasource;
		
		Vendor vendor = new Vendor(ref datasource);
		vendor.NewVendor("V001", "Acme Supply", "12 Main St.", 0);
		int vendorId = Convert.ToInt32(datasource.ExecScalar("SELECT MAX(id) FROM Vendor"));
		Item item = new Item(datasource);
		item.NewItem(vendorId, "I001", "Bath soap");
		int itemId = Convert.ToInt32(datasource.ExecScalar("SELECT MAX(id) FROM Item"));
		item.ItemValue(itemId, 30, 50, 0, false);
		
		// Each sale line: item id, price, qty, total, discount, net amount.
		DataTable lines = new DataTable();
		for(int i=0;i<6;i++) lines.Columns.Add();
		lines.Rows.Add(itemId, 50, 3, 150, 5, 145);
		Transaction transaction = new Transaction(datasource);
		if(!transaction.NewTransaction(0, 0, 200, DateTime.Now, lines, 0)) return 1;
		int invoice = transaction.LastTransactionId();
		
		// Each receipt line: name, quantity and price, amount, discount.
		DataTable receipt = new DataTable();
		for(int i=0;i<4;i++) receipt.Columns.Add();
		foreach(DataRow line in transaction.LoadInvoiceItems(invoice).Rows)
			receipt.Rows.Add(item.GetItemName(Convert.ToInt32(line[0])), line[2]+" x "+line[1], line[3], line[4]);
		PrintReceipt printReceipt = new PrintReceipt();
		printReceipt.PrntReceipt(new string[]{"Corner Store", "12 Main St."}, invoice.ToString(), DateTime.Now.ToString(), receipt, 200, new string[]{"Thank you!"}, 0).Print();
		Console.WriteLine("Receipt for invoice "+invoice+" sent to the default printer.");
		datasource.CloseDatabase();
		return 0;
	}
}
