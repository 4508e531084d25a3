/*
 * Wraps one ODBC connection to a database file in Datasource and builds per-table helpers (Tax,
 * PurchaseOrder, Delivery, Person, Vendor) that share that instance and pass it SQL text. User
 * values are either concatenated into that text or bound through "?" markers. Datasource reports
 * database errors in a message box and returns an empty table, false or 0 rather than throwing, so
 * callers only see those results. POS opens the connection, can create the schema and hands out
 * its Datasource to the helpers. PrintReceipt turns a sale's rows into a PrintDocument page, using
 * Utility to format amounts with thousands separators.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Drawing;
using System.Drawing.Printing;
using PrintDoc = System.Drawing.Printing.PrintDocument;

namespace POS {	
/*	---------- Data Source ------------	*/
	
	public class Datasource
	{
		/// <summary>
		/// Set only when Open succeeds and stays false otherwise; the instance is still built
		/// either way, so callers must check IsConnected.
		/// </summary>
		private bool isConnected;
		private OdbcConnection odbcConn = new OdbcConnection();
		
		/// <summary>
		/// The constructor opens the connection at once; there is no separate open call, and a
		/// failure only shows a message box.
		/// </summary>
		public Datasource(string dbq)
		{
			OpenConnection(ref dbq);
		}
		
		/// <summary>
		/// Fills a new table from the query. On any exception the message is shown and the table
		/// comes back empty, so an empty result can mean either no rows or an error.
		/// </summary>
		public DataTable GetData(string sql)
		{
			DataTable dt = new DataTable();
			try {
				OdbcDataAdapter dataAdapter = new OdbcDataAdapter(sql, odbcConn);
				dataAdapter.Fill(dt);
			} catch(Exception ex) {
				System.Windows.Forms.MessageBox.Show(ex.Message+"\n \nContact support@pos-helpdesk.example to correct this error.", "POS 2 - Connection");
			}				
			return dt;
		}
		
		/// <summary>
		/// Same as GetData(sql) but binds the arguments to the "?" markers in order, the first
		/// argument to the first marker.
		/// </summary>
		public DataTable GetData(string sql, params object[] parameters)
		{
			DataTable dt = new DataTable();
			try {
				OdbcDataAdapter dataAdapter = new OdbcDataAdapter(sql, odbcConn);
				AddParameters(dataAdapter.SelectCommand, parameters);
				dataAdapter.Fill(dt);
			} catch(Exception ex) {
				System.Windows.Forms.MessageBox.Show(ex.Message+"\n \nContact support@pos-helpdesk.example to correct this error.", "POS 2 - Connection");
			}				
			return dt;
		}
		
		/// <summary>
		/// Returns false when the statement affects no rows as well as when it throws an
		/// OdbcException, so an UPDATE matching nothing counts as a failure. Other exception types
		/// reach the caller.
		/// </summary>
		public bool ExecSQL(string sql)
		{
			OdbcCommand dbCommand = new OdbcCommand();
			
			dbCommand.Connection = odbcConn;
            dbCommand.CommandType = CommandType.Text;            
			dbCommand.CommandText = sql;
			
			try {
				int recCount = dbCommand.ExecuteNonQuery();
				if(recCount == 0) return false;
			} catch(OdbcException ex) {
				System.Windows.Forms.MessageBox.Show(ex.Message+"\n\nContact support@pos-helpdesk.example to correct this error.", "POS 2 - Writing Data 1");
				return false;
			} 
			
			return true;
		}
		
		public bool ExecSQL(string sql, params object[] parameters)
		{
			OdbcCommand dbCommand = new OdbcCommand();
			
			dbCommand.Connection = odbcConn;
            dbCommand.CommandType = CommandType.Text;            
			dbCommand.CommandText = sql;
			// Parameters are added before the try block, so a failure while binding is not caught
			// here.
			AddParameters(dbCommand, parameters);
			
			try {
				int recCount = dbCommand.ExecuteNonQuery();
				if(recCount == 0) return false;
			} catch(OdbcException ex) {
				System.Windows.Forms.MessageBox.Show(ex.Message+"\n\nContact support@pos-helpdesk.example to correct this error.", "POS 2 - Writing Data 1");
				return false;
			} 
			
			return true;
		}
		
		public Object ExecScalar(string sql)
		{
			OdbcCommand dbCommand = new OdbcCommand();
			
			dbCommand.Connection = odbcConn;
            dbCommand.CommandType = CommandType.Text;            
			dbCommand.CommandText = sql;
			
			Object o;
			
			try {
				o = dbCommand.ExecuteScalar();
			} catch(OdbcException ex) {
				System.Windows.Forms.MessageBox.Show(ex.Message+"\n\nContact support@pos-helpdesk.example to correct this error.", "POS 2 - Reading Data 2");
				return 0;
			} 
			
			return o;
		}
		
		public Object ExecScalar(string sql, params object[] parameters)
		{
			OdbcCommand dbCommand = new OdbcCommand();
			
			dbCommand.Connection = odbcConn;
            dbCommand.CommandType = CommandType.Text;            
			dbCommand.CommandText = sql;
			AddParameters(dbCommand, parameters);
			
			Object o;
			
			try {
				o = dbCommand.ExecuteScalar();
			} catch(OdbcException ex) {
				System.Windows.Forms.MessageBox.Show(ex.Message+"\n\nContact support@pos-helpdesk.example to correct this error.", "POS 2 - Reading Data 2");
				return 0;
			} 
			
			return o;
		}
				
		/// <summary>
		/// Mirrors isConnected; CloseDatabase does not change it.
		/// </summary>
		public bool IsConnected {
			get {return isConnected;}
		}
		
		#region Private methods		
		/// <summary>
		/// Builds a connection string for the Access ODBC driver with dbq as the database file
		/// path; dbq is passed by ref but left unchanged. Any exception is shown in full and leaves
		/// isConnected false.
		/// </summary>
		private void OpenConnection(ref string dbq)
		{
			odbcConn.ConnectionString = "DRIVER={Microsoft Access Driver (*.mdb)};DBQ=" + dbq + ";PWD=YOUR_DB_PASSWORD;";			
			try {
				odbcConn.Open();
				isConnected = true;
			} catch(Exception ex) {
				System.Windows.Forms.MessageBox.Show(ex.ToString());
			}
		}
		
		private void AddParameters(OdbcCommand command, object[] parameters)
		{
			if(parameters == null) return;
			for(int i=0;i<parameters.Length;i++)
			{
				command.Parameters.AddWithValue("@p"+i, parameters[i] ?? string.Empty);
			}
		}
		#endregion		
		
		/// <summary>
		/// Closes the shared connection, so every helper holding this Datasource loses it; no
		/// method here reopens it.
		/// </summary>
		public void CloseDatabase()
		{
			odbcConn.Close();			
		}		
	}	
/*		----------- Tax --------------		*/
	
	public class Tax
	{
		/// <summary>
		/// The Datasource is the caller's shared instance; sql is a scratch field rewritten on
		/// every call.
		/// </summary>
		private Datasource datasource;
		private string sql = string.Empty;
		
		public Tax(Datasource datasource)
		{
			this.datasource = datasource;
		}
		
		public bool NewTax(string description, double rate, int taxId, bool isPercent)
		{
			// A positive taxId updates the existing row, otherwise a new row is inserted.
			// isPercent is written only on insert. The description and rate are bound parameters.
			if(taxId>0) sql = "UPDATE Tax SET description=?, rate = ? WHERE id ="+taxId;
			else sql = "INSERT INTO Tax(description, rate, isPercent) VALUES(?, ?, "+isPercent+")";
			
			return datasource.ExecSQL(sql, description, rate);
		}
		
		/// <summary>
		/// A bool concatenates as "True" or "False", which the query uses as a literal. A taxId of
		/// 0 or less returns every row with the given isPercent.
		/// </summary>
		public DataTable LoadTax(int taxId, bool isPercent)
		{
			sql = "SELECT * FROM Tax WHERE isPercent = "+isPercent;
			if(taxId > 0) sql += " AND id="+taxId;
			
			return datasource.GetData(sql);
		}
		
		/// <summary>
		/// Filters on both flags and returns only description and rate, in that column order.
		/// </summary>
		public DataTable LoadTax(bool isActive, bool isPercent)
		{
			sql = "SELECT description, rate FROM Tax WHERE active ="+isActive+" AND isPercent = "+isPercent;
			return datasource.GetData(sql);
		}
				
		/// <summary>
		/// Expects column 0 to hold the tax id and column 1 the new active flag. Rows are updated
		/// one at a time and the loop stops at the first failed update, leaving earlier rows
		/// already changed.
		/// </summary>
		public bool ActivateTax(DataTable tax)
		{
			for(int i=0;i<tax.Rows.Count;i++)
			{
				sql = "UPDATE Tax Set Active = "+Convert.ToBoolean(tax.Rows[i][1])+" WHERE id = "+Convert.ToInt32(tax.Rows[i][0]);
				if(!datasource.ExecSQL(sql)) return false;
			}
			return true;
		}
	}	
	
/*		------------ Purchase Order------------	*/
	
	public class PurchaseOrder
	{
		private Datasource datasource;
		private string sql = string.Empty;
		/// <summary>
		/// Holds the id lookup from the last NewPO call; its row 0 is taken as the new order's id.
		/// </summary>
		DataTable orderIds = null;
		
		public PurchaseOrder(Datasource datasource) {this.datasource = datasource;}
		
		/// <summary>
		/// Inserts the order, then takes its id as the highest id for that vendor (ORDER BY id
		/// DESC, row 0) and inserts one PurchaseOrderItem per row of items under that id. Returns
		/// false if the order insert fails or no id row comes back.
		/// </summary>
		public bool NewPO(int empId, int vendorId, DateTime poDate, DataTable items)
		{
			bool check = false;			
			/* insert purchase order */
			sql = "INSERT INTO PurchaseOrder(empId, vendorId, poDate) VALUES("+empId+", "+vendorId+", '"+poDate.ToShortDateString()+"')"; 
			if(datasource.ExecSQL(sql)) {				
				sql = "SELECT id FROM PurchaseOrder WHERE vendorId="+vendorId+" ORDER BY id DESC";
				orderIds = datasource.GetData(sql);
				
				if(orderIds.Rows.Count>0)
				{ /* insert purchase order items */
					check = items.Rows.Count > 0;
					for(int i=0;i<items.Rows.Count;i++) {
						// In items, column 0 is the item id and column 2 is the quantity. check is true
						// only when every item insert succeeds, and stays false when items has no rows.
						sql = "INSERT INTO PurchaseOrderItem(poId, itemId, qty) VALUES("+Convert.ToInt32(orderIds.Rows[0][0])+", "+Convert.ToInt32(items.Rows[i][0])+", ?)";					
						check &= datasource.ExecSQL(sql, Convert.ToDouble(items.Rows[i][2]));
					}
				}
			}
			return check;
		}		
		
		/// <summary>
		/// delivered defaults to false in the schema, so new orders appear here until Delivered
		/// marks them.
		/// </summary>
		public DataTable GetUndelivered() {
			sql = "SELECT * FROM PurchaseOrder WHERE delivered= false";
			return datasource.GetData(sql);
		}
		
		/// <summary>
		/// Joins each order line to its Item and sorts by line id, so lines come back in insertion
		/// order.
		/// </summary>
		public DataTable GetPOItems(int poId) {
			sql = "SELECT Item.code, Item.name,PurchaseOrderItem.qty, PurchaseOrderItem.itemId, PurchaseOrderItem.poId FROM Item, PurchaseOrderItem WHERE PurchaseOrderItem.poId ="+poId+" AND PurchaseOrderItem.itemId=Item.id ORDER BY PurchaseOrderItem.id";
			return datasource.GetData(sql);
		}
		
		public bool Delivered(int poId)
		{
			sql = "UPDATE PurchaseOrder SET delivered= true WHERE id="+poId;
			return datasource.ExecSQL(sql);
		}
		
		public DataTable LoadPurchaseOrder(DateTime from, DateTime to)
		{
			// AND binds tighter than OR, so this reads "equal to from, or after from and before
			// the day after to", covering from through the whole of to. For March 1 to March 5 the
			// upper bound is March 6, so orders dated March 1 through March 5 match.
			sql = "SELECT id, vendorId FROM PurchaseOrder WHERE poDate= DateValue('"+from.ToShortDateString() +"') OR poDate > DateValue('"+ from.ToShortDateString()+"') AND poDate < DateValue('"+ to.AddDays(1).ToShortDateString()+"') ORDER BY id DESC";
			return datasource.GetData(sql);
		}
		
		public DataTable LoadPurchaseOrder(int poId)
		{
			sql = "SELECT empId, vendorId, poDate FROM PurchaseOrder WHERE id="+poId;
			return datasource.GetData(sql);
		}
		
		public DataTable LoadPurchaseOrderItems(int poId)
		{
			sql = "SELECT Item.code, Item.name, PurchaseOrderItem.qty FROM Item, PurchaseOrderItem WHERE PurchaseOrderItem.poId= "+poId+" AND Item.id = PurchaseOrderItem.itemId";
			return datasource.GetData(sql);
		}
	}
	
/*	------------------- Print Receipt -----------------	*/
	
	public class PrintReceipt
	{
		/// <summary>
		/// The fields hold the receipt passed to PrntReceipt plus drawing state; y is the vertical
		/// cursor that the header, item and footer steps advance in turn.
		/// </summary>
		Utility utility = new Utility();
		PrintDoc prntDocument = new PrintDoc();
		string[] header = null;
		string invoice = string.Empty;
		string date = string.Empty;
		DataTable item = new DataTable();
		double cash = 0.00;
		string[] footer = null;
		
		Brush brush = Brushes.Black;
		Rectangle[] r = null;
		StringFormat stringFormat = new StringFormat();
		Font font = new Font("Verdana",8);
		int y = 0;		
		int returnedInvoice = 0;
		
		public PrintReceipt ()
		{
		}
		
		/// <summary>
		/// Stores the receipt data and returns the same PrintDocument each time. The handler is
		/// removed before being added, so repeated calls leave exactly one PrintPage subscription.
		/// Drawing happens only when the caller prints the document.
		/// </summary>
		public PrintDoc PrntReceipt(string[] head, string invoice, string date, DataTable item, double cash, string[] foot, int returnedInvoice)
		{
			header = head;
			this.invoice = invoice;
			this.date = date;
			this.item = item;
			this.cash = cash;
			footer = foot;
			this.returnedInvoice = returnedInvoice;
			
			prntDocument.PrintPage -= new PrintPageEventHandler(prntDoc_PrintPage);
			prntDocument.PrintPage += new PrintPageEventHandler(prntDoc_PrintPage);
			return prntDocument;
		}
		
		private void prntDoc_PrintPage(object sender, PrintPageEventArgs e)
		{
           Draw(e.Graphics);
       	}
       
       private void Draw(Graphics printImage)
       {
       	// y restarts at 0 on each page event, so printing the same document again lays out from
       	// the top. The three steps must run in this order because each starts from the y the
       	// previous one left.
       	y = 0;
       	PrintHeader(ref printImage);
       	PrintItems(ref printImage);
       	PrintFooter(ref printImage);
       }
       
       /// <summary>
       /// Header lines are centred in 300-pixel-wide boxes from x 15, 15 pixels apart after a
       /// 30-pixel top margin; with two header lines they land at y 45 and 60.
       /// </summary>
       private void PrintHeader(ref Graphics printImage)
       {       	
       	int i;
       	r = new Rectangle[header.Length];
       	stringFormat.Alignment = StringAlignment.Center;
       	y+=30;
       	for(i=0;i<header.Length;i++)
       	{
       		y+=15;
       		r[i] = new Rectangle(15,y,300,17);
       		printImage.DrawString(header[i], font, brush, r[i], stringFormat);       		
       	}
       	
       	stringFormat.Alignment = StringAlignment.Near;
			
			y+=30;
			printImage.DrawString(date, font, brush, 15, y, stringFormat);
			y+=15;
       	printImage.DrawString("Sales Invoice Number: 2011-"+ invoice, font, brush, 15, y, stringFormat);
			// A positive returnedInvoice adds two lines naming the referenced invoice and moves y
			// down by 40.
			if(returnedInvoice > 0)
       	{
       		y+=20;
       		printImage.DrawString("Return / Exchange Transaction", font, brush, 15, y, stringFormat);
       		printImage.DrawString("Reference Invoice Number: 2011-"+returnedInvoice, font, brush, 15, y+15, stringFormat);
       		y+=20;
       	}
       }
       
       /// <summary>
       /// Each item row supplies column 0 (drawn at the left), column 1 (indented on the next
       /// line), column 2 (right-aligned amount) and column 3 (discount). The running total adds
       /// column 2 and subtracts a positive column 3.
       /// </summary>
       private void PrintItems(ref Graphics printImage)
       {
       	int i, j, k=0;
       	double beforeDiscount=0;
       	bool discountExist = false;
       	stringFormat.Alignment = StringAlignment.Near;
       	y += 20;
				r = new Rectangle[item.Rows.Count*4];
       	for(i=0;i<item.Rows.Count;i++)
       	{
       		// The inner loop draws the same row strings on each pass; only j==2 adds the amount
       		// and j==3 handles the discount, so each row enters the total once.
       		for(j=0;j<4;j++)
       		{
       			k = i*3+j;       			
       			r[k] = new Rectangle(15, y, 200, 15);       			
       			printImage.DrawString(Convert.ToString(item.Rows[i][0]), font, brush, r[k], stringFormat);
       			r[k] = new Rectangle(70, y+15,100,15);
       			printImage.DrawString(Convert.ToString(item.Rows[i][1]), font, brush, r[k], stringFormat);
       			
       			stringFormat.Alignment = StringAlignment.Far;
       			r[k] = new Rectangle(210, y+15, 80, 15);
       			printImage.DrawString(Convert.ToString(item.Rows[i][2]), font, brush, r[k], stringFormat);
       			stringFormat.Alignment = StringAlignment.Near;
       			r[k] = new Rectangle(140, y+30, 150, 15);
       			if(utility.ToDouble(item.Rows[i][3]) > 0 && j == 3)
       			{
       				discountExist = true;
       				stringFormat.Alignment = StringAlignment.Far; 
       				printImage.DrawString("Discount:        - "+Convert.ToString(item.Rows[i][3]), font, brush, r[k], stringFormat);
       				stringFormat.Alignment = StringAlignment.Near;
       				
       				// Example: an amount of 250 with a discount of 20 adds 230 to the total, and
       				// the row takes 50 pixels of height instead of 40 to fit the discount line.
       				beforeDiscount-=Convert.ToDouble(item.Rows[i][3]);
       			}
       			if(j==2)
       			{
       				beforeDiscount +=Convert.ToDouble(item.Rows[i][2]);
       			}
       		}
       				
       		if(discountExist)
       		{
       			y+=50;
       			discountExist = false;
       		}
       		else y+=40;
       	}
       	
       	y += 10;
       	r = new Rectangle[3];
       	stringFormat.Alignment = StringAlignment.Far;
       	for(i=0;i<3;i++)
       	{
       		r[i] = new Rectangle(210, i*15+y, 80, 15);
       		// The labels sit at fixed x positions so they end just left of the right-aligned value
       		// boxes that start at x 210.
       		if(i==0) printImage.DrawString("TOTAL:", font, brush, 167, i*15+y);
       		if(i==1) printImage.DrawString("CASH:", font, brush, 172, i*15+y);
       		if(i==2) printImage.DrawString("CHANGE:",font, brush, 155, i*15+y);
       	}
       	printImage.DrawString(utility.Comma(Convert.ToString(beforeDiscount)), font, brush, r[0], stringFormat);
       	printImage.DrawString(utility.Comma(Convert.ToString(cash)), font, brush, r[1], stringFormat);
       	// Change is cash minus the discounted total and is negative when cash is short.
       	double change = cash-beforeDiscount;
       	printImage.DrawString(utility.Comma(Convert.ToString(change)), font, brush, r[2], stringFormat);
       	
       	y +=20;
			//VAT
			double vSales = beforeDiscount/1.12;
			double vat = beforeDiscount - vSales;
			stringFormat.Alignment = StringAlignment.Near;
			printImage.DrawString("VATABLE SALES: "+utility.Comma(vSales.ToString()), font, brush, 15, y+40, stringFormat);
			printImage.DrawString("12% VAT: "+utility.Comma (vat.ToString()), font, brush, 15, y+60, stringFormat);
			printImage.DrawString("AMOUNT DUE: "+utility.Comma (beforeDiscount.ToString()), font, brush, 15, y+80, stringFormat);
			y+=80;
		}
       
       /// <summary>
       /// Footer lines are centred like the header but from x 5, starting 40 pixels below where the
       /// items left y.
       /// </summary>
       private void PrintFooter(ref Graphics printImage)
       {       	
       	stringFormat.Alignment = StringAlignment.Center;
       	r = new Rectangle[footer.Length];
       	y+=40;
       	for(int i=0;i<footer.Length;i++)
       	{
       		r[i] = new Rectangle(5,y,300,17);
       		printImage.DrawString(footer[i], font, brush, r[i], stringFormat);
       		y+=15;
       	}
       }
	}

/* ---------------------- Delivery ------------------------	*/
	
	public class Delivery
	{
		private Datasource datasource;
		private string sql = string.Empty;
		
		public Delivery(Datasource datasource)
		{
			this.datasource = datasource;
		}
		
		/// <summary>
		/// Inserts a Delivery dated today, looks up its id, then for each item records the
		/// delivered quantity and adds it to the item's quantity on hand. itemId and qty are read
		/// in parallel by index, so qty needs at least as many entries as itemId.
		/// </summary>
		public bool NewDelivery(int empId, int poId, int[] itemId, double[] qty)
		{
			bool check = false;
			sql = "INSERT INTO Delivery(empId, poId, dateDelivered) VALUES("+empId+", "+poId+", '"+DateTime.Now.ToShortDateString()+"')";			
			check = datasource.ExecSQL(sql);
			if(check)
			{
				// Takes the highest Delivery id for this order, which is the row just inserted as
				// long as no other delivery for the same order is written in between.
				int deliveryId = GetDeliveryId(poId);
				for(int i=0;i<itemId.Length;i++)
				{
					sql = "INSERT INTO DeliveryItem(deliveryId, itemId, qty) VALUES("+deliveryId+", "+itemId[i]+", ?)";
					check &= datasource.ExecSQL(sql, qty[i]);
					
					sql = "SELECT qoh FROM Item WHERE id="+itemId[i];
					// A missing item gives null and a failed read gives 0, and both convert to 0,
					// so qoh then becomes just the delivered quantity.
					double qoh = Convert.ToDouble(datasource.ExecScalar(sql));
					qoh += qty[i];
					
					// The new total is computed in code from the value just read and bound as a
					// parameter.
					sql = "UPDATE Item SET qoh=? WHERE id = "+itemId[i];
					check &= datasource.ExecSQL(sql, qoh);
				}
			}
			// The result is true only when every insert and update succeeded.
			return check;
		}
		
		private int GetDeliveryId(int poId)
		{
			sql = "SELECT id FROM Delivery WHERE poId="+poId+" ORDER BY id DESC";
			return Convert.ToInt32(datasource.ExecScalar(sql));
		}
		
		public DataTable LoadDelivery(DateTime from, DateTime to)
		{
			// Uses the same date window as LoadPurchaseOrder, here bracketed so the vendor and
			// order joins apply to the whole range test.
			sql = "SELECT Delivery.id, Delivery.poId, Vendor.name FROM Delivery, Vendor, PurchaseOrder WHERE (Delivery.dateDelivered= DateValue('"+ from.ToShortDateString() +"') OR Delivery.dateDelivered > DateValue('"+ from.ToShortDateString()+"') AND Delivery.dateDelivered < DateValue('"+ to.AddDays(1).ToShortDateString()+"')) AND PurchaseOrder.vendorId = Vendor.id AND PurchaseOrder.id = Delivery.poId ORDER BY Delivery.id DESC";
			return datasource.GetData(sql);
		}
		
		public DataTable LoadDelivery(int deliveryId)
		{
			// Joins the delivery to its order, the order's vendor and the employee who received
			// it, giving the vendor name, date and employee nickname.
			sql = "SELECT Vendor.name, Delivery.dateDelivered, Person.nickname FROM Delivery, PurchaseOrder, Vendor, Person WHERE Delivery.id="+deliveryId+" AND PurchaseOrder.id = Delivery.poId AND PurchaseOrder.vendorId = Vendor.id AND Delivery.empId = Person.id";
			return datasource.GetData(sql);
		}
		
		public DataTable LoadDeliveryItems(int deliveryId)
		{
			sql = "SELECT Item.code, Item.name, DeliveryItem.qty FROM Item, Delivery, DeliveryItem WHERE Delivery.id="+deliveryId+" AND DeliveryItem.itemId=Item.id AND DeliveryItem.deliveryId = Delivery.id";
			return datasource.GetData(sql);
		}
		
	}
	
/*	------------------------- Utility --------------------------	*/
	
	public class Utility
	{
		/// <summary>
		/// Trims and swaps each apostrophe for a backtick before text is stored; UiString does the
		/// reverse for display, so "O'Neil" is stored as "O`Neil".
		/// </summary>
		public string SqlString(string s)
		{
			s = s.Trim();
			s = s.Replace("'", "`");
			return s;
		}
		
		public string UiString(string s)
		{
			s = s.Replace("`", "'");
			return s;
		}
		
		/// <summary>
		/// Strips commas and spaces first so formatted amounts such as "1,234.50" parse; text that
		/// still fails to parse gives 0 instead of an exception.
		/// </summary>
		public double ToDouble(Object val)
		{
			string s = Uncomma(Convert.ToString(val));
			
			double d=0;
			try{
				d = Convert.ToDouble(s);
			}catch{}
			
			return d;
		}
		
		/// <summary>
		/// Rounds to two places, pads the fraction to two digits and groups the whole part in
		/// threes. Example "1234567.5": the parts are "1234567" and "5", padding makes "50", leng 7
		/// gives times 2, and commas go in at index 4 then 1, giving "1,234,567.50".
		/// </summary>
		public string Comma(string s)
		{
			double d = Convert.ToDouble(s);
			d= Math.Round(d,2);
			s = d.ToString();
			
			if(!s.Contains(".")) s+=".00";
			
			string[] ss = s.Split(".".ToCharArray());

			if(ss[1].Length==1) ss[1] = ss[1].PadRight(2,'0');
			
			if(ss[0].Length>3)
			{
				int leng = ss[0].Length;
				int times = leng/3;
				int insert =0;
				if(times>0) {
					for(int i=0;i<times;i++)
					{	
						// Inserting from the right keeps the earlier offsets valid. When the
						// length is a multiple of three, the last insert lands at index 0 and
						// leaves a leading comma, which the next step drops, so "123456" becomes
						// "123,456".
						insert =leng-(i*3+3);											
						ss[0] = ss[0].Insert(insert,",");
					}
				}
			}
			if(ss[0][0]==',') {
				ss[0] = ss[0].Remove(0,1);
			}
			
			if(ss[0].Length>1)
			{				
				// A minus sign counts as a digit when grouping, so "-123456" first becomes
				// "-,123,456" and the comma after the sign is removed here.
				if(ss[0][0]=='-' && ss[0][1]==',') ss[0]= ss[0].Remove(1,1);
			}
									
			return ss[0]+"."+ss[1];
		}
		
		/// <summary>
		/// Groups the whole part with comma-space separators and does no rounding. "1234567" has
		/// leftOver 1 and times 2, so ", " goes in at 1 and then 6, giving "1, 234, 567"; each
		/// insert adds two characters, so positions step by five.
		/// </summary>
		public string Comma2(string ss)
		{						
			string[] s = ss.Split(".".ToCharArray());
			ss =s[0];
			int leftOver = ss.Length%3;
			int times= ss.Length/3;

			if(times!=0) {
				for(int i=0;i<times;i++)
				{								
					ss = ss.Insert(leftOver+i*5, ", ");
				}
				// With leftOver 0 the first insert lands at index 0, and removing two characters
				// drops that leading ", ", so "123456" becomes "123, 456".
				if(leftOver==0) ss = ss.Remove(0,2);
			}
			if(ss.Length>2)
			{
				char[] c = ss.ToCharArray();
				if(c[0]=='-' && c[1]==',') ss = ss.Remove(1,2);
			}
			// A one-digit fraction gets a trailing 0 and a missing fraction becomes ".00"; longer
			// fractions are kept as given.
			if(s.Length>1)
			{
				if(s[1].Length>1) return ss+"."+s[1];
				else return ss+"."+s[1]+"0";
			}
			else return ss+".00";
		}
		
		/// <summary>
		/// Drops every comma and space, which undoes the separators added by both Comma and Comma2.
		/// </summary>
		public string Uncomma(string s)
		{
			char[] ss = s.ToCharArray();
			s = string.Empty;
			int i=0;
			while(i<ss.Length)
			{
				if (ss[i]==','||ss[i]==' ') {}
				else s+=ss[i];
				i++;
			}
			return s;
		}
	}
	
/*	-------------------- Person -------------------	*/
	
	public class Person
	{
		private Datasource datasource;
		private string sql = string.Empty;
		
		public Person(Datasource datasource)
		{
			this.datasource = datasource;
		}
		
		/// <summary>
		/// Returns the matching person's id, or 0 when no row matches or the query fails, since
		/// both results convert to 0.
		/// </summary>
		public int CheckCode(string code, int type)
		{
			sql = @" SELECT id FROM PERSON WHERE code=? AND type="+type;
			return Convert.ToInt32(datasource.ExecScalar(sql, code));
		}
		
		public bool NewPerson(int type, string code, string lastname, string firstname, string middlename, string nickname, DateTime birthdate, string address, string email, string telephone, string mobile)
		{			
			// type and birthdate are concatenated; the nine text fields bind to the "?" markers in
			// the same order as the arguments below.
			sql = "INSERT INTO Person(type, code, lastname, firstname, middlename, nickname, birthDate, address, email, telephone, mobile) VALUES("+type+", ?, ?, ?, ?, ?, '"+birthdate.ToShortDateString()+"', ?, ?, ?, ?)";			
			return datasource.ExecSQL(sql, code, lastname, firstname, middlename, nickname, address, email, telephone, mobile);
		}
		
		public DataTable GetPerson(int id)
		{
			sql = "SELECT * FROM Person WHERE id="+id;
			return datasource.GetData(sql);
		}
		
		/// <summary>
		/// An unknown id gives an empty string, and a failed query gives "0" because ExecScalar
		/// then returns 0.
		/// </summary>
		public string GetNickname(int id)
		{
			sql = "SELECT nickname FROM Person WHERE id="+id;
			return Convert.ToString(datasource.ExecScalar(sql));
		}
		
		public DataTable GetPerson(string code)
		{
			sql = "SELECT id, nickname FROM Person WHERE code=?";
			return datasource.GetData(sql, code);
		}
		
		public DataTable GetPersons(int type)
		{
			sql = "SELECT id, code, nickname FROM Person WHERE type="+type+" ORDER BY nickname";
			return datasource.GetData(sql);
		}
		
		public bool UpdatePerson(int id, string code, string lastname, string firstname, string middlename, string nickname, DateTime birthDate, string address, string email, string telephone, string mobile)
		{
			sql = "UPDATE Person SET code=?, lastname=?, firstname=?, middlename=?,nickname=?, birthDate='"+birthDate.ToShortDateString()+"', address=?, email=?, telephone=?, mobile=? WHERE id="+id;
			return datasource.ExecSQL(sql, code, lastname, firstname, middlename, nickname, address, email, telephone, mobile);
		}
		
		public DataTable LoggedIn()
		{
			// Returns open sessions (isLogin true) with the employee's code; the Timekeeping id in
			// column 0 is what Logout expects.
			sql = "SELECT Timekeeping.id, Timekeeping.employeeId, Timekeeping.login, Person.code FROM Person, Timekeeping WHERE Timekeeping.isLogin="+true+" AND Person.id=Timekeeping.employeeId";
			return datasource.GetData(sql);
		}
		
		public bool Login(int id, DateTime login, DateTime loginDate, DateTime logout, DateTime logoutDate)
		{
			// Opens a session row with the login time and date and isLogin true; the logout
			// arguments are not written here.
			sql = "INSERT INTO Timekeeping(employeeId, login, loginDate,isLogin) VALUES("+id+", '"+login.ToLongTimeString()+"', '"+loginDate.ToShortDateString()+"', true)";
			return datasource.ExecSQL(sql);
		}
		
		/// <summary>
		/// id is the Timekeeping row, not the employee. Both logout columns are taken from the
		/// logout argument, and clearing isLogin removes the row from LoggedIn.
		/// </summary>
		public bool Logout(int id, DateTime logout, DateTime logoutDate)
		{
			sql = "UPDATE Timekeeping SET logout='"+logout.ToLongTimeString()+"', logoutDate='"+logout.ToShortDateString()+"', isLogin= false WHERE id="+id;
			return datasource.ExecSQL(sql);
		}
		
		public DataTable LoadTimekeeping(int empId, DateTime from, DateTime to)
		{
			// Returns closed sessions for one employee with loginDate on or after from and
			// logoutDate before the day after to, oldest first.
			sql = "SELECT loginDate, login, logoutDate, logout FROM Timekeeping WHERE employeeId="+empId+" AND isLogin = false AND (loginDate > DateValue('"+from.ToShortDateString()+"') OR loginDate = DateValue('"+from.ToShortDateString()+"')) AND (logoutDate < DateValue('"+to.AddDays(1).ToShortDateString()+"')) ORDER BY loginDate";
			return datasource.GetData(sql);
		}
	}

/*	------------------ POS --------------------------	*/
	
	public class POS
	{
		private bool connected = false;
		private Datasource datasource;
		private string query = string.Empty;
		
		/// <summary>
		/// Creates the shared Datasource and copies its connection state once; later changes do not
		/// reach IsConnected.
		/// </summary>
		public POS(string conn)
		{			
			datasource = new Datasource(conn);	
			connected = datasource.IsConnected;
		}
		
		public bool IsConnected
		{
			get {return connected;}
		}
		
		public bool CreateDb(string dbName)
		{
			// The name goes into the statement text, so only names passing IsIdentifier are used;
			// any other name returns false without running anything.
			if(!IsIdentifier(dbName)) return false;
			query = "CREATE DATABASE "+dbName+";";
			return datasource.ExecSQL(query);
		}
		
		/// <summary>
		/// The result is that of the second statement only; the CREATE USER outcome is not checked.
		/// </summary>
		public bool CreateUser(string user)
		{
			if(!IsIdentifier(user)) return false;
			query = "CREATE USER "+user+" IDENTIFIED BY 'YOUR_DB_PASSWORD';";
			datasource.ExecSQL(query);
			query = "SELECT USER WHERE USER =?";
			return datasource.ExecSQL(query, user);
		}
		
		/// <summary>
		/// Each definition is sent as CREATE TABLE IF NOT EXISTS, so running this again leaves
		/// existing tables as they are, and true is returned whatever the individual results.
		/// </summary>
		public bool CreateTable()
		{
			string[] tables = {
				"Vendor(id SERIAL PRIMARY KEY, code VARCHAR(255), name VARCHAR(255), contactInfo VARCHAR(255))",
				"Item(id SERIAL PRIMARY KEY, vendorId INTEGER, code VARCHAR(255), name VARCHAR(255), qoh FLOAT DEFAULT 0)",
				"ItemValue(id SERIAL PRIMARY KEY, itemId INTEGER, purchase FLOAT, selling FLOAT, personId INTEGER, dateValued DATE, currentValue BOOLEAN)",
				"Discount(id SERIAL PRIMARY KEY, description VARCHAR(255), amount FLOAT)",
				"Transaction(id SERIAL PRIMARY KEY, empId INTEGER, customerId INTEGER, payment FLOAT, transactionDate TIMESTAMP, currentId INTEGER DEFAULT 0)",
				"TransactionItem(id SERIAL PRIMARY KEY, transactionId INTEGER, itemId INTEGER, price FLOAT, qty FLOAT, totalAmount FLOAT, discount FLOAT, netAmount FLOAT)",
				"Person(id SERIAL PRIMARY KEY, type INTEGER, code VARCHAR(255), lastname VARCHAR(255), firstname VARCHAR(255), middlename VARCHAR(255), nickname VARCHAR(255), birthDate DATE, address VARCHAR(255), email VARCHAR(255), telephone VARCHAR(255), mobile VARCHAR(255))",
				"ResetInventory(id SERIAL PRIMARY KEY, empId INTEGER, itemId INTEGER, prevQuantity FLOAT, currQuantity FLOAT, reason VARCHAR(255), dateChanged TIMESTAMP)",
				"Tax(id SERIAL PRIMARY KEY, description VARCHAR(255), rate FLOAT, isPercent BOOLEAN, active BOOLEAN DEFAULT false)",
				"PurchaseOrder(id SERIAL PRIMARY KEY, empId INTEGER, vendorId INTEGER, poDate DATE, delivered BOOLEAN DEFAULT false)",
				"PurchaseOrderItem(id SERIAL PRIMARY KEY, poId INTEGER, itemId INTEGER, qty FLOAT)",
				"Delivery(id SERIAL PRIMARY KEY, empId INTEGER, poId INTEGER, dateDelivered DATE)",
				"DeliveryItem(id SERIAL PRIMARY KEY, deliveryId INTEGER, itemId INTEGER, qty FLOAT)",
				"Timekeeping(id SERIAL PRIMARY KEY, employeeId INTEGER, login TIME, loginDate DATE, logout TIME, logoutDate DATE, isLogin BOOLEAN)"
			};
			foreach(string table in tables)
			{
				// The driver reports no rows for CREATE, so ExecSQL answers false even when it succeeds.
				query = "CREATE TABLE IF NOT EXISTS "+table;
				datasource.ExecSQL(query);
			}
			return true;
		}
		
		public bool CreateProcedure()
		{
			// The queries call Access's DateValue on 'MM/dd/yyyy' text; the server gets its own.
			query = "CREATE OR REPLACE FUNCTION DateValue(text) RETURNS DATE AS 'SELECT to_date($1, ''MM/DD/YYYY'')' LANGUAGE SQL IMMUTABLE";
			return datasource.ExecSQL(query);
		}
		
		/// <summary>
		/// Exposes the single Datasource so the table helpers can share this connection.
		/// </summary>
		public Datasource Datasource
		{
			get {return datasource;}
		}
		
		/// <summary>
		/// Accepts only non-empty names made of letters, digits and underscores;
		/// char.IsLetterOrDigit also accepts non-ASCII letters.
		/// </summary>
		private static bool IsIdentifier(string name)
		{
			if(string.IsNullOrEmpty(name)) return false;
			foreach(char c in name)
			{
				if(!char.IsLetterOrDigit(c) && c != '_') return false;
			}
			return true;
		}
	}
	
/*	------------------ Vendor --------------------	*/
	
	public class Vendor
	{
		private Datasource datasource;
		private string sql = string.Empty;
		
		public Vendor(ref Datasource datasource)
		{
			this.datasource = datasource;
		}
		
		//create new or update
		public bool NewVendor(string code, string name, string contactInfo, int id)
		{
			// An id of 0 inserts; any other value updates that row. The three text values bind to
			// the markers in the same order in both statements.
			if(id==0) sql = "INSERT INTO Vendor(code, name, contactInfo) VALUES(?,?,?)";
			else sql = "UPDATE Vendor SET Code=?, Name=?, ContactInfo=? WHERE id ="+id;
			return datasource.ExecSQL(sql, code, name, contactInfo);
		}
		
		//get list of vendors
		public DataTable GetVendors()
		{
			sql = "SELECT id, name  FROM Vendor ORDER BY name ASC";
			return datasource.GetData(sql);
		}
		
		//get vendor's information For editing and deleting
		public DataTable GetVendorInfo(int id)
		{
			sql = "SELECT * FROM Vendor WHERE id="+id;
			return datasource.GetData(sql);
		}
		
		public string GetVendorCode(int vendorId)
		{
			// Returns an empty string for an unknown vendor and "0" if the query fails.
			sql = "SELECT code FROM Vendor WHERE id="+vendorId;
			return Convert.ToString(datasource.ExecScalar(sql));
		}
		
		public string GetVendorName(int vendorId)
		{
			sql = "SELECT name FROM Vendor WHERE id="+vendorId;
			return Convert.ToString(datasource.ExecScalar(sql));
		}
	}
}
