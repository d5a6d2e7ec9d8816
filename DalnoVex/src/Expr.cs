/*
 * Parses an infix maths string into a tree of Node objects by recursive descent, then evaluates
 * that tree against this instance's variables. The chain is expr, term, factor, factoid, and each
 * rule pulls tokens from Lex and pushes back the one token that ends it. Operators and named
 * functions are looked up in the shared FunTable, and identifiers not found there become entries
 * in vars. Callers must construct, call parse and get 1, set variables with SetVar, then call
 * eval; eval before a successful parse returns NaN. integral evaluates one subtree many times
 * while rebinding x.
 */
using System;
using System.Collections;

namespace DalnoVex
{
	/// <summary>
	/// The main evaluation code for the dalnovex.
	/// </summary>
	public class Expr
	{

		/// <summary>
		/// Mutable holder, so a variable's value can change in vars after the tree is built; it
		/// starts as NaN, so an unset variable evaluates to NaN.
		/// </summary>
		public class Var
		{
			public double value;
			public Var()
			{
				value=Double.NaN;
			}
		}
		private FunTable funs;
		public Lex input;
		private Node parseTree;
		/// <summary>
		/// Eight positive offsets in the unit interval; integral uses each one both above and below
		/// the midpoint, giving sixteen evaluations.
		/// </summary>
		private static double[] abscissa={0.0950125098376374401853193354249580631303099293140189197274504514888645966772836641363443969374291244,
										   0.281603550779258913230460501460496106486830611767167624785515298411533646012882907822771748097133272,
										   0.458016777657227386342419442983577573940840879046077305710229204358773909248763958382885523301404967,
										   0.617876244402643748446671764048791018761921060378046293144554802381066624603499683006142731148969253,
										   0.755404408355003033895101194847442268006810840257958727572367408931167038932440900983939412174778316,
										   0.86563120238783174388046789771239131238954196239409883040951015957113217557409341077448922533018018,
										   0.944575023073232576077988415534608345594139356467023819027981589430252119749796989004599750574287693,
										   0.989400934991649932596154173450332627333775537099022737883321043007489037285999354693025355885177208};
		/// <summary>
		/// Paired with abscissa by index; both mirrored points of an offset share its weight.
		/// </summary>
		private static double[] weight={0.189450610455068496285396723208283105965777659716469372271232926403623189258776516886664745243851299,
										0.182603415044923588866763667969219936769487057012702754472884000707258037153071887415359653623974742,
										0.169156519395002538189312079030359962218548866351967200931276662465614693457487805340536811487666026,
										0.1495959888165767320815017305474785489013018698868646425627065587372214698102424575971261121569399,
										0.1246289712555338713835330861978484943282971135123332362589340735686476126333214559877008462708243444,
										0.09515851168249278480992510760989525436240685129972900745977181022056676945569363710227338063594233,
										0.06225352393864789286284383699591034350683422788453153141685109748853855352138202096226864827951439,
										0.0271524594117540948517805724560181035122382849313967471469417075728390999614684232978598993886182};
		/// <summary>
		/// Maps names to Var. factoid fills it whenever an identifier isn't in funs, so after parse
		/// it holds every variable the expression uses.
		/// </summary>
		private System.Collections.Hashtable vars;

		/// <summary>
		/// Creates the entry if absent, so setting a name the expression never uses does no harm;
		/// always returns 0.
		/// </summary>
		public int SetVar(string name, double val)
		{
			if(!vars.Contains(name))
				vars.Add(name,new Var());
			((Var)vars[name]).value=val;
			return 0;
		}
		/// <summary>
		/// An unknown name gives NaN, the same as a known variable that was never set.
		/// </summary>
		public double GetVar(string name)
		{
			if(vars.Contains(name))
				return ((Var)vars[name]).value;
			return Double.NaN;
		}
		public Expr(string inStr,FunTable funs)
		{
			input=new Lex(inStr);
			vars=new Hashtable();
			this.funs=funs;
			// The integral entry is added to the shared table once, so the parser knows it; eval
			// runs each Expr's own integral, since the entry is bound to the first Expr only.
			if(!funs.Contains("integral"))
				funs.Add("integral",new Func3Var("integral",new Fun3Var(integral)));
		}
		/// <summary>
		/// parseTree is set only when parse succeeds, so before that this returns NaN.
		/// </summary>
		public double eval()
		{
			if(parseTree!=null)
				return eval(parseTree);
			return Double.NaN;
		}
		double eval(Node node)
		{
			/*
			 * This function goes through the parse tree and determines what to do
			 * based on what type the node is.
			 */
			if(node==null)
				return Double.NaN;
			// The var case can't miss, because factoid registers each variable in vars before it
			// builds that variable's node.
			switch(node.type)
			{
				case NodeType.constant:
					return node.value;
				case NodeType.var:
					return ((Var)vars[node.name]).value;
				case NodeType.error:
					return Double.NaN;
				case NodeType.fun1:
					return  ((Func1Var)node.fun).eval(eval(node.first));
				case NodeType.fun2:
					return ((Func2Var)node.fun).eval(eval(node.first),eval(node.second));
				case NodeType.fun3:
					// Other three-argument functions get the unevaluated first subtree plus the
					// evaluated second and third arguments.
					if(node.fun.name=="integral")
						return integral(node.first,eval(node.second),eval(node.third));
					return ((Func3Var)node.fun).eval(node.first,eval(node.second),eval(node.third));
			}
			return Double.NaN;
		}
		/// <summary>
		/// Returns 1 on success. On failure it returns the lexer's character index negated, e.g.
		/// -5, to locate the error. Success needs the whole input consumed, so a stray trailing
		/// token such as the ')' in 2) fails.
		/// </summary>
		public int parse()
		{
			Node newNode = expr();
			if(newNode.type != NodeType.error && input.getToken() == "")
			{
				input.unGetToken();
				parseTree=newNode;
				return 1;
			}
			else
				return -input.charInd;
				
		}
		/// <summary>
		/// Sums and differences are left-associative: 1-2-3 builds subtract(subtract(1,2),3). A
		/// leading minus negates only the first term, so -2*3+1 becomes add(neg(multiply(2,3)),1).
		/// </summary>
		public Node expr()
		{
			string tok=input.getToken();
			// Only a minus is taken here; any other first token goes back to the lexer for term.
			if(tok != "-")
			{
				input.unGetToken();
			}
				
			
			Node newNode = term();
			if(newNode.type == NodeType.error)
				return newNode;

			if(tok == "-")
			{
				newNode = new Node(newNode);
				newNode.fun = (Func)funs["neg"];
			}
			tok = input.getToken();
			while( tok == "+" || tok == "-")
			{
				Node second = term();
				if(second.type == NodeType.error)
					return second;
				newNode=new Node(newNode,second);
				newNode.fun=( tok=="+" ?  (Func)funs["add"] : (Func)funs["subtract"]); 
				tok=input.getToken();
			}
			// Returns the token that ended the loop, e.g. ')', for the caller to match.
			input.unGetToken();
			return newNode;
		}
		/// <summary>
		/// Handles products and quotients. A factor that directly follows another factor counts as
		/// implicit multiplication, so 2x or 2(x+1) parse as multiply.
		/// </summary>
		Node term()
		{
			Node newNode=factor();
			if(newNode.type == NodeType.error)
				return newNode;
			string tok=input.getToken();
			// These tokens end a term or belong to an outer rule; '-1' is the lexer's mark for an
			// unrecognised character. Any other token is pushed back and read as an implied '*'.
			if(tok != "*" && tok != "/" && tok != "+" && tok != "-" && tok != "}" && tok != "" && tok != "-1" && tok != ")" && tok!="," && tok!="]" && tok!="|")
			{
				input.unGetToken();
				tok="*";
			}
			while(tok=="*" || tok=="/")
			{
				Node second=factor();
				if(second.type == NodeType.error)
					return second;
				newNode = new Node(newNode,second);
				newNode.fun = (tok=="*" ?  (Func)funs["multiply"] : (Func)funs["divide"]);
				tok=input.getToken();
				if(tok != "*" && tok != "/" && tok != "+" && tok != "-" && tok != "}" && tok != "" && tok != "-1" && tok != ")" && tok != "," && tok!="]" && tok!="|")
				{
					input.unGetToken();
					tok="*";
				}
			}
			input.unGetToken();
			return newNode;	
		}
		/// <summary>
		/// Accepts a single '^' whose exponent is a factoid, so 2^x+1 raises 2 to x only.
		/// </summary>
		Node factor()
		{
			Node newNode=factoid();
			if(newNode.type == NodeType.error)
				return newNode;
			string tok=input.getToken();
			if(tok != "^")
			{
				input.unGetToken();
			}
			else
			{
				Node second=factoid();
				if(second.type == NodeType.error)
					return second;
				newNode=new Node(newNode,second);
				newNode.fun=(Func)funs["pow"];
			}
			return newNode;
		}
		/// <summary>
		/// Parses atoms: bracketed expressions, unary minus, numbers and named constants, variables
		/// and function calls, each followed by any '!' suffixes.
		/// </summary>
		Node factoid()
		{
			Node ux,nfirst=null,second,third;
			Node power=null;
			string tok=input.getToken();
			if(tok=="")
				return new Node(NodeType.error);
			// '(' and '{' only group, '|' wraps the content in abs and '[' wraps it in floor. Each
			// opener must close with its own partner, so (1] is an error.
			if(tok=="(" || tok=="[" || tok=="{" || tok=="|")
			{
				string open=tok;
				nfirst=expr();
				if(nfirst.type==NodeType.error)
					return nfirst;
				tok=input.getToken();
				if(open=="("  && tok!=")" || open=="[" && tok!="]" || open=="{" && tok!="}" || open=="|" && tok!="|")
				{
					//--ERROR condition
					input.unGetToken();
					return new Node(NodeType.error);
				}
				if(open=="|")
				{
					nfirst=new Node(nfirst);
					nfirst.fun=(Func)funs["abs"];
				}
				else if(open=="[")
				{
					nfirst=new Node(nfirst);
					nfirst.fun=(Func)funs["floor"];
				}
				ux=nfirst;
			}
			else if(tok=="-")
			{
				// Unary minus takes one factoid with its factorials, so in 2*-3^2 the '^' applies
				// to neg(3): that part is 9 and the whole is 18.
				ux=factoid();
				if(ux.type==NodeType.error)
					return ux;
				ux=new Node(ux);
				ux.fun=(Func)funs["neg"];
			}
			else if(tok=="pi" || tok=="e" || tok=="E" || tok=="nan" || tok=="infinity" || Char.IsDigit(tok[0]) || tok[0]=='.')
			{
				// The lexer emits 'E' as its own token, while 'e' must stand alone as an
				// identifier. A number is parsed with the invariant culture, so '.' is always the
				// decimal point.
				ux=new Node(NodeType.constant);
				ux.value=(tok=="pi" ? Math.PI : (tok=="e" || tok=="E" ? Math.E : (tok=="nan" ? Double.NaN : (tok=="infinity" ?  Double.PositiveInfinity  : Double.Parse(tok,System.Globalization.CultureInfo.InvariantCulture)))));
			}
			else
			{
				int num=0;
				// Any other non-letter token, such as ')' or '-1', is pushed back and reported as
				// an error.
				if(!Char.IsLetter(tok[0]))
				{
					input.unGetToken();
					return new Node(NodeType.error);
				}
				string tok1=tok;
				//--special case:  tok1 is a variable
				if(!funs.Contains(tok1))
				{		
					// Names not in the function table become variables, registered with NaN so
					// eval can read them later.
					if(!vars.Contains(tok1))
						vars.Add(tok1,new Var());
					ux=new Node(NodeType.var);
					ux.name=tok1;
					goto factorials;
				}				
				//-- special case: functions and exponents
				tok=input.getToken();
				// A power written between the name and the parenthesis applies to the result:
				// sin^2(x) becomes pow(sin(x),2).
				if(tok=="^"){
					power = factoid();
					if(power.type == NodeType.error)
						return power;
					tok=input.getToken();
				}
				// Every function name needs a parenthesised argument list, so a bare sin is an
				// error.
				if(tok!="(")
				{
					input.unGetToken();
					return new Node(NodeType.error);
				}
				nfirst=expr();
				if(nfirst.type==NodeType.error)
					return nfirst;
				num++;
				tok=input.getToken();
				if(tok==",")
				{
					second=expr();
					if(second.type==NodeType.error)
						return second;
					num++;
					tok=input.getToken();
					if(tok==",")
					{
						third=expr();
						if(third.type==NodeType.error)
							return third;
						num++;
						tok=input.getToken();
					}
					else
						third=null;
				}
				else
				{
					second=null;
					third=null;
				}
				if(tok!=")")
				{
					input.unGetToken();
					return new Node(NodeType.error);
				}
				Func f=(Func)funs[tok1];
				// The argument count must equal the function's nvar, so max(1) or sin(1,2) fail
				// here.
				if(f.nvar!=num)
					return new Node(NodeType.error);
				if(num==1)
					ux=new Node(nfirst);
				else if(num==2)
					ux=new Node(nfirst,second);
				else ux=new Node(nfirst,second,third);
				ux.fun=f;
				if(power!=null)
				{
					ux=new Node(ux,power);
					ux.fun=(Func)funs["pow"];
				}

			}
			// Postfix factorials nest from the inside out: 3!! is factorial(factorial(3)).
			// Variables jump straight here.
			factorials:
			tok=input.getToken();
			while(tok=="!")
			{
				ux=new Node(ux);
				ux.fun=(Func)funs["factorial"];
				tok=input.getToken();		
			}
			input.unGetToken();
			return ux;

		}
		/// <summary>
		/// Integrates the subtree over [a,b] in x only. Each offset maps to (a+b)/2 ±
		/// (b-a)/2·abscissa[i], the weighted values are summed, and the total is scaled by (b-a)/2.
		/// The caller's x is saved and restored afterwards; if x was unset, it stays registered
		/// holding NaN.
		/// </summary>
		public double integral(Node fun,double a,double b)
		{
			double integral=0;			
			double save=GetVar("x");
			for(int i=0;i<8;i++)
			{
				SetVar("x",(b-a)*abscissa[i]/2+(a+b)/2);
				double tot=eval(fun)*weight[i];
				SetVar("x",-(b-a)*abscissa[i]/2+(a+b)/2);
				tot+=eval(fun)*weight[i];
				integral+=tot;
			}
			SetVar("x",save);
			return integral*(b-a)/2;
		}
	}
}
