/*
 * Exercises Datasource through the shared database fixture: opening a connection, running SQL
 * whose ? placeholders take the extra arguments in order, reading back scalars and tables,
 * closing, and answering errors with false, an empty table or zero. It also covers building a new
 * database, its tables and functions, and refusing bad database or user names. CloseMessageBoxes
 * closes each message box a call opens and counts it in Shown, so a test can assert how many error
 * boxes appeared.
 */
using System;
using POS;
using Xunit;

/// <summary>
/// The "database" collection gives every class in it one Database instance, and xUnit runs a
/// collection's tests one at a time, which the MAX(id) lookups right after each insert rely on.
/// </summary>
[Collection("database"), CloseMessageBoxes]
public class DatasourceTests
{
	readonly Database db;

	public DatasourceTests(Database db)
	{
		this.db = db;
	}

	[Fact]
	public void OpensTheDatabaseAndRunsPlainAndParameterisedSql()
	{
		// A POS of its own, so the CloseDatabase call at the end of this test is made on this
		// instance's Datasource and not on the fixture's.
		POS.POS pos = new POS.POS("pos.mdb");
		Assert.True(pos.IsConnected);
		Datasource data = pos.Datasource;
		// The single ? takes "Opened"; the id read back from MAX(id) then goes into the UPDATE as
		// concatenated text instead of a parameter.
		Assert.True(data.ExecSQL("INSERT INTO Discount(description, amount) VALUES(?, 2.5)", "Opened"));
		int id = Convert.ToInt32(data.ExecScalar("SELECT MAX(id) FROM Discount"));
		Assert.True(data.ExecSQL("UPDATE Discount SET amount = 3 WHERE id = " + id));

		Assert.Equal(3.0, data.ExecScalar("SELECT amount FROM Discount WHERE id = ?", id));
		Assert.Equal("Opened", data.GetData("SELECT description FROM Discount WHERE id = " + id).Rows[0][0]);
		Assert.Equal(3.0, data.GetData("SELECT amount FROM Discount WHERE id = ? AND description = ?", id, "Opened").Rows[0][0]);
		data.CloseDatabase();
		// Once the connection is closed, a call is expected to throw InvalidOperationException
		// instead of showing a box and answering 0 the way the failing statements in the next test
		// do.
		Assert.Throws<InvalidOperationException>(() => data.ExecScalar("SELECT 1"));
	}

	[Fact]
	public void NoRowOrAnErrorAnswersFalseEmptyOrZero()
	{
		Datasource data = db.Pos.Datasource;
		// An UPDATE that matches no row answers false without any box, so Shown is still 0; each
		// of the three statements on a missing table then shows one box, which makes 3.
		Assert.False(data.ExecSQL("UPDATE Discount SET amount = 1 WHERE id = ?", -1));
		Assert.Equal(0, CloseMessageBoxes.Shown);
		Assert.False(data.ExecSQL("UPDATE NoSuchTable SET amount = 1"));
		Assert.Equal(0, data.GetData("SELECT * FROM NoSuchTable").Rows.Count);
		Assert.Equal(0, data.ExecScalar("SELECT * FROM NoSuchTable"));
		Assert.Equal(3, CloseMessageBoxes.Shown);
	}

	[Fact]
	public void SetsUpANewDatabase()
	{
		Datasource data = db.Pos.Datasource;
		// Removes what a previous run built so that the three setup calls must create it again;
		// these results are ignored because the objects may not exist.
		data.ExecSQL("DROP DATABASE IF EXISTS pos_created");
		data.ExecSQL("DROP TABLE DeliveryItem");
		data.ExecSQL("DROP FUNCTION DateValue");

		db.Pos.CreateDb("pos_created");
		Assert.True(db.Pos.CreateTable());
		db.Pos.CreateProcedure();
		Assert.Single(data.GetData("SELECT 1 FROM pg_database WHERE datname = ?", "pos_created").Rows);
		Assert.Equal(14L, data.ExecScalar("SELECT COUNT(*) FROM information_schema.tables WHERE table_schema = 'public'"));
		// The DateValue function made by CreateProcedure is expected to read its text month first.
		Assert.Equal(new DateTime(2026, 2, 3), data.ExecScalar("SELECT DateValue('02/03/2026')"));
		Assert.Equal(0, CloseMessageBoxes.Shown);
	}

	[Fact]
	public void CreateDbAndCreateUserRefuseBadNamesAndShowNoPassword()
	{
		// A name holding a semicolon or a quote is expected to be refused before anything reaches
		// the server, so no box is shown.
		Assert.False(db.Pos.CreateDb("pos; DROP DATABASE pos"));
		Assert.False(db.Pos.CreateUser("clerk'"));
		Assert.Equal(0, CloseMessageBoxes.Shown);
		// The server refuses this statement; its error is the only box, the statement is never shown.
		Assert.False(db.Pos.CreateUser("clerk"));
		Assert.Equal(1, CloseMessageBoxes.Shown);
	}
}
