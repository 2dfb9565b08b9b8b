/*
 * Runs one pass of the program with the host, login and password from the command line. It
 * restores and prepares the InterServer database, and SetSettings fills PerHour, which the session
 * then needs. As PC1 it opens a session on the next invoice, records 95 minutes, sells member card
 * 1 to client 1 and queues the invoice for print. As printer server it builds a receipt for each
 * queued command, writes it to the console, then marks the command done, deletes it and gives up
 * the PRINTER role.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace IServer
{
	/// <summary>
	/// A caller of IServer: a session on PC1 queued for print, then the printer server's part.
	/// Run from the project's top folder: dotnet run --project example -- host login password
	/// </summary>
	public class clsExample
	{
		public static void Main(string[] args)
		{
			clsData data = new clsData();
			// Fewer than three arguments end the run here with an IndexOutOfRangeException.
			data.Server = args[0];
			data.User = args[1];
			data.Password = args[2];
			data.Database = "InterServer";
			data.Install("db/");
			data.OpenLog();
			data.spInit();
			data.SetSettings();

			#region the computer PC1
			// The next invoice number is the highest so far plus one, so a highest number of 41
			// gives "42".
			string invoice = (Convert.ToInt64(data.DataTableOleDb(data.InvoiceGetMaxNr()).Rows[0][0]) + 1).ToString();
			data.ExecuteNonQueryOleDb(data.InvoiceNew("PC1", invoice, data.PerHour));
			data.ExecuteNonQueryOleDb(data.InvoiceUpdate("95", invoice, "PC1"));
			data.spMakeMemberCard(1, 1, DateTime.Now.Ticks).Close();
			data.ExecuteNonQueryOleDb(data.InvoicePrint(invoice, "PC1"));
			#endregion

			#region the printer server
			Console.WriteLine(data.SetPrinterServer("PRINTER"));
			clsGlobal global = new clsGlobal();
			clsPrint print = new clsPrint();
			foreach(DataRow command in data.DataTableOleDb(data.SelectCommands()).Rows)
			{
				// GetNumber takes the leading digits of the command text, so "12print" gives
				// invoice 12.
				string number = global.GetNumber(command["Command"].ToString()).ToString();
				string computer = command["Computer"].ToString();
				string receipt = print.Header() + print.Invoice() + number + "\r\n" + print.PrintDate() + DateTime.Now + "\r\n" +
					print.Computer() + computer + "\r\n" + print.Head();
				decimal total = 0;
				OleDbDataReader lines = data.spPrintReportClient(number);
				while(lines.Read())
				{
					// Code and description are padded to 8 and 20 characters so the amounts start
					// in one column, and the third column is also summed into total.
					receipt += lines[0].ToString().PadRight(8) + lines[1].ToString().PadRight(20) + lines[2] + "\r\n";
					total += Convert.ToDecimal(lines[2]);
				}
				lines.Close();
				receipt += print.toPay() + " " + total + "\r\n";
				string client = data.DataTableOleDb(data.InvoiceGetClient(number, computer)).Rows[0][3].ToString();
				OleDbDataReader member = data.spMemberInfo(client);
				// The flag puts the member name in only once, from the first row, while each row
				// that has a card adds a card line.
				for(bool first = true; member.Read(); first = false)
				{
					receipt += first ? print.MemberName() + member[0] + "\r\n" : "";
					receipt += member[1] is DBNull ? "" : print.MemberCard() + member[1] + ", " + member[2] + " min\r\n";
				}
				member.Close();
				Console.Write(receipt + print.Footer());
				data.ExecuteNonQueryOleDb(data.CommandDone(command["Command"].ToString()));
				data.ExecuteNonQueryOleDb(data.DeleteCommands(command["Command"].ToString()));
			}
			data.UnsetPrinterServer("PRINTER");
			#endregion
		}
	}
}
