/*
 * Integration tests that run clsData against a live InterServer database through the OleDb calls.
 * The fixture restores the database once and shares one clsData with every test in the class, so
 * state carries over between tests. Each test therefore uses its own computer name, such as PC5 or
 * PC6, and picks out its own rows by that name. The assembly attribute in RulesTests turns off
 * parallel runs, so tests that change the shared database run one at a time.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Threading;
using IServer;
using Xunit;

namespace IServer.Tests
{
	/// <summary>
	/// InterServer restored once by Install, on the PostgreSQL login that the README makes.
	/// </summary>
	public class InterServerFixture
	{
		/// <summary>
		/// One instance for the whole class, so settings such as PerHour stay loaded between tests.
		/// </summary>
		public clsData Data = new clsData();

		public InterServerFixture()
		{
			Data.Server = "localhost";
			Data.User = "iserver";
			Data.Password = "iserver";
			Data.Database = "InterServer";
			Data.OpenLog();
			// Install restores InterServer from the files in the test output folder, and spInit
			// then opens the bar session that later tests expect.
			Data.Install(AppContext.BaseDirectory);
			Data.spInit();
			Data.SetSettings();
		}
	}

	public class JobTests : IClassFixture<InterServerFixture>
	{
		private clsData data;

		public JobTests(InterServerFixture fixture)
		{
			data = fixture.Data;
			// xUnit builds the class again for each test, so a test that turns Trace on affects
			// only itself.
			data.Trace = false;
		}

		private DataTable Table(string query)
		{
			return data.DataTableOleDb(query);
		}

		private string Scalar(string query)
		{
			return Table(query).Rows[0][0].ToString();
		}

		/// <summary>
		/// Opens a session on the computer with the next invoice number and records its minutes.
		/// </summary>
		private string Session(string computer, string minutes)
		{
			// Same numbering as the example program: a highest invoice of 17 gives "18", which
			// InvoiceNew then opens at the PerHour rate.
			string invoice = (long.Parse(Scalar(data.InvoiceGetMaxNr())) + 1).ToString();
			data.ExecuteNonQueryOleDb(data.InvoiceNew(computer, invoice, data.PerHour));
			data.ExecuteNonQueryOleDb(data.InvoiceUpdate(minutes, invoice, computer));
			return invoice;
		}

		private string Log()
		{
			// ReadWrite sharing lets the log be read while another handle may still have it open
			// for writing.
			using(StreamReader reader = new StreamReader(new FileStream("query.log", FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
			{
				return reader.ReadToEnd();
			}
		}

		/// <summary>
		/// Runs the calls and checks that they leave no server connection to InterServer open.
		/// </summary>
		private void AssertConnectionsClosed(Action calls)
		{
			// The name is lower case because the database is created in lower case.
			string count = "SELECT count(*) FROM pg_stat_activity WHERE datname = 'interserver'";
			// count(*) comes back as a bigint, hence the cast to long.
			long before = (long)Table(count).Rows[0][0];
			calls();
			// the server process of a closed connection can take a moment to leave pg_stat_activity
			for(int wait = 0; wait < 20 && (long)Table(count).Rows[0][0] > before; wait++)
			{
				Thread.Sleep(100);
			}
			// Any connection still open after the wait makes the count stay above its starting
			// value and fails the test.
			Assert.Equal(before, (long)Table(count).Rows[0][0]);
		}

		[Fact]
		public void InstallRestoresInterServer()
		{
			// A second Install drops and rebuilds the database, so spInit runs again afterwards to
			// reopen the bar for the tests that follow.
			data.Install(AppContext.BaseDirectory);
			Assert.True(Directory.Exists(AppContext.BaseDirectory + "SQLDATA"));
			Assert.Equal("Guest", Table(data.ClientSelect()).Select("id = 1")[0]["DSC_Client"]);
			data.spInit();
		}

		[Fact]
		public void StartUpOpensTheBarAndReadsSettings()
		{
			data.ExecuteNonQueryOleDb("UPDATE IS_OnlineTime SET Status = 1 WHERE Invoice_nr = 1");
			data.spInit();
			// Running spInit twice checks that it is repeatable: the bar invoice goes back to
			// status 0 and there is still only one BAR row.
			data.spInit();
			Assert.Equal("0", Scalar("SELECT Status FROM IS_OnlineTime WHERE Invoice_nr = 1 AND Computer = 'BAR' AND Client = 1"));
			Assert.Equal(1, Table("SELECT * FROM IS_OnlineTime WHERE Computer = 'BAR'").Rows.Count);
			data.PerHour = null;
			data.SetSettings();
			// "2.40" is the hourly rate held in the restored settings.
			Assert.Equal("2.40", data.PerHour);
			Assert.True(Table(data.ButtonsGet()).Columns.Contains("DSC_Button"));
		}

		[Fact]
		public void TraceAndFailingQueriesGoToTheLog()
		{
			// Only text added after this point is checked, because the log keeps growing across
			// tests.
			int logged = Log().Length;
			data.Trace = true;
			string query = data.InvoiceGetNr("LOGGED");
			Assert.Contains(query, Log().Substring(logged));
			// The failing query throws, yet its text is still written under "Query : ".
			Assert.ThrowsAny<Exception>(() => data.ExecuteReaderOleDb("SELECT Nothing FROM IS_Missing"));
			Assert.Contains("Query : SELECT Nothing FROM IS_Missing", Log().Substring(logged));
		}

		[Fact]
		public void RunsSqlOnTheConnectionItBuilds()
		{
			Assert.Equal("Provider=SQLOLEDB.1;Data Source=localhost;Uid=iserver;Pwd=iserver;Initial Catalog=InterServer;", data.ConnStrOleDb());
			data.ExecuteNonQueryOleDb("INSERT INTO IS_Buttons (DSC_Button, Price) VALUES ('Cola', 1.75)");
			OleDbDataReader reader = data.ExecuteReaderOleDb("SELECT DSC_Button, Price FROM IS_Buttons WHERE DSC_Button = 'Cola'");
			Assert.True(reader.Read());
			// The price column comes back as decimal, so 1.75m must match exactly.
			Assert.Equal(1.75m, reader["Price"]);
			reader.Close();
			Assert.Equal("Cola", Table("SELECT DSC_Button FROM IS_Buttons").Rows[0]["DSC_Button"]);
			// DataTableOleDb and ExecuteNonQueryOleDb must each close the connection they open.
			AssertConnectionsClosed(() =>
			{
				data.DataTableOleDb(data.ButtonsGet());
				data.ExecuteNonQueryOleDb("UPDATE IS_Buttons SET Price = 1.80 WHERE DSC_Button = 'Cola'");
			});
		}

		[Fact]
		public void SessionOnAComputer()
		{
			string invoice = Session("PC5", "45");
			Assert.Equal(invoice, Scalar(data.InvoiceGetNr("PC5")));
			Assert.Equal("45", Scalar("SELECT OnlineTime FROM IS_OnlineTime WHERE Invoice_nr = " + invoice));
			DataRow client = Table(data.InvoiceGetClient(invoice, "PC5")).Rows[0];
			// A new session belongs to client 1, Guest, and column 3 of InvoiceGetClient holds
			// that id.
			Assert.Equal("Guest", client[0]);
			Assert.Equal(1, client[3]);
		}

		[Fact]
		public void ComputersOverview()
		{
			string invoice = Session("PC6", "20");
			// Counter arrives as a long and OnlineTime as a decimal, hence 1L and 20m.
			Assert.Equal(1L, Table(data.ComputersSelect()).Select("Computer = 'PC6'")[0]["Counter"]);
			Assert.Equal(20m, Table(data.ComputersSelectOnline()).Select("Computer = 'PC6'")[0]["OnlineTime"]);
			Assert.Equal(invoice, Scalar(data.ComputersSelectInvoice("PC6")));
		}

		[Fact]
		public void PrintsAReceiptThroughTheCommandQueue()
		{
			// Follows the same steps as the example's printer server, using computer PC7.
			string invoice = Session("PC7", "30");
			data.ExecuteNonQueryOleDb(data.InvoicePrint(invoice, "PC7"));

			clsPrint print = new clsPrint();
			DataRow command = Table(data.SelectCommands()).Select("Computer = 'PC7'")[0];
			string number = new clsGlobal().GetNumber(command["Command"].ToString()).ToString();
			string receipt = print.Header() + print.Invoice() + number + "\r\n" + print.Head();
			OleDbDataReader lines = data.spPrintReportClient(number);
			while(lines.Read())
			{
				receipt += lines[0] + " " + lines[1] + " " + lines[2] + "\r\n";
			}
			lines.Close();
			DataRow client = Table(data.InvoiceGetClient(number, "PC7")).Rows[0];
			OleDbDataReader member = data.spMemberInfo(client[3].ToString());
			member.Read();
			receipt += print.MemberName() + member[0] + "\r\n" + print.Footer();
			member.Close();
			data.ExecuteNonQueryOleDb(data.CommandDone(command["Command"].ToString()));
			data.ExecuteNonQueryOleDb(data.DeleteCommands(command["Command"].ToString()));

			Assert.Equal(invoice, number);
			// 30 minutes at 2.40 per hour gives 30 / 60 × 2.40 = 1.20.
			Assert.Contains("30 Online PC7 1.20\r\n", receipt);
			Assert.Contains("Member Name : Guest", receipt);
			Assert.Empty(Table(data.SelectCommands()).Select("Computer = 'PC7'"));
			// spMemberInfo takes a numeric client id, so a name fails with a FormatException.
			Assert.Throws<FormatException>(() => data.spMemberInfo("Guest"));
		}

		[Fact]
		public void ReprintReopensTheInvoiceAndTheBar()
		{
			string invoice = Session("PC8", "10");
			data.ExecuteNonQueryOleDb("INSERT INTO IS_Consumption VALUES (" + invoice + ", 0, 2, 'Coffee', 3.00, 5)");
			// Printing the report closes the session: afterwards there is no open invoice for PC8,
			// and its use status is 1.
			data.spPrintReportClient(invoice).Close();
			Assert.Equal(DBNull.Value, Table(data.InvoiceGetNr("PC8")).Rows[0][0]);
			Assert.Equal(1, Table(data.InvoiceGetUse(invoice)).Rows[0]["Status"]);

			// Both reprint calls are needed: one reopens the invoice and the other sets its use
			// status back to 0.
			data.ExecuteNonQueryOleDb(data.InvoiceReprint(invoice));
			data.ExecuteNonQueryOleDb(data.InvoiceReprintUse(invoice));
			Assert.Equal(invoice, Scalar(data.InvoiceGetNr("PC8")));
			Assert.Equal(0, Table(data.InvoiceGetUse(invoice)).Rows[0]["Status"]);

			data.spInit();
			// Invoice 1 is the bar, so printing it closes the bar until InvoiceUpdateBar reopens
			// it.
			data.spPrintReportClient("1").Close();
			Assert.Equal(DBNull.Value, Table(data.InvoiceGetNr("BAR")).Rows[0][0]);
			data.ExecuteNonQueryOleDb(data.InvoiceUpdateBar());
			Assert.Equal("1", Scalar(data.InvoiceGetNr("BAR")));
		}

		[Fact]
		public void OnePrinterServer()
		{
			// PS1 takes the role by force. PS2 can then neither claim it nor release it, and only
			// PS1's release frees it.
			data.ForcePrinterServer("PS1");
			Assert.Equal("PS1 is already Printer Server", data.SetPrinterServer("PS2"));
			data.UnsetPrinterServer("PS2");
			Assert.Equal("PS1 is already Printer Server", data.SetPrinterServer("PS2"));
			data.UnsetPrinterServer("PS1");
			Assert.Equal("Computer PS2 is Printer Server!", data.SetPrinterServer("PS2"));
			// GET returns the current printer server, here PS2, whatever computer asks.
			OleDbDataReader server = data.spPrinterServer("GET", "PS1");
			Assert.True(server.Read());
			Assert.Equal("PS2", server[0]);
			server.Close();
			data.UnsetPrinterServer("PS2");
		}

		[Fact]
		public void Clients()
		{
			// The quote in O'Brien must come out doubled in the SQL text.
			data.ExecuteNonQueryOleDb(data.ClientInsert("C10", "O'Brien", "Main Street", "1", "0000AA", "Town", "000", "ob@cafe.example", "1", ""));
			// DataTable.Select filters also need the quote doubled.
			string id = Table(data.ClientSelect()).Select("DSC_Client = 'O''Brien'")[0]["id"].ToString();
			data.ExecuteNonQueryOleDb(data.ClientUpdate(id, "C10", "O'Brien", "Main Street", "2", "0000AA", "City", "000", "ob@cafe.example", "1", ""));
			Assert.Equal("City", Table(data.ClientSelect()).Select("id = " + id)[0]["DSC_City"]);
			// "0" means the client has no member cards, so it can be deleted.
			Assert.Equal("0", Scalar(data.DeleteClientOk(id)));
			data.ExecuteNonQueryOleDb(data.ClientDelete(id, "", "", "", "", "", "", "", "", "", ""));
			Assert.Empty(Table(data.ClientSelect()).Select("id = " + id));
		}

		[Fact]
		public void MemberCards()
		{
			// Card type 1 is worth 600 minutes.
			Assert.Equal(600, Table(data.MemberCardSelect()).Select("id = 1")[0]["Minutes"]);
			data.ExecuteNonQueryOleDb(data.ClientInsert("C11", "Card Holder", "", "", "", "", "", "", "", ""));
			string client = Table(data.ClientSelect()).Select("DSC_Client = 'Card Holder'")[0]["id"].ToString();
			OleDbDataReader sold = data.spMakeMemberCard(int.Parse(client), 1, DateTime.Now.Ticks);
			sold.Read();
			string clientCard = sold[0].ToString();
			sold.Close();

			Assert.Equal(600m, Table(data.ClientMemberCards(client)).Rows[0]["TimeLeft"]);
			// A client who holds a card reports "1" and a card that has been sold reports a
			// nonzero value, so both deletes are refused.
			Assert.Equal("1", Scalar(data.DeleteClientOk(client)));
			Assert.NotEqual("0", Scalar(data.DeleteCardOk("1")));
			DataRow link = Table(data.Is4DeleteClientCard(clientCard)).Rows[0];
			// The link row goes first and the client card second, which clears the client for
			// deletion again.
			data.ExecuteNonQueryOleDb(data.DeleteClient_Card(link["id"].ToString()));
			data.ExecuteNonQueryOleDb(data.DeleteClientCard(clientCard));
			Assert.Equal(0, Table(data.ClientMemberCards(client)).Rows.Count);
			Assert.Equal("0", Scalar(data.DeleteClientOk(client)));
		}

		[Fact]
		public void ReportsForAPeriod()
		{
			// Times are DateTime ticks, the same unit as BeginTime and as the time passed to
			// spMakeMemberCard.
			long from = DateTime.Now.Ticks;
			string invoice = Session("PC12", "90");
			long begin = (long)Table(data.InvoiceGetNr(from.ToString(), DateTime.Now.Ticks.ToString())).Select("Computer = 'PC12'")[0]["BeginTime"];
			data.ExecuteNonQueryOleDb("INSERT INTO IS_Consumption VALUES (" + invoice + ", 0, 1, 'Sandwich', 2.50, " + begin + ")");
			data.spMakeMemberCard(1, 1, begin).Close();
			long to = DateTime.Now.Ticks;
			// A session that starts exactly on either bound is left out of the period.
			Assert.Empty(Table(data.InvoiceGetNr(begin.ToString(), to.ToString())).Select("Computer = 'PC12'"));
			Assert.Empty(Table(data.InvoiceGetNr(from.ToString(), begin.ToString())).Select("Computer = 'PC12'"));

			clsPrint print = new clsPrint();
			string report = print.ReportHeader();
			foreach(string sp in new string[] { "spReport", "spReportUse", "spReportMembers" })
			{
				// Each procedure gets its own column header before its rows.
				report += sp == "spReport" ? print.ReportHead() : sp == "spReportUse" ? print.ReportHeadUse() : print.ReportHeadMembers();
				OleDbDataReader rows = data.spReport(sp, from, to);
				while(rows.Read())
				{
					report += rows[0] + " " + rows[1] + " " + rows[2] + "\r\n";
				}
				rows.Close();
			}
			report += print.ReportFooter();
			Assert.Contains("Guest PC12 90\r\n", report);
			Assert.Contains("Guest Sandwich 2.50\r\n", report);
			// The card's 600 minutes appear in the report as 10 hours.
			Assert.Contains("Guest " + begin + " 10 hours\r\n", report);
		}
	}
}
