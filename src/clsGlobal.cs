/*
 * Parses the leading decimal digits of a string into a long.
 */
using System;

namespace IServer
{
	public class clsGlobal
	{
		public clsGlobal()
		{
		}
		
		public  long GetNumber(string String_With_Begin_Number)
		{
			int i = 0;
			// The appended text acts as a sentinel whose letter ends the digit loop, so 42abc
			// yields 42, and null or blank input yields 0.
			String_With_Begin_Number = String_With_Begin_Number + "end";
			string NR = "";
			if(String_With_Begin_Number.Trim() != "end")
			{
				for(char Character = String_With_Begin_Number[i];
					Character >= '0' && Character <= '9';
					Character = String_With_Begin_Number[i])
				{
					NR = NR + Character;
					i++;
				}
			}
			else
			{
				NR = "0";
			}
			return Convert.ToInt64(NR);
		}
	}

}
