/*
 * Draws one fixed-layout report page: a centered title and subtitle, four detail lines, a grid of
 * body cells and one footer line. PrntDocument stores the arrays and returns the wrapped print
 * document. That document's PrintPage handler calls Draw, which runs PrintHeader, PrintBody and
 * PrintFooter in that order. These steps share y as a running vertical position, and they share
 * sf, whose alignment each step sets before drawing.
 */
namespace POS {
	using System.Drawing;
	using System.Drawing.Printing;
	using PrintDoc = System.Drawing.Printing.PrintDocument;

	public class PrintDocument {
		private Utility utility = new Utility();
		private PrintDoc prntDoc = new PrintDoc();
		private string[] header = null;
		private string[] body = null;
		private string[] footer = null;
		private int columns = 0;
		private Brush brush = Brushes.Black;
		private Font font = new Font("Verdana", 8);
		private Font titleFont = new Font("Verdana", 22);
		private Font subtitleFont = new Font("Verdana", 12);
		private StringFormat sf = new StringFormat();
		private int y= 0;
		private int report = 0;

		/// <summary>
		/// Every call replaces the data that the document's one PrintPage handler draws. header
		/// needs six entries and footer one.
		/// </summary>
		public PrintDoc PrntDocument(string[] header, string[] body, string[] footer, int columns, int report) {
			this.header = header;
			this.columns = columns;
			this.body = body;
			this.footer = footer;
			this.report = report;
			// Removing the handler before adding it keeps a single subscription, however often
			// this is called.
			prntDoc.PrintPage -= new PrintPageEventHandler(prntDoc_PrintPage);
			prntDoc.PrintPage += new PrintPageEventHandler(prntDoc_PrintPage);
			return prntDoc;
		}
		private void prntDoc_PrintPage(object sender, PrintPageEventArgs e) {
			Draw(e.Graphics);
		}
		private void Draw(Graphics g) {
			// y is a field, so without this reset a later print would start where the previous
			// page ended.
			y = 0;
			PrintHeader(ref g);
			PrintBody(ref g);
			PrintFooter(ref g);
		}
		private void PrintHeader(ref Graphics g) {
			sf.Alignment = StringAlignment.Center;
			y = y + 50;
			Rectangle rect = new Rectangle(1, y, 847, 32);
			g.DrawString(header[0], titleFont, Brushes.Blue, rect, sf);
			rect = new Rectangle(1, y +35, 847, 20);
			g.DrawString(header[1], subtitleFont, brush, rect, sf);
			
			y = y + 115;
			sf.Alignment = StringAlignment.Near;
			rect = new Rectangle(50, y, 310, 17);
			g.DrawString(header[2], font, brush, rect, sf);
			rect = new Rectangle(50, y + 17, 310, 17);
			g.DrawString(header[3], font, brush, rect, sf);
			
			// header[5] is drawn on the upper line and header[4] below it, both right-aligned.
			sf.Alignment = StringAlignment.Far;
			rect = new Rectangle(520, y + 17, 310, 17);
			g.DrawString(header[4], font, brush, rect, sf);
			rect = new Rectangle(520, y, 310, 17);
			g.DrawString(header[5], font, brush, rect, sf);
		}
		private void PrintBody(ref Graphics g){
			int[] width = null;
			// Each width set sums to 790, so the grid runs from x 50 to 840; columns must not
			// exceed the length of the chosen set.
			switch(report) {
				case 0:
					width = new int[]{220, 115, 220, 115, 120};//790
					break;
				case 1:
					width = new int[]{110,220, 110, 80, 110, 80, 80};//790
					break;
				case 2:
					width = new int[]{210,370, 210};//790
					break;
				case 5: width = new int[]{270,140,140, 120, 120};//790
					break;
			}
			y = y + 40;
			int x = 50;
			int k = 0;
			Rectangle rect = new Rectangle();
			// Integer division drops trailing cells that do not fill a whole row; 15 cells in 5
			// columns give 3 rows, and row 0 is the boxed, centered heading row.
			for(int i=0;i<(body.Length/columns);i++) {
				for(int j=0;j<columns;j++) {
					rect = new Rectangle(x, y + (i*20), width[j], 20);
					if(i==0) {
						sf.Alignment = StringAlignment.Center;
						g.DrawRectangle(Pens.Gray, rect);
						g.DrawString(body[k], font, brush, rect, sf);
					}
					else {
						sf.Alignment = StringAlignment.Far;
						if( j==1 & i>0 & report == 2) sf.Alignment = StringAlignment.Near;
						if( j==1 & i>0 & report == 1) sf.Alignment = StringAlignment.Near;
						g.DrawString(body[k], font, brush, rect, sf);
					}
					k++;
					x = x + width[j];
				} 
				x = 50;
			} 
		}
		private void PrintFooter(ref Graphics g){
			// After the header y is 165 and the body adds 40, so with 3 rows the footer sits at
			// 205 + 60 + 10 = 275.
			y = y + ((body.Length/columns)*20) + 10;
			sf.Alignment = StringAlignment.Near;
			Rectangle rect = new Rectangle(50, y, 300, 17);
			g.DrawString(footer[0], font, brush, rect, sf);
		}
	}
}
