using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using POS;
using Xunit;
using Xunit.Sdk;

/// <summary>
/// One database for the tests, opened and set up the way a caller does it.
/// </summary>
public class Database
{
	public readonly POS.POS Pos;

	public Database()
	{
		CloseMessageBoxes closer = new CloseMessageBoxes();
		closer.Before(null);
		Pos = new POS.POS("pos.mdb");
		Pos.CreateTable();
		Pos.CreateProcedure();
		closer.After(null);
	}

	public int LastId(string table)
	{
		return Convert.ToInt32(Pos.Datasource.ExecScalar("SELECT MAX(id) FROM " + table));
	}

	public int NewVendor(string name)
	{
		Datasource data = Pos.Datasource;
		new Vendor(ref data).NewVendor(name.Substring(0, 3), name, "", 0);
		return LastId("Vendor");
	}

	public int NewItem(int vendorId, string name)
	{
		new Item(Pos.Datasource).NewItem(vendorId, name.Substring(0, 3), name);
		return LastId("Item");
	}

	public int NewPerson(int type, string code)
	{
		new Person(Pos.Datasource).NewPerson(type, code, "Reyes", "Jo", "", code, DateTime.Today, "", "", "", "");
		return LastId("Person");
	}

	public static List<object> Column(DataTable table, int column)
	{
		return table.Rows.Cast<DataRow>().Select(row => row[column]).ToList();
	}

	public static DataTable Rows(params object[][] rows)
	{
		DataTable table = new DataTable();
		for(int i = 0; i < rows[0].Length; i++) table.Columns.Add();
		foreach(object[] row in rows) table.Rows.Add(row);
		return table;
	}
}

[CollectionDefinition("database")]
public class DatabaseCollection : ICollectionFixture<Database> {}

/// <summary>
/// Closes every message box that a test's call opens, so that none waits for a person, and
/// counts them in Shown.
/// </summary>
public class CloseMessageBoxes : BeforeAfterTestAttribute
{
	[ThreadStatic] public static int Shown;
	[ThreadStatic] static Timer timer;

	public override void Before(MethodInfo test)
	{
		Shown = 0;
		timer = new Timer { Interval = 200 };
		timer.Tick += delegate {
			foreach(Form form in Application.OpenForms.Cast<Form>().ToList()) { form.Close(); Shown++; }
		};
		timer.Start();
	}

	public override void After(MethodInfo test)
	{
		timer.Dispose();
	}
}

/// <summary>
/// Runs a test where numbers are written with a decimal comma, as regional settings may have
/// them, while dates stay month first.
/// </summary>
public class CommaDecimals : BeforeAfterTestAttribute
{
	[ThreadStatic] static CultureInfo culture;

	public override void Before(MethodInfo test)
	{
		culture = CultureInfo.CurrentCulture;
		CultureInfo comma = new CultureInfo("en-US");
		comma.NumberFormat.NumberDecimalSeparator = ",";
		comma.NumberFormat.NumberGroupSeparator = ".";
		CultureInfo.CurrentCulture = comma;
	}

	public override void After(MethodInfo test)
	{
		CultureInfo.CurrentCulture = culture;
	}
}
