/*
 * Builds the SQL for items, their price history, discounts and inventory counts, and runs each
 * statement through the shared Datasource with ExecSQL, GetData or ExecScalar. Numeric ids are
 * concatenated into the SQL text and strings pass through Quote. Prices and quantities are sent as
 * positional ? parameters in the order they appear. Every call overwrites the sql field, so it
 * only holds the statement most recently built.
 */
namespace POS{
    using System;
    using System.Data;

    public class Item{
        private Datasource datasource;
		/// <summary>
		/// Scratch space shared by every method; a call that runs several statements, such as
		/// UpdateQuantity calling QuantityOnHand, overwrites it between steps.
		/// </summary>
		private string sql = string.Empty;
		public Item(Datasource datasource) {
			this.datasource = datasource;
		}
		/// <summary>
		/// Doubles each single quote so the value stays inside its SQL literal, e.g. O'Neil becomes
		/// O''Neil; null stays null, which C# concatenates as nothing, giving ''.
		/// </summary>
		private static string Quote(string value) {
			return value == null ? null : value.Replace("'", "''");
		}
		public bool NewItem(int vendorId, string code, string name) {
			sql = "INSERT INTO Item(vendorId, code, name) VALUES("+ vendorId + ",'"+ Quote(code) +"','"+ Quote(name) +"')";
			return datasource.ExecSQL(sql);
		}
		public bool UpdateItem(int id, string code, string name) {
			sql = "UPDATE Item SET code='" + Quote(code) + "',name='" + Quote(name) + "' WHERE id=" + id;
			return datasource.ExecSQL(sql);
		}
		/// <summary>
		/// With update set, the item's ItemValue rows are first marked not current, and the new row
		/// is inserted only if that step succeeded.
		/// </summary>
		public bool ItemValue(int itemId, double purchase, double selling, int empId, bool update) {
			bool status = true;
			if(update) {
				sql = " UPDATE ItemValue SET currentValue=false WHERE itemId=" + itemId;
				status = datasource.ExecSQL(sql);
			}
			if(status) {
				// Purchase and selling are the two ? parameters, in that order; the date is
				// today's short date string and true is concatenated as its string form.
				sql = "INSERT INTO ItemValue(itemId, purchase, selling, personId, dateValued, currentValue) VALUES("
						+ itemId +", ?, ?, "+ empId +",'"+ DateTime.Now.ToShortDateString() + "', "+ true +")";
				status = datasource.ExecSQL(sql, purchase, selling);
			}
			return status;
		}
		public DataTable GetItems(int vendorId) {
			sql = "SELECT id, code, name FROM Item WHERE vendorId=" + vendorId + " ORDER BY name";
			return datasource.GetData(sql);
		}
		public DataTable GetItem(int itemId) {
			sql = "SELECT * FROM Item WHERE id=" + itemId;
			return datasource.GetData(sql);
		}
		public DataTable GetItemValue(int itemId) {
			sql = "SELECT * FROM ItemValue WHERE itemId= " + itemId + " AND currentValue=true";
			return datasource.GetData(sql);
		}
		public string GetItemName(int itemId) {
			sql = "SELECT name FROM Item WHERE id=" + itemId;
			return Convert.ToString(datasource.ExecScalar(sql));
		}
		public double QuantityOnHand(int itemId) {
			sql = "SELECT qoh FROM Item WHERE id=" + itemId;
			return Convert.ToDouble(datasource.ExecScalar(sql));
		}
		public DataTable GetItems() {
			// The inner join leaves out any item that has no current ItemValue row.
			sql = "SELECT Item.id, Item.code, Item.name, ItemValue.selling FROM Item, ItemValue WHERE ItemValue.itemId= Item.id AND ItemValue.currentValue=true ORDER BY Item.name";
			return datasource.GetData(sql);
		}
		public string GetVendor(int itemId) {
			sql = "SELECT Vendor.name FROM Item, Vendor WHERE Item.id=" + itemId + " AND Item.vendorId =Vendor.id"; 
			return Convert.ToString(datasource.ExecScalar(sql));
		}
		public DataTable GetItemData(int itemId) {
			sql = "SELECT Item.code, Item.name, ItemValue.selling FROM Item, ItemValue WHERE Item.id=" + itemId + " AND Item.id= ItemValue.itemId AND ItemValue.currentValue=true";
			return datasource.GetData(sql);
		}
		public bool NewDiscount(double amount, string description) {
			sql = "INSERT INTO Discount(Description, Amount) VALUES('" + Quote(description) + "', ?)";
			return datasource.ExecSQL(sql, amount);
		}
		public DataTable GetDiscount(int discountId) {
			sql = "SELECT * FROM Discount WHERE id=" + discountId;
			return datasource.GetData(sql);
		}
		public DataTable GetDiscounts() {
			sql = "SELECT * FROM Discount ORDER BY Description";
			return datasource.GetData(sql);
		}
		/// <summary>
		/// AND binds tighter than OR, so a row matches when it is dated exactly on from, or after
		/// from and before the day after to; for 1 to 5 March, anything on 5 March counts. Only
		/// transactions whose currentId is still 0, meaning no later transaction has linked to them
		/// through NewTransaction, are returned.
		/// </summary>
		public DataTable LoadTransactionItem(int itemId, DateTime from, DateTime to) {
			sql = "SELECT Transaction.transactionDate, TransactionItem.price, TransactionItem.qty, Person.code FROM Transaction,  TransactionItem, Person WHERE TransactionItem.itemId ="+ itemId 
				+" AND Transaction.id = TransactionItem.transactionId AND Transaction.empId = Person.id AND (Transaction.transactionDate = DateValue('" +
				from.ToShortDateString() +"') OR Transaction.transactionDate > DateValue('" +
				from.ToShortDateString()+ "') AND Transaction.transactionDate < DateValue('" + 
				to.AddDays(1).ToShortDateString() +"')) AND Transaction.currentId =0 ORDER BY Transaction.transactionDate";
			return datasource.GetData(sql);
		}
		/// <summary>
		/// Takes each line's qty of the transaction off its item's qoh, then adds back each
		/// returnedItem row, read as item id in column 0 and quantity in column 1; qoh 10 with a
		/// line of 3 writes 7, and a return of 2 then writes 9. Returns false at the first failed
		/// write.
		/// </summary>
		public bool UpdateQuantity(int transactionId, DataTable returnedItem) {
			bool status = true;
			sql = "SELECT itemId, qty FROM TransactionItem WHERE transactionId = " + transactionId;
			DataTable table = datasource.GetData(sql);
			double qty = 0;
			for(int i=0;i<table.Rows.Count;i++) {
				qty = QuantityOnHand(Convert.ToInt32(table.Rows[i][0]));
				qty = qty - Convert.ToDouble(table.Rows[i][1]);
				sql = "UPDATE Item SET qoh = ? WHERE id ="+ Convert.ToInt32(table.Rows[i][0]);
				status = datasource.ExecSQL(sql, qty);
				if(!status) return false;
			}
			if(returnedItem.Rows.Count > 0) {
				for(int i=0;i<returnedItem.Rows.Count;i++) {
					sql = "SELECT qoh FROM Item WHERE id = " + Convert.ToInt32(returnedItem.Rows[i][0]);
					qty = Convert.ToDouble(datasource.ExecScalar(sql));
					qty = qty + Convert.ToDouble(returnedItem.Rows[i][1]);
					sql = "UPDATE Item SET qoh = ? WHERE id = "+ Convert.ToInt32(returnedItem.Rows[i][0]);
					status = datasource.ExecSQL(sql, qty);
					if(!status) return false;
				}
			}
			return status;
		}
		/// <summary>
		/// The audit row, with prev and curr as its parameters and a full timestamp, is written
		/// first; qoh is set to curr only after that insert succeeds.
		/// </summary>
		public bool SetQuantity(int empId, int itemId, double prev, double curr, string reason) {
			sql = "INSERT INTO ResetInventory(empId, itemId, prevQuantity, currQuantity, reason, dateChanged) VALUES(" + 
				empId + ", "+ itemId +", ?, ?, '"+ Quote(reason) + "', '" + DateTime.Now.ToString() + "')";
			if(datasource.ExecSQL(sql, prev, curr)) {
				sql = "UPDATE Item SET qoh = ? WHERE id = "+ itemId;
				return datasource.ExecSQL(sql, curr);
			}
			else return false;
		}
		/// <summary>
		/// Uses the same window as LoadTransactionItem: from the start of from up to, but not
		/// including, the day after to.
		/// </summary>
		public DataTable LoadResets(DateTime from, DateTime to) {
			sql = "SELECT Item.code, Item.name, ResetInventory.id FROM Item, ResetInventory WHERE Item.id = ResetInventory.itemId AND (dateChanged = DateValue('" +
				from.ToShortDateString() +"') OR dateChanged > DateValue('" + from.ToShortDateString() +"')) AND dateChanged < DateValue('" +
				to.AddDays(1).ToShortDateString() +"')";
			return datasource.GetData(sql);
		}
		public DataTable LoadResetItem(int resetId) {
			sql = "SELECT ResetInventory.dateChanged, Person.lastname, Person.firstname, Item.code, Item.name, ResetInventory.prevQuantity, ResetInventory.currQuantity, " +
				"ResetInventory.reason FROM Person, Item, ResetInventory WHERE Person.id = ResetInventory.empId AND Item.id = ResetInventory.itemId AND ResetInventory.id = "+ resetId;
			return datasource.GetData(sql);
		}
    }
}
