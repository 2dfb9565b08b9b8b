/*
 * Wraps access to a SQL Server database through OLE DB. It holds connection settings and session
 * values, builds connection strings, runs stored procedures and text queries, and writes failures
 * and traced queries to a log. The query-builder region only returns SQL text; callers pass that
 * text to ExecuteReaderOleDb, DataTableOleDb or ExecuteNonQueryOleDb, and each of those opens a
 * fresh connection from ConnStrOleDb. Server, User, Password and Database must be set before any
 * database call. OpenLog must run before anything can be logged, because every catch block and
 * every traced builder writes to oStreamWriter. Methods that return a reader hand ownership of the
 * connection to the caller through CommandBehavior.CloseConnection.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace IServer
{
	public class clsData
	{
		clsGlobal oclsGlobal = new clsGlobal();
		/// <summary>
		/// Reader kept in a field; only SetSettings assigns and closes it.
		/// </summary>
		private OleDbDataReader oOleDbDataReader;
		/// <summary>
		/// Log writer used by every method. It is public and stays null until OpenLog or a caller
		/// assigns it, so any path that logs needs it set first.
		/// </summary>
		public StreamWriter oStreamWriter;
		/// <summary>
		/// Server, database, user and password feed ConnStrOleDb and Install; a null value becomes
		/// an empty setting in the connection string.
		/// </summary>
		private string server	 = null; 
		private string database	 = null;
		private string user	 = null;
		private string password	 = null;
		/// <summary>
		/// Within this class it appears only in failure log lines.
		/// </summary>
		private string invoice = null;
		/// <summary>
		/// Filled as raw text by SetSettings from the settings table.
		/// </summary>
		private string perHour = null;
		
		private string serverPassword = "";
		private bool grandAccess = false;
		private long invoiceNR = 0;
		private string client = null;
		
		/// <summary>
		/// When true, every query builder writes its SQL to the log before returning it.
		/// </summary>
		private bool trace = false;

		private bool printServer = false;
		private bool textPrinter = false;
		private bool graphicalPrinter = false;
		
		public clsData()
		{
		}

		#region properties
		public bool Trace
		{
			set{ trace = value;}
			get{ return trace;}
		}
		public string Client
		{
			set{ client = value;}
			get{ return client;}
		}
		public long Invoice_NR
		{
			set{ invoiceNR = value;}
			get{ return invoiceNR;}
		}
		public string PerHour
		{
			set{ perHour = value;}
			get{ return perHour;}
		}
		public string Invoice
		{
			set{ invoice = value;}
			get{ return invoice;}
		}
		public string Server
		{
			set{ server = value;}
			get{ return server;}
		}
		public string Database
		{
			set{ database = value;}
			get{ return database;}
		}
		public string User
		{
			set{ user = value;}
			get{ return user;}
		}
		public string Password
		{
			set{ password = value;}
			get{ return password;}
		}
		public string ServerPassword
		{
			set{ serverPassword = value;}
			get{ return serverPassword;}
		}
		public bool GrandAccess
		{
			set{ grandAccess = value;}
			get{ return grandAccess;}
		}
		public bool PrintServer
		{
			set{ printServer = value;}
			get{ return printServer;}
		}
		public bool TextPrinter
		{
			set{	textPrinter = value;}
			get{	return textPrinter;}
		}
		public bool GraphicalPrinter
		{
			set{	graphicalPrinter = value;}
			get{	return graphicalPrinter;}
		}
		#endregion
		/// <summary>
		/// Rebuilt from the current fields on every call, so a change to Server, User, Password or
		/// Database applies to the next connection opened. Example: server srv, user u, password p
		/// and database db give Provider=SQLOLEDB.1;Data Source=srv;Uid=u;Pwd=p;Initial
		/// Catalog=db;.
		/// </summary>
		public string ConnStrOleDb()
		{
			return "Provider=SQLOLEDB.1" + ";" +
				   "Data Source=" + server + ";" + 
				   "Uid=" + user + ";" + 	
				   "Pwd=" + password + ";" +
				   "Initial Catalog=" + database + ";";
		}

		/// <summary>
		/// Doubles each single quote so the value can sit inside a SQL string literal, e.g. O'Neil
		/// becomes O''Neil. Null passes through and concatenates as an empty string.
		/// </summary>
		private static string Quote(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Parses as a long with the invariant culture and prints it back, so " 42" becomes 42 and
		/// a sign is kept. Non-numeric text throws FormatException, values beyond the long range
		/// throw OverflowException and null throws ArgumentNullException, all before any SQL is
		/// built.
		/// </summary>
		private static string Integer(string value)
		{
			return long.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Parses as a decimal with the invariant culture: "2.50" stays 2.50 and "1e2" becomes 100.
		/// A comma decimal such as "2,50" throws FormatException, because Float style allows no
		/// group separators.
		/// </summary>
		private static string Amount(string value)
		{
			return decimal.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
		}
	
		/// <summary>
		/// dbPath is joined with no separator, so it must end in one. With C:\App\ the backup is
		/// read from C:\App\interserver.bak, and the data and log files go to C:\App\SQLDATA.
		/// </summary>
		public void Install(string dbPath)
		{
			//creeer directory indien niet bestaat
			if(!Directory.Exists(dbPath + "SQLDATA")){Directory.CreateDirectory( dbPath + "SQLDATA");}

			// Restores the backup and moves its logical files InterServer_Data and InterServer_Log
			// into the SQLDATA folder. The path is quoted because it sits inside a string literal.
			string SQLInstall = "RESTORE DATABASE InterServer FROM DISK = '" + Quote(dbPath) + "interserver.bak'";
			SQLInstall += " WITH MOVE 'InterServer_Data' TO '" + Quote(dbPath) + @"SQLDATA\InterServer.mdf',";
			SQLInstall += " MOVE 'InterServer_Log' TO '" + Quote(dbPath) + @"SQLDATA\InterServer.ldf'";
			// Connects to the Master catalog rather than to Database, so the restore can run
			// before the InterServer database exists.
			string connStr = "Provider=SQLOLEDB.1" + ";" +
				"Data Source=" + server + ";" + 
				"Uid=" + user + ";" + 	
				"Pwd=" + password + ";" +
				"Initial Catalog=Master;";
			OleDbConnection oOleDbConnection = new OleDbConnection(connStr);
			try
			{
				OleDbCommand oOleDbCommand = new System.Data.OleDb.OleDbCommand(SQLInstall, oOleDbConnection);
				oOleDbCommand.CommandType = CommandType.Text;
				oOleDbCommand.Connection.Open();
				oOleDbCommand.ExecuteNonQuery();
				oOleDbCommand.Dispose();
			}
			catch(Exception excep)
			{
				throw excep;
			}
			finally
			{
				// Runs on success and on failure, so the connection is released even when the
				// restore throws.
				oOleDbConnection.Close();
			}
		}
		
		/// <summary>
		/// Runs spInit for its side effects, then closes the reader and its connection.
		/// </summary>
		public void spInit()
		{
			
			OleDbConnection dbConnection = new OleDbConnection(ConnStrOleDb());
			try
			{
				OleDbCommand dbCommand = new OleDbCommand("spInit", dbConnection);
				dbCommand.CommandType = CommandType.StoredProcedure;
				dbCommand.Connection.Open();
				// CloseConnection ties the connection to the reader, so closing the reader on the
				// next line is what closes the connection on success.
				OleDbDataReader dbDataReader = dbCommand.ExecuteReader(CommandBehavior.CloseConnection);
				dbDataReader.Close();
			}
			catch(Exception excep)
			{
				// Needed here because the reader, which would otherwise close the connection, was
				// never created.
				dbConnection.Close();
				oStreamWriter.WriteLine(DateTime.Now.ToLongDateString() + excep.Message + " spPrintReport Query : " + Invoice);
				throw excep;
			}
		}
		/// <summary>
		/// Reads the current printer server for Computer. If reading the first column fails, for
		/// instance because Read found no row and indexing throws, it registers Computer with SET
		/// instead. Any exception in the try, including a failed GET call, leads to the SET
		/// attempt, and an error from SET reaches the caller.
		/// </summary>
		public string SetPrinterServer(string Computer)
		{
			OleDbDataReader dbSelectReader = null;
			try
			{
				dbSelectReader = spPrinterServer("GET", Computer);
				dbSelectReader.Read();
				string PrinterServer = dbSelectReader[0].ToString();
				return PrinterServer + " is already Printer Server";
			}
			catch
			{
				OleDbDataReader dbInsertReader = spPrinterServer("SET", Computer);
				dbInsertReader.Close();
				return "Computer " + Computer + " is Printer Server!";
			
			}
			finally
			{
				// Closes the GET reader on both paths; on the SET path it runs after the SET
				// reader has already been closed.
				if(dbSelectReader != null){dbSelectReader.Close();}
			}
			
		}
		
		
		/// <summary>
		/// Registers Computer with SET whatever the current printer server is, and swallows every
		/// error, including a failed connection.
		/// </summary>
		public void ForcePrinterServer(string Computer)
		{
			try
			{
				OleDbDataReader dbSelectReader = spPrinterServer("SET", Computer);
				dbSelectReader.Close();
			}
			catch
			{
			}
		}
		
		/// <summary>
		/// Clears with the LET action; unlike ForcePrinterServer, failures are logged and rethrown.
		/// </summary>
		public void UnsetPrinterServer(string Computer)
		{
			
			try
			{
				OleDbDataReader dbSelectReader = spPrinterServer("LET", Computer);
				dbSelectReader.Close();
			}
			catch(Exception excep)
			{
				oStreamWriter.WriteLine(DateTime.Now.ToLongDateString() + excep.Message + " spPrintReport Query : " + Invoice);
				throw excep;
			}
		}
		
		/// <summary>
		/// Every sp* method returns a live reader on its own open connection. The caller must close
		/// the reader to free the connection; on a failure the connection is closed here.
		/// </summary>
		public OleDbDataReader spPrinterServer(string Action, string Computer)
		{
			OleDbConnection dbConnection = new OleDbConnection(ConnStrOleDb());
			try
			{
				OleDbCommand dbCommand = new OleDbCommand("spPrinterServer", dbConnection);
				dbCommand.CommandType = CommandType.StoredProcedure;
				dbCommand.Connection.Open();
				// OLE DB binds parameters by position, not by name, so the order of these Add
				// calls must match the procedure's parameter order.
				dbCommand.Parameters.Add("@ActionPS",SqlDbType.VarChar).Value = Action;
				dbCommand.Parameters.Add("@Computer",SqlDbType.VarChar).Value = Computer;
				OleDbDataReader dbDataReader = dbCommand.ExecuteReader(CommandBehavior.CloseConnection);
				return dbDataReader;
			}
			catch(Exception excep)
			{
				dbConnection.Close();
				oStreamWriter.WriteLine(DateTime.Now.ToLongDateString() + excep.Message + " spPrintReport Query : " + Invoice);
				throw excep;
			}
		}

		/// <summary>
		/// Runs the stored procedure named by sp, so one method serves any procedure that takes a
		/// begin and an end time; the caller owns the returned reader.
		/// </summary>
		public OleDbDataReader spReport(string sp, long BeginTime, long EndTime)
		{
			OleDbConnection dbConnection = new OleDbConnection(ConnStrOleDb());
			try
			{
				OleDbCommand dbCommand = new OleDbCommand(sp, dbConnection);
				dbCommand.CommandType = CommandType.StoredProcedure;
				dbCommand.Connection.Open();
				dbCommand.Parameters.Add("@BeginTime",SqlDbType.BigInt).Value = BeginTime;
				dbCommand.Parameters.Add("@EndTime",SqlDbType.BigInt).Value = EndTime;
				OleDbDataReader dbDataReader = dbCommand.ExecuteReader(CommandBehavior.CloseConnection);
				return dbDataReader;
			}
			catch(Exception excep)
			{
				dbConnection.Close();
				oStreamWriter.WriteLine(DateTime.Now.ToLongDateString() + excep.Message + " spPrintReport Query : " + Invoice);
				throw excep;
			}
		
		}
		public OleDbDataReader spMakeMemberCard(int Client_id, int id_MemberCard, long DT)
		{
			OleDbConnection dbConnection = new OleDbConnection(ConnStrOleDb());
			try
			{
				OleDbCommand dbCommand = new OleDbCommand("spMakeMemberCard", dbConnection);
				dbCommand.CommandType = CommandType.StoredProcedure;
				dbCommand.Connection.Open();
				dbCommand.Parameters.Add("@Client_id",SqlDbType.Int).Value = Client_id;
				dbCommand.Parameters.Add("@MemberCard_id",SqlDbType.Int).Value = id_MemberCard;
				dbCommand.Parameters.Add("@BeginTime",SqlDbType.BigInt).Value = DT;
				OleDbDataReader dbDataReader = dbCommand.ExecuteReader(CommandBehavior.CloseConnection);
				return dbDataReader;
			}
			catch(Exception excep)
			{
				dbConnection.Close();
				oStreamWriter.WriteLine(DateTime.Now.ToLongDateString() + excep.Message + " spPrintReport Query : " + Invoice);
				throw excep;
			}
		}

		/// <summary>
		/// Unlike the other reader methods, the failure log line names this procedure and the
		/// client id.
		/// </summary>
		public OleDbDataReader spMemberInfo(string Client_id)
		{
			
			OleDbConnection dbConnection = new OleDbConnection(ConnStrOleDb());
			try
			{
			OleDbCommand dbCommand = new OleDbCommand("spMemberInfo", dbConnection);
			dbCommand.CommandType = CommandType.StoredProcedure;
			dbCommand.Connection.Open();
			dbCommand.Parameters.Add("@Client",SqlDbType.Int).Value = Client_id;
			OleDbDataReader dbDataReader = dbCommand.ExecuteReader(CommandBehavior.CloseConnection);
			return dbDataReader;
			}
			catch(Exception excep)
			{
				dbConnection.Close();
				oStreamWriter.WriteLine(DateTime.Now.ToLongDateString() + excep.Message + " spMemberInfo Query : " + Client_id);
				throw excep;
			}
		}
		/// <summary>
		/// The parameter Invoice hides the property of the same name, so the failure log records
		/// the argument, not the property.
		/// </summary>
		public OleDbDataReader spPrintReportClient(string Invoice)
		{
			
			OleDbConnection dbConnection = new OleDbConnection(ConnStrOleDb());
			try
			{
				OleDbCommand dbCommand = new OleDbCommand("spPrintReportClient", dbConnection);
				dbCommand.CommandType = CommandType.StoredProcedure;
				dbCommand.Connection.Open();
				dbCommand.Parameters.Add("@InvoiceNR",SqlDbType.BigInt).Value = Invoice;
				OleDbDataReader dbDataReader = dbCommand.ExecuteReader(CommandBehavior.CloseConnection);
				return dbDataReader;
			}
			catch(Exception excep)
			{
				dbConnection.Close();
				oStreamWriter.WriteLine(DateTime.Now.ToLongDateString() + excep.Message + " spPrintReport Query : " + Invoice);
				throw excep;
			}
		}


		/// <summary>
		/// The whole result is buffered into a DataTable. The connection was opened before the
		/// adapter ran, so it is closed here once Fill is done or has failed.
		/// </summary>
		public DataTable DataTableOleDb(string Query)
		{
			OleDbConnection dbConnection = new OleDbConnection(ConnStrOleDb());
			try
			{
				OleDbCommand dbCommand = new System.Data.OleDb.OleDbCommand(Query, dbConnection);
				dbCommand.CommandType = CommandType.Text;
				dbCommand.Connection.Open();
				DataTable dtDataTable = new DataTable();
				OleDbDataAdapter oleDbDataAdapter = new OleDbDataAdapter(dbCommand);
				oleDbDataAdapter.Fill(dtDataTable);
				// An empty result still returns a table with its columns and no rows.
				return dtDataTable;
			}
			catch(Exception excep)
			{
				// The connection is not closed here because the finally block does it.
				oStreamWriter.WriteLine(DateTime.Now.ToLongDateString() + excep.Message + " Query : " + Query);
				throw excep;
			}
			finally
			{
				dbConnection.Close();
			}
		}

		/// <summary>
		/// Runs any SQL text, such as a builder's output, and returns a reader that the caller must
		/// close to release its connection.
		/// </summary>
		public OleDbDataReader ExecuteReaderOleDb(string Query)
		{
			
			OleDbConnection dbConnection = new OleDbConnection(ConnStrOleDb());
			try
			{

				OleDbCommand dbCommand = new OleDbCommand(Query, dbConnection);
				dbCommand.CommandType = CommandType.Text;
				dbCommand.Connection.Open();
				OleDbDataReader dbDataReader = dbCommand.ExecuteReader(CommandBehavior.CloseConnection);
				return dbDataReader;
			}
			catch(Exception excep)
			{
				dbConnection.Close();
				oStreamWriter.WriteLine(DateTime.Now.ToLongDateString() + excep.Message + " Query : " + Query);
				throw excep;
			}
		}

		/// <summary>
		/// For builders that change data. No row count is returned, and the finally block closes
		/// the connection whether the statement succeeds or throws.
		/// </summary>
		public void ExecuteNonQueryOleDb(string Query)
		{
			
			OleDbConnection dbConnection = new OleDbConnection(ConnStrOleDb());
			try
			{
				OleDbCommand dbCommand = new OleDbCommand(Query, dbConnection);
				dbCommand.CommandType = CommandType.Text;
				dbCommand.Connection.Open();
				dbCommand.ExecuteNonQuery();
			}
			catch(Exception excep)
			{
				oStreamWriter.WriteLine(DateTime.Now.ToLongDateString() + excep.Message + " Query : " + Query);
				throw excep;
			}
			finally
			{
				dbConnection.Close();
			}
		}

		/// <summary>
		/// Appends to query.log in the process's current directory, creating the file if absent.
		/// AutoFlush makes each WriteLine reach the file at once without an explicit Flush.
		/// </summary>
		public void OpenLog()
		{
			oStreamWriter = new StreamWriter("query.log", true);	
			oStreamWriter.AutoFlush = true;
		}
		
		#region Servised Methods
		
		/// <summary>
		/// Builders in this region only return SQL text and never touch the database. Text values
		/// go through Quote and numbers through Integer or Amount, so a malformed number throws
		/// before any SQL exists. This builder finds the latest open invoice for a computer; MAX
		/// gives one row holding NULL when there is none.
		/// </summary>
		public string InvoiceGetNr(string Computer)
		{
			string Query = "SELECT MAX(Invoice_nr) " +
						 "FROM IS_OnlineTime " +
						 "WHERE status = 0 " +
						 "AND Computer = '" + Quote(Computer) + "'";
				if(Trace){oStreamWriter.WriteLine(DateTime.Now.ToLongDateString() + Query);}
			return Query;
		}
		/// <summary>
		/// Highest invoice number across all computers; NULL when the table is empty.
		/// </summary>
		public string InvoiceGetMaxNr()
		{
			string Query = "SELECT MAX(Invoice_nr) " +
			 			 "FROM IS_OnlineTime";
				if(Trace){oStreamWriter.WriteLine(DateTime.Now.ToLongDateString() + Query);}
			return Query;
		}
		/// <summary>
		/// The command text is the invoice number followed by print, so 17 becomes 17print, and
		/// CommandDone and DeleteCommands later match that exact text. Invoice_nr is quoted as
		/// text, not parsed as a number.
		/// </summary>
		public string InvoicePrint(string Invoice_nr, string Computer)
		{
			
			string Query = "INSERT INTO IS_Commands " +					 
						 "(Command,Computer,Done) " +
						 "VALUES ('" + Quote(Invoice_nr) + "print" + "','" + Quote(Computer) + "',0)";
				if(Trace){oStreamWriter.WriteLine(DateTime.Now.ToLongDateString() + Query);}
			return Query;
		}
		/// <summary>
		/// Opens an invoice row with status 0, zero time and value, client 1, and BeginTime set to
		/// the current local DateTime ticks. Example: 12, 1.50 and PC1 give VALUES
		/// (0,0,&lt;ticks&gt;,12,1,1.50,0,'PC1').
		/// </summary>
		public string InvoiceNew(string Computer, string Invoice_nr, string PerHour)
		{
			
			string Query = "INSERT INTO IS_OnlineTime " +
						 "(Status,OnlineTime,BeginTime,Invoice_nr,Client,PerHour,OnlineValue,Computer) " +
						 "VALUES (0,0," + DateTime.Now.Ticks.ToString() + "," 
						 + Integer(Invoice_nr) + ",1," + Amount(PerHour) + ",0,'" + Quote(Computer) + "')";
				if(Trace){oStreamWriter.WriteLine(DateTime.Now.ToLongDateString() + Query);}
			return Query;
		}
		/// <summary>
		/// OnlineTime goes through Amount, so fractional values such as 12.5 are accepted; the row
		/// is chosen by invoice and computer together.
		/// </summary>
		public string InvoiceUpdate(string OnlineTime,string Invoice_nr, string Computer)
		{
			string Query = "UPDATE IS_OnlineTime SET OnlineTime = " + Amount(OnlineTime) +
						 " WHERE Invoice_nr = " + Integer(Invoice_nr) + " and Computer = '" +
						 Quote(Computer) + "'";
				if(Trace){oStreamWriter.WriteLine(DateTime.Now.ToLongDateString() + Query);}
			return Query;
		}
		/// <summary>
		/// Reopens an invoice by setting status back to 0 on every row with that number, whatever
		/// its computer.
		/// </summary>
		public string InvoiceReprint(string Invoice_nr)
		{
			string Query = "UPDATE IS_OnlineTime SET Status = 0 " +
						 "WHERE Invoice_nr = " + Integer(Invoice_nr);
			if(Trace){oStreamWriter.WriteLine(DateTime.Now.ToLongDateString() + Query);}
			return Query;
		}
		/// <summary>
		/// Reopens the consumption rows of the invoice in the same way.
		/// </summary>
		public string InvoiceReprintUse(string Invoice_nr)
		{
			string Query = "UPDATE IS_Consumption SET Status = 0 " +
						 "WHERE Invoice_nr = " + Integer(Invoice_nr);
			if(Trace){oStreamWriter.WriteLine(DateTime.Now.ToLongDateString() + Query);}
			return Query;
		}
		/// <summary>
		/// Fixed statement with no input: reopens invoice 1 on the computer named BAR.
		/// </summary>
		public string InvoiceUpdateBar()
		{
			string Query = "UPDATE IS_OnlineTime SET Status = 0 WHERE Invoice_nr = 1 and Computer = 'BAR'";
			if(Trace){oStreamWriter.WriteLine(DateTime.Now.ToLongDateString() + Query);}
			return Query;
		}
		/// <summary>
		/// Joins the invoice row to its client; the result is empty when the invoice and computer
		/// pair does not match.
		/// </summary>
		public string InvoiceGetClient(string Invoice_nr, string Computer)
		{			
			string Query = "SELECT IS_Client.DSC_Client, IS_OnlineTime.Invoice_nr, " + 
						   "IS_OnlineTime.Computer, IS_Client.id FROM IS_OnlineTime " +
                "INNER JOIN IS_Client ON IS_OnlineTime.Client = IS_Client.id " +
				        "WHERE IS_OnlineTime.Invoice_nr = " + Integer(Invoice_nr) +
						" and IS_OnlineTime.Computer = '" + Quote(Computer) + "'";
			if(Trace){oStreamWriter.WriteLine(DateTime.Now.ToLongDateString() + Query);}
			return Query;
			
		}
		/// <summary>
		/// Selects invoices whose BeginTime lies strictly between from and to, with both bounds
		/// excluded. InvoiceNew stores ticks there, so the bounds are compared as ticks.
		/// </summary>
		public string InvoiceGetNr(string from, string to)
		{
			string Query = "SELECT  *, IS_Client.DSC_Client AS DSC_Client FROM IS_OnlineTime " +
                "INNER JOIN IS_Client ON IS_OnlineTime.Client = IS_Client.id " +
				"WHERE BeginTime > " + Integer(from) +
						" AND BeginTime < " + Integer(to);
			if(Trace){oStreamWriter.WriteLine(DateTime.Now.ToLongDateString() + Query);}
			return Query;
		}
		public string InvoiceGetUse(string Invoice)
		{
			string Query = "SELECT * FROM IS_Consumption WHERE (invoice_Nr = " + Integer(Invoice) + ")";
			

			if(Trace){oStreamWriter.WriteLine(DateTime.Now.ToLongDateString() + Query);}
			return Query;
		}
		/// <summary>
		/// SetSettings reads this result by column position.
		/// </summary>
		public string SettingsGet()
		{
			string Query = "SELECT * FROM IS_Settings";
			if(Trace){oStreamWriter.WriteLine(DateTime.Now.ToLongDateString() + Query);}
			return Query;
					
		}
		public string ButtonsGet()
		{
			string Query = "SELECT * FROM IS_Buttons";
			if(Trace){oStreamWriter.WriteLine(DateTime.Now.ToLongDateString() + Query);}
			return Query;
		}
		public string ClientSelect()
		{
			string Query = "SELECT * " +
						   "FROM IS_Client";
			if(Trace){oStreamWriter.WriteLine(DateTime.Now.ToLongDateString() + Query);}
			return Query;
		}
		/// <summary>
		/// All ten values are inserted as quoted text; a null argument becomes an empty string
		/// literal.
		/// </summary>
		public string ClientInsert(
			string COD_Client,
			string DSC_Client,
			string DSC_Street,
			string DSC_Number,
			string DSC_PostalCode,
			string DSC_City,
			string DSC_telephone,
			string DSC_email,
			string COD_News,
			string DSC_NODE)
		{
			string Query = "INSERT INTO IS_Client " +
						   "(" +
						   "COD_Client, " +
						   "DSC_Client, " +
						   "DSC_Street, " +
						   "DSC_Number, " +
						   "DSC_PostalCode, " +
						   "DSC_City, " +
						   "DSC_telephone, " +
						   "DSC_email, " +
						   "COD_News, " +
						   "DSC_NODE" +
						   ") " +
						   
						   "VALUES ('" + 
						   Quote(COD_Client) + "','" +
						   Quote(DSC_Client) + "','" +
						   Quote(DSC_Street) + "','" +
						   Quote(DSC_Number) + "','" +
						   Quote(DSC_PostalCode) + "','" +
						   Quote(DSC_City) + "','" +
						   Quote(DSC_telephone) + "','" +
						   Quote(DSC_email) + "','" +
						   Quote(COD_News) + "','" +
						   Quote(DSC_NODE) + 
						   "')";
			if(Trace){oStreamWriter.WriteLine(DateTime.Now.ToLongDateString() + Query);}

			return Query;
		}	
		/// <summary>
		/// Sets all ten text columns at once, so a caller must pass every current value to keep it;
		/// only id is parsed as a number.
		/// </summary>
		public string ClientUpdate(
			string id,
			string COD_Client, 
			string DSC_Client, 
			string DSC_Street, 
			string DSC_Number, 
			string DSC_PostalCode, 
			string DSC_City, 
			string DSC_telephone, 
			string DSC_email, 
			string COD_News, 
			string DSC_NODE)
		{
			string Query = "UPDATE IS_Client ";
			Query += " SET ";
			Query += "COD_Client = '" + Quote(COD_Client) +"', ";
			Query += "DSC_Client = '" + Quote(DSC_Client) +"', ";
			Query += "DSC_Street = '" + Quote(DSC_Street) +"', ";
			Query += "DSC_Number = '" + Quote(DSC_Number) +"', ";
			Query += "DSC_PostalCode = '" + Quote(DSC_PostalCode) +"', ";
			Query += "DSC_City = '" + Quote(DSC_City) +"', ";
			Query += "DSC_telephone = '" + Quote(DSC_telephone) +"', ";
			Query += "DSC_email = '" + Quote(DSC_email) +"', ";
			Query += "COD_News = '" + Quote(COD_News) +"', ";
			Query += "DSC_NODE = '" + Quote(DSC_NODE) +"' ";
			Query += "WHERE id = " + Integer(id);
			if(Trace){oStreamWriter.WriteLine(DateTime.Now.ToLongDateString() + Query);}

			return Query;
		}
		public string ClientDelete(string id, 
			string COD_Client, 
			string DSC_Client, 
			string DSC_Street, 
			string DSC_Number, 
			string DSC_PostalCode, 
			string DSC_City, 
			string DSC_telephone, 
			string DSC_email, 
			string COD_News, 
			string DSC_NODE)
		{
			string Query = "DELETE FROM IS_Client ";
			Query += "WHERE id = " + Integer(id);
			if(Trace){oStreamWriter.WriteLine(DateTime.Now.ToLongDateString() + Query);}

			return Query;
		}
		public string MemberCardSelect()
		{
			 string Query = "SELECT * " +
						   "FROM IS_MemberCard";
			if(Trace){oStreamWriter.WriteLine(DateTime.Now.ToLongDateString() + Query);}
			return Query;
		}		
		public string ComputersSelect()
		{
			// One row per computer, with its count of invoice rows.
			string Query = "SELECT COUNT(*) AS Counter, Computer " + 
				"FROM IS_OnlineTime GROUP BY Computer";
			if(Trace){oStreamWriter.WriteLine(DateTime.Now.ToLongDateString() + Query);}
			return Query;
		}
		public string ComputersSelectOnline()
		{
			// Grouping on every selected column acts like DISTINCT over the open rows.
			string Query = "SELECT Computer,OnlineTime,Client FROM IS_OnlineTime WHERE (Status = 0) GROUP BY Computer,OnlineTime,Client";
			if(Trace){oStreamWriter.WriteLine(DateTime.Now.ToLongDateString() + Query);}
			return Query;
		}
		
		public string ComputersSelectInvoice(string Computer)
		{
			// HAVING on grouped columns filters like WHERE here, so each open invoice number for
			// the computer appears once.
			string Query = "SELECT Invoice_nr FROM IS_OnlineTime GROUP BY Status, Computer, Invoice_nr HAVING (Computer = '" + Quote(Computer) + "') AND (Status = 0)";
			if(Trace){oStreamWriter.WriteLine(DateTime.Now.ToLongDateString() + Query);}
			return Query;
		}
		
		
		public string ClientMemberCards(string Client_id)
		{
			string Query = "SELECT * FROM vIS_ClientMemberCards WHERE Client_id = " + Integer(Client_id);
	
			if(Trace){oStreamWriter.WriteLine(DateTime.Now.ToLongDateString() + Query);}
			return Query;
			
		}	
		/// <summary>
		/// Counts link rows that join the client to both a client card and a member card; 0 means
		/// the client has no such complete link.
		/// </summary>
		public string DeleteClientOk(string Client)
		{
			string Query = "SELECT  COUNT(*) AS Count " +
				"FROM IS_Client " +
                "INNER JOIN IS_Client_Card ON IS_Client.id = IS_Client_Card.Client_id " +
                "INNER JOIN IS_ClientCard ON IS_Client_Card.ClientCard_id = IS_ClientCard.id " +
                "INNER JOIN IS_MemberCard ON IS_Client_Card.MemberCard_id = IS_MemberCard.id " + 
				"WHERE (IS_Client.id = " + Integer(Client) + ")";
			if(Trace){oStreamWriter.WriteLine(DateTime.Now.ToLongDateString() + Query);}
			return Query;
		}	
		/// <summary>
		/// Same count, keyed on the member card instead of the client.
		/// </summary>
		public string DeleteCardOk(string Card)
		{
			string Query = "SELECT COUNT(*) AS Count " +
						"FROM IS_Client " +
                "INNER JOIN IS_Client_Card ON IS_Client.id = IS_Client_Card.Client_id " +
                "INNER JOIN IS_ClientCard ON IS_Client_Card.ClientCard_id = IS_ClientCard.id " +
                "INNER JOIN\tIS_MemberCard ON IS_Client_Card.MemberCard_id = IS_MemberCard.id " + 
				"WHERE     (IS_MemberCard.id = " + Integer(Card) + ")";
			if(Trace){oStreamWriter.WriteLine(DateTime.Now.ToLongDateString() + Query);}
			return Query;
		}	
		/// <summary>
		/// Lists the link rows for one client card, together with its remaining time and the member
		/// card's minutes.
		/// </summary>
		public string Is4DeleteClientCard(string id)
		{
			string Query = "SELECT IS_ClientCard.Client_id, " +
				"IS_ClientCard.TimeLeft, " +
				"IS_MemberCard.Minutes, " +
				"IS_Client_Card.Client_id AS Expr1, " +
				"IS_Client_Card.ClientCard_id, " +
				"IS_Client_Card.MemberCard_id, " +
				"IS_Client_Card.id " +
				"FROM IS_ClientCard " +
				"INNER JOIN IS_Client_Card ON IS_ClientCard.id = IS_Client_Card.ClientCard_id " +
				"INNER JOIN IS_MemberCard ON IS_Client_Card.MemberCard_id = IS_MemberCard.id " +
				"WHERE IS_Client_Card.ClientCard_id =" + Integer(id);
			if(Trace){oStreamWriter.WriteLine(DateTime.Now.ToLongDateString() + Query);}
			return Query;
		}	
		/// <summary>
		/// Deletes a row of the link table IS_Client_Card by that row's own id.
		/// </summary>
		public string DeleteClient_Card(string id)
		{
			string Query = "DELETE FROM IS_Client_Card " +
						   "WHERE id =" + Integer(id);
			if(Trace){oStreamWriter.WriteLine(DateTime.Now.ToLongDateString() + Query);}
			return Query;
		}
		/// <summary>
		/// Deletes the card row itself from IS_ClientCard, not a link row as DeleteClient_Card
		/// does.
		/// </summary>
		public string DeleteClientCard(string id)
		{
			string Query = "DELETE FROM IS_ClientCard " +
						   "WHERE id = " + Integer(id);
			if(Trace){oStreamWriter.WriteLine(DateTime.Now.ToLongDateString() + Query);}
			return Query;
		}
		/// <summary>
		/// Marks every command with exactly this text as done.
		/// </summary>
		public string CommandDone(string iCommand)
		{
			string Query = "UPDATE dbo.IS_Commands SET Done = 1" +
						" WHERE Command = '" + Quote(iCommand) + "'";
			if(Trace){oStreamWriter.WriteLine(DateTime.Now.ToLongDateString() + Query);}
			return Query;
		}
		public string SelectCommands()
		{
			string Query = "SELECT * FROM dbo.IS_Commands";
			if(Trace){oStreamWriter.WriteLine(DateTime.Now.ToLongDateString() + Query);}
			return Query;
		}
		/// <summary>
		/// Removes only rows already marked done, so CommandDone must run first for a command to be
		/// deleted.
		/// </summary>
		public string DeleteCommands(string iCommand)
		{
			string Query = "DELETE FROM dbo.IS_Commands" +
				" WHERE Command = '" + Quote(iCommand) + "' AND Done = 1";
			if(Trace){oStreamWriter.WriteLine(DateTime.Now.ToLongDateString() + Query);}
			return Query;
		}
		
		#endregion

		/// <summary>
		/// Reads settings as name/value pairs, with column 1 the name and column 2 the value. Only
		/// PerHour is picked up, and the reader is closed after.
		/// </summary>
		public void SetSettings()
		{
			// Uses the reader field and needs the connection settings in place. If no PerHour row
			// exists, PerHour keeps its previous value.
			oOleDbDataReader = ExecuteReaderOleDb(SettingsGet());
			while(oOleDbDataReader.Read())
			{
				switch(oOleDbDataReader[1].ToString())
				{
					case "PerHour":
						PerHour = oOleDbDataReader[2].ToString();
						break;
				}
			}
			oOleDbDataReader.Close();
		}
	}
}
