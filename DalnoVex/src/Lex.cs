using System;

namespace DalnoVex
{
	/// <summary>
	/// Splits an input string into tokens for the parser.
	/// </summary>
	public class Lex
	{
		private string inputStr;
		private string lastToken;
		private string saveToken;
		public int charInd;
		
		public Lex(string input)
		{
			/* initialize the variables to give an empty 
			 * state.  Then set inputStr to the input string.
			 */
			this.lastToken="";		
			this.saveToken="";
			this.charInd=0;
			this.inputStr=input;
		}
		/// <summary>
		/// Only one token can be pushed back. It is the last one returned, and a second call
		/// restores the same token again.
		/// </summary>
		public void unGetToken()
		{
			/*
			 * This puts the last token back onto the input string in order
			 * so that it can check again to see what went wrong.  
			 * this function must execute AFTER a getToken function...
			 * Basically this does error checking to see what token ended
			 * up incorrectly.
			 */
			this.lastToken=this.saveToken;
		}
		public string getToken()
		{
			string token;
			/*
			 * This identifies if a saved token exists and returns it if it
			 * exists.  If not, then this will get the next token in the
			 * input string and returns that to the parser.  If there are no such
			 * characters, then return an empty string.
			 */
			if(this.lastToken!="")
			{
				string ss=this.lastToken;
				this.lastToken="";
				return ss;
			}
			
			while(charInd<inputStr.Length && (inputStr[charInd]==' ' || inputStr[charInd]=='\t'))
			{
				charInd++;
			}
			
			if(charInd >= inputStr.Length)
			{
				this.saveToken="";
				return "";
			}
			char ch=inputStr[charInd++];
			// 'x' and 'E' are always one-character tokens, so "xy" becomes x followed by y.
			if(ch=='x' || ch =='E' || ch == '+' || ch == '-' || ch == '*' || ch == '/' || ch == '^' || ch == ')' || ch == '(' || ch==','|| ch == '[' || ch==']' || ch=='{' || ch=='}' || ch=='!' || ch=='|')
			{
				this.saveToken=""+ch;
				return ""+ch;
			}
			if(Char.ToLower(ch)=='p' && charInd<inputStr.Length && Char.ToLower(inputStr[charInd])=='i')
			{
				charInd++;
				this.saveToken="pi";
				return "pi";
			}
			if(Char.ToLower(ch)=='n' && charInd+1<inputStr.Length && Char.ToLower(inputStr[charInd])=='a' && Char.ToLower(inputStr[charInd+1])=='n')
			{
				charInd+=2;
				this.saveToken="nan";
				return "nan";
			}
			// "dne" is another spelling of nan.
			if(Char.ToLower(ch)=='d' && charInd+1<inputStr.Length && Char.ToLower(inputStr[charInd])=='n' && Char.ToLower(inputStr[charInd+1])=='e')
			{
				charInd+=2;
				this.saveToken="nan";
				return "nan";
			}
			// "inf" alone does not match and is read as an identifier.
			if(Char.ToLower(ch)=='i' && charInd+6<inputStr.Length && Char.ToLower(inputStr[charInd])=='n'
				&& Char.ToLower(inputStr[charInd+1])=='f' && Char.ToLower(inputStr[charInd+2])=='i'
				&& Char.ToLower(inputStr[charInd+3])=='n' && Char.ToLower(inputStr[charInd+4])=='i'
				&& Char.ToLower(inputStr[charInd+5])=='t' && Char.ToLower(inputStr[charInd+6])=='y')
			{
				charInd+=7;
				this.saveToken="infinity";
				return "infinity";
			}


			if(Char.IsDigit(ch) || ch=='.')
			{

				bool decimalPoint=(ch=='.');
				token=""+ch;
				while(charInd<inputStr.Length)
				{
					ch=inputStr[charInd];
					// Only the first '.' is taken, so "1.2.3" becomes "1.2" followed by ".3".
					if(Char.IsDigit(ch) || (ch=='.' && !decimalPoint))
					{
						token+=ch;
						if(ch=='.') decimalPoint=true;
						charInd++;
					}
					else
					{
						if(ch=='e' || ch=='E')
						{
							string saveString=token;
							int saveInd=charInd;	
							token+=ch;
							
							charInd++;
							if(charInd<inputStr.Length)
							{
								ch=inputStr[charInd];
								if(ch=='+' || ch=='-')
								{
									token+=ch;
									charInd++;
									if(charInd<inputStr.Length)
									{
										ch=inputStr[charInd];
									}
									else
									{
										this.saveToken="-1";
										return "-1";
									}
								}
								bool hasValidExponent=false;
								while(ch>='0' && ch<='9')
								{
									hasValidExponent=true;
									token+=ch;
									charInd++;
									if(charInd<inputStr.Length)
									{
										ch=inputStr[charInd];
									}
									else
											break;
								}
								// With no exponent digits, the token and position roll back, so
								// "2e" gives "2" followed by a separate "e".
								if(!hasValidExponent)
								{
									token=saveString;
									charInd=saveInd;
								}
								break;
							}
							// An 'e' at the very end of a number, or a sign with nothing after it,
							// yields the error token "-1".
							this.saveToken="-1";
							return "-1";
						}
						else
							break;
					}
				}
				this.saveToken=token;
				return token;
			}
			if(Char.IsLetter(ch))
			{
				token=""+ch;
				while(charInd<inputStr.Length)
				{
					ch=inputStr[charInd];
					// Only lowercase letters, digits and '_' continue a name; an uppercase letter
					// ends it.
					if((ch>='a' && ch <='z') || (ch >='0' && ch<='9') || ch=='_')
					{
						token+=ch;
						charInd++;
					}
					else
						break;
				}
				this.saveToken=token;
				return token;
			}
			// "-1" is the error token for any character not handled above.
			this.saveToken="-1";	
			return "-1";
		}
	}
}
