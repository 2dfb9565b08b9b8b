/*
 * Supplies fixed text blocks for printed output. Header, Head, Footer and the one-line labels are
 * narrow pieces for a receipt, and the Report methods are wide pieces for a report. Every method
 * builds a new string on each call and keeps no state. Multi-line blocks end each line with CRLF,
 * and each label returns a caption ending in a space so the caller can append a value.
 */
namespace IServer
{
	public class clsPrint
	{
		public clsPrint()
		{}
	
		public string Header()
		{
			string Header = "------------------------------------\r\n"; 
			Header += "        Example Cafe\r\n";
			Header += " Main Street 1 - 0000AA TOWN\r\n";
			Header += "    000-0000000 / 0600000000\r\n";
			Header += "------------------------------------\r\n"; 
			return Header;
		}
	
		public string Head()
		{
			string Head = "------------------------------------\r\n"; 
			// Column captions framed by two dash rules of the receipt width.
			Head += "aant.   omschijving         bedrag\r\n";
			Head += "------------------------------------\r\n"; 
			return Head;
		}
		public string toPay()
		{
			// Returned without a line break, so the caller decides what follows and where the
			// total goes.
			return "Totaal te betalen :       Euro";
		}
		public string Invoice()
		{
			// Each label ends with a space so the value can be appended directly after it.
			return "Invoice : ";
		}
		public string PrintDate()
		{
			return "PrintDate : ";
		}
		public string Computer()
		{
			return "Computer : ";
		}
		public string MemberName()
		{
			return "Member Name : ";
		}
		public string MemberCard()
		{
			return "Member Card : ";
		}
		public string Footer()
		{
			string Footer = "------------------------------------\r\n"; 
			Footer += "------www.cafe.example--------------\r\n";
			Footer += "------info@cafe.example-------------\r\n";
			Footer += "------www.vendor.example------------\r\n";
			// After the closing rule, eight more line breaks leave eight empty lines below the
			// footer text.
			Footer += "------------------------------------\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n"; 
			return Footer;
		}
		
		public string ReportHeader()
		{
			// Report blocks use a longer dash rule than the receipt blocks, and the centred lines
			// get their placement from leading spaces alone.
			string Header = "-------------------------------------------------------------------------------------------------------\r\n"; 
			Header += "                                               Example Cafe\r\n";
			Header += "                                       Main Street 1 - 0000AA TOWN\r\n";
			Header += "                                          000-0000000 / 0600000000\r\n";
			Header += "-------------------------------------------------------------------------------------------------------\r\n"; 
			return Header;
		}
		public string ReportHead()
		{
			string Header = "-------------------------------------------------------------------------------------------------------\r\n"; 
			// Captions for the report body; ReportHeadUse and ReportHeadMembers use the same frame
			// with other captions.
			Header += "Member                   Computer              Time     Value\r\n";
			Header += "-------------------------------------------------------------------------------------------------------\r\n"; 
			return Header;
		}
		public string ReportHeadUse()
		{
			string Header = "-------------------------------------------------------------------------------------------------------\r\n"; 
			Header += "Member                   Extra                      Value\r\n";
			Header += "-------------------------------------------------------------------------------------------------------\r\n"; 
			return Header;
		}
		public string ReportHeadMembers()
		{
			string Header = "-------------------------------------------------------------------------------------------------------\r\n"; 
			Header += "Member               Date                     Card                      Tot Min    Value   Time Left\r\n";
			Header += "-------------------------------------------------------------------------------------------------------\r\n"; 
			return Header;
		}
		public string ReportFooter()
		{
			string Footer = "-------------------------------------------------------------------------------------------------------\r\n"; 
			Footer += "------------------------------------------www.cafe.example---------------------------------------------\r\n";
			Footer += "------------------------------------------info@cafe.example--------------------------------------------\r\n";
			Footer += "------------------------------------------www.vendor.example-------------------------------------------\r\n";
			// As with Footer, eight empty lines follow the closing rule.
			Footer += "-------------------------------------------------------------------------------------------------------\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n"; 
			return Footer;
		}
	}
}
