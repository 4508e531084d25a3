/*
 * Checks how receipts and reports are drawn without a printer: each document is printed into a
 * bitmap through a PrintController that gives out a Graphics for that bitmap. Each expected text
 * is then drawn alone into a blank bitmap of the same size, at the rectangle, font, brush and
 * alignment the layout should use, and the pixels inside that rectangle are compared. The class is
 * not in the database collection; it uses Database only for its static Rows helper. The PrintDoc
 * alias keeps the framework's PrintDocument apart from POS.PrintDocument.
 */
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using POS;
using Xunit;
using PrintDoc = System.Drawing.Printing.PrintDocument;

public class PrintTests
{
	/// <summary>
	/// The expected text is drawn in this font, so the pixels match only if the document draws its
	/// body text in Verdana 8 as well.
	/// </summary>
	static readonly Font font = new Font("Verdana", 8);

	[Fact]
	public void ReceiptDrawsItsDiscountTotalAndChange()
	{
		// Receipt columns are name, quantity and price, amount and discount; the amounts add to
		// 450 and the discount is 1.5, so the total is 448.50 and cash of 500 leaves 51.50 change.
		DataTable items = Database.Rows(new object[] {"Soap", "2 x 50", 100, 0}, new object[] {"Rice", "1 x 350", 350, 1.5});
		PrintReceipt receipt = new PrintReceipt();
		// This first call has different header lines, invoice and cash; the page rendered below
		// must show only the second call's values.
		receipt.PrntReceipt(new[] {"Corner Store"}, "6", "12/13/2026", items, 400, new[] {"Thank you"}, 0);
		// Prepared again, the receipt is drawn once, with the last data.
		Bitmap page = Render(receipt.PrntReceipt(new[] {"Corner Store", "Main St."}, "7", "12/13/2026", items, 500, new[] {"Thank you"}, 0));
		AssertDrawn(page, "Discount:        - 1.5", font, Brushes.Black, new Rectangle(140, 195, 150, 15), StringAlignment.Far);
		AssertDrawn(page, "448.50", font, Brushes.Black, new Rectangle(210, 225, 80, 15), StringAlignment.Far);
		AssertDrawn(page, "51.50", font, Brushes.Black, new Rectangle(210, 255, 80, 15), StringAlignment.Far);
	}

	[Fact]
	public void ReturnLinesMoveTheReceiptDownOnEveryPrint()
	{
		DataTable items = Database.Rows(new object[] {"Soap", "1 x 50", 50, 0});
		// One line of 50 paid with 100 gives change of 50.00; the page is rendered twice to show
		// that the second print starts from the same positions and does not keep moving down.
		PrintDoc receipt = new PrintReceipt().PrntReceipt(new[] {"Corner Store", "Main St."}, "8", "12/13/2026", items, 100, new[] {"Thank you"}, 7);
		// The two return lines move the change 40 down, from 205 to 245, on the first print and the second.
		foreach(Bitmap page in new[] {Render(receipt), Render(receipt)})
			AssertDrawn(page, "50.00", font, Brushes.Black, new Rectangle(210, 245, 80, 15), StringAlignment.Far);
	}

	[Fact]
	public void ReportPageDrawsTitleRowsAndFooter()
	{
		string[] header = {"Sales Report", "All items", "From 12/01/2026", "To 12/13/2026", "Page 1", "Printed 12/13/2026"};
		string[] body = {"Code", "Name", "Qty", "A1", "Soap", "12"};
		POS.PrintDocument report = new POS.PrintDocument();
		// The last two arguments match the body: six strings laid out as three columns and two
		// rows, the column names and then one item.
		report.PrntDocument(header, body, new[] {"Total: 12"}, 3, 2);
		Bitmap page = Render(report.PrntDocument(header, body, new[] {"Total: 12"}, 3, 2));
		// The title is centred across nearly the full page width in blue Verdana 22, apart from
		// the body text's font.
		AssertDrawn(page, "Sales Report", new Font("Verdana", 22), Brushes.Blue, new Rectangle(1, 50, 847, 32), StringAlignment.Center);
		// The name column is left aligned from x 260, and the quantity column is right aligned to
		// end at x 840.
		AssertDrawn(page, "Soap", font, Brushes.Black, new Rectangle(260, 225, 370, 20), StringAlignment.Near);
		AssertDrawn(page, "12", font, Brushes.Black, new Rectangle(630, 225, 210, 20), StringAlignment.Far);
		AssertDrawn(page, "Total: 12", font, Brushes.Black, new Rectangle(50, 255, 300, 17), StringAlignment.Near);
	}

	/// <summary>
	/// Prints the document on the default printer into a bitmap.
	/// </summary>
	static Bitmap Render(PrintDoc document)
	{
		// 850 by 400 pixels holds every rectangle checked here; whatever a document draws outside
		// it is clipped and goes unchecked.
		Bitmap page = new Bitmap(850, 400);
		// With this controller, Print draws onto the bitmap instead of sending pages to a printer.
		document.PrintController = new MemoryController(page);
		document.Print();
		return page;
	}

	/// <summary>
	/// Draws the text where the page should have it and compares the inside of that rectangle.
	/// </summary>
	static void AssertDrawn(Bitmap page, string text, Font font, Brush brush, Rectangle rect, StringAlignment alignment)
	{
		using(Bitmap expected = new Bitmap(page.Width, page.Height))
		using(Graphics g = Graphics.FromImage(expected))
		{
			g.DrawString(text, font, brush, rect, new StringFormat {Alignment = alignment});
			// Pixels on the rectangle's border are skipped so that edge pixels at the limit of the
			// text box are not compared; any other drawing that falls inside the rectangle makes
			// the comparison fail.
			for(int x = rect.Left + 1; x < rect.Right - 1; x++)
				for(int y = rect.Top + 1; y < rect.Bottom - 1; y++)
					Assert.True(expected.GetPixel(x, y).ToArgb() == page.GetPixel(x, y).ToArgb(), text + " differs at " + x + "," + y);
		}
	}

	class MemoryController : PrintController
	{
		readonly Bitmap page;
		public MemoryController(Bitmap page) { this.page = page; }
		/// <summary>
		/// Each page gets a Graphics on the same bitmap, so a document with more pages draws them
		/// over one another.
		/// </summary>
		public override Graphics OnStartPage(PrintDoc document, PrintPageEventArgs e) { return Graphics.FromImage(page); }
	}
}
