/*
 * Records a sale as a Transaction row plus one TransactionItem row per line, and reads these back
 * for invoices and date-range reports. A transaction's currentId links it forward. When
 * NewTransaction is given an earlier invoiceId, it writes the new id into that earlier row, and
 * the queries filter on currentId to tell linked transactions from unlinked ones.
 */
namespace POS{
    using System;
    using System.Data;

    public class Transaction{
        private Datasource datasource;
		private string sql = string.Empty;

		public Transaction(Datasource datasource) {
			this.datasource = datasource;
		}
		public bool NewTransaction(int empId, int custId, double payment, DateTime transactionDate, DataTable item, int invoiceId) {
			bool status = true;
			sql = "INSERT INTO Transaction(empId, customerId, payment, transactionDate) VALUES("
					+ empId +","+ custId +", ?,'"+ transactionDate +"')";
			if(datasource.ExecSQL(sql, payment)) {
				// The highest id is taken to be the row just inserted.
				sql = "SELECT id FROM Transaction ORDER BY id DESC";
				int transactionId = Convert.ToInt32(datasource.ExecScalar(sql));
				if(item.Rows.Count > 0) {
					for(int i=0;i<item.Rows.Count;i++) {
						// Each item row is read as item id in column 0, then price, qty, total,
						// discount and net in columns 1 to 5, sent in that order.
						sql = "INSERT INTO TransactionItem(transactionId, itemId, price, qty, totalAmount, discount, netAmount) VALUES("+ 
							transactionId +","+ Convert.ToInt32(item.Rows[i][0]) +", ?, ?, ?, ?, ?)";
						// Every line is written; one failed line makes the result false and skips
						// the invoice link.
						status &= datasource.ExecSQL(sql, Convert.ToDouble(item.Rows[i][1]), Convert.ToDouble(item.Rows[i][2]), 
							Convert.ToDouble(item.Rows[i][3]), Convert.ToDouble(item.Rows[i][4]), Convert.ToDouble(item.Rows[i][5]));
					}
				}
				if(status & invoiceId > 0) {
					// Links the earlier invoice forward; a new transaction 42 for invoice 17
					// writes currentId 42 on row 17.
					sql = "UPDATE Transaction SET currentId ="+ transactionId + " WHERE id =" + invoiceId;
					status = datasource.ExecSQL(sql);
				}
			}
			return status;
		}
		/// <summary>
		/// Selects lines for one employee, or for one customer when isCustomer is set, in the usual
		/// from-to window, covering transaction currentId itself and any transaction linked to it;
		/// with 0, the second test matches every unlinked transaction.
		/// </summary>
		public DataTable LoadTransaction(int personId, DateTime from, DateTime to, bool isCustomer, int currentId) {
			string who = "Transaction.empId = " + personId;
			if(isCustomer) who = "Transaction.customerId = " + personId;
			sql = "SELECT Transaction.id, TransactionItem.itemId, TransactionItem.price, TransactionItem.qty, TransactionItem.totalAmount, TransactionItem.discount, TransactionItem.netAmount FROM Transaction, TransactionItem WHERE "+ who;
			sql = sql + " AND (Transaction.id =" + currentId + " OR Transaction.currentId =" + currentId + ")";
			sql = sql +" AND (Transaction.transactionDate = DateValue('" +
				from.ToShortDateString() +"') OR Transaction.transactionDate > DateValue('" +
				from.ToShortDateString()+ "') AND Transaction.transactionDate < DateValue('" + 
				to.AddDays(1).ToShortDateString() +"')) AND Transaction.id = TransactionItem.transactionId ORDER BY TransactionItem.id DESC";
			return datasource.GetData(sql);
		}
		/// <summary>
		/// Only reads: the highest id plus one, e.g. 41 gives 42, is a prediction, and nothing is
		/// inserted.
		/// </summary>
		public int NewInvoice() {
			sql = "SELECT id FROM Transaction ORDER BY id DESC";
			return(Convert.ToInt32(datasource.ExecScalar(sql)) + 1);
		}
		public DataTable LoadInvoiceItems(int invoiceId) {
			sql = "SELECT Item.id, TransactionItem.price, TransactionItem.qty, TransactionItem.totalAmount, "+
				"TransactionItem.discount, TransactionItem.netAmount, Transaction.currentId FROM Item, TransactionItem, Transaction WHERE TransactionItem.transactionId="+(invoiceId) +" "+ 
				"AND Item.id = TransactionItem.itemId AND Transaction.id = "+ invoiceId +"  ORDER BY TransactionItem.id DESC";
			return datasource.GetData(sql);
		}
		/// <summary>
		/// Returns transactions already linked forward (currentId above 0) within the window,
		/// joined to the customer's nickname and id.
		/// </summary>
		public DataTable LoadReturnedTransaction(DateTime from, DateTime to) {
			sql = "SELECT Transaction.id, Person.nickname, Person.id, Transaction.currentId FROM Transaction, Person WHERE  Transaction.currentId > 0 " +
					"AND (Transaction.transactionDate = DateValue('" + from.ToShortDateString() +"') OR Transaction.transactionDate > DateValue('" + from.ToShortDateString() +"')) AND " +
					" Transaction.transactionDate < DateValue('" + to.AddDays(1).ToShortDateString() +"') AND Person.id = Transaction.customerId ORDER BY Transaction.id DESC";
			return datasource.GetData(sql);
		}
		public int LastTransactionId() {
			sql = "SELECT id FROM Transaction ORDER BY id DESC";
			return Convert.ToInt32(datasource.ExecScalar(sql));
		}
    }
}
