/*
 * Unit tests that need no database: GetNumber's parsing, the query builders' quoting and number
 * checks, and the fixed widths of printed lines. The assembly attribute also turns off parallel
 * runs, which the database tests depend on.
 */
using System;
using System.Linq;
using IServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IServer.Tests
{
	public class RulesTests
	{
		[Fact]
		public void GetNumberTakesTheLeadingDigits()
		{
			clsGlobal global = new clsGlobal();
			Assert.Equal(12, global.GetNumber("12print"));
			// Blank text yields 0.
			Assert.Equal(0, global.GetNumber(" "));
			// Text that does not start with digits throws.
			Assert.Throws<FormatException>(() => global.GetNumber("print12"));
		}

		[Fact]
		public void QueryBuildersCheckTheirValues()
		{
			clsData data = new clsData();
			Assert.Contains("'O''Brien'", data.ClientInsert("1", "O'Brien", "", "", "", "", "", "", "", ""));
			// Minutes and invoice must both be numbers: text such as "12a" is rejected before any
			// SQL is built.
			Assert.Throws<FormatException>(() => data.InvoiceUpdate("12a", "5", "PC1"));
			Assert.Throws<FormatException>(() => data.InvoiceUpdate("10", "12a", "PC1"));
			Assert.Contains(",1,2.50,0,'PC1')", data.InvoiceNew("PC1", "5", "2.50"));
		}

		[Fact]
		public void ReceiptAndReportLinesKeepTheirWidth()
		{
			clsPrint print = new clsPrint();
			string receipt = print.Header() + print.Head() + print.Footer();
			string report = print.ReportHeader() + print.ReportHead() + print.ReportHeadUse() + print.ReportHeadMembers() + print.ReportFooter();
			Assert.All(receipt.Split("\r\n"), line => Assert.InRange(line.Length, 0, 36));
			Assert.All(report.Split("\r\n"), line => Assert.InRange(line.Length, 0, 103));
			// No receipt line is wider than 36 characters and no report line wider than 103, and
			// the widest line of each reaches that limit exactly.
			Assert.Equal(36, receipt.Split("\r\n").Max(line => line.Length));
			Assert.Equal(103, report.Split("\r\n").Max(line => line.Length));
		}
	}
}
