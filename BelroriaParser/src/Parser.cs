/*
 * Turns a text formula into a number in three stages that share this object's fields. Parse
 * lowercases and compresses the text, then scans it into infix_expr with a three-state scanner;
 * GetTokenType classifies each symbol and matches brackets on brackStack. Parse then checks
 * syntax, folds prefix signs and calls GetPostfix, which reorders the tokens into postfix_expr by
 * shunting yard. EvaluatePostfix runs that list on a stack through Evaluate and EvaluateFunction
 * and stores the figure that Result reads. Problems set the Error flag and an HTML ErrorMsg
 * instead of throwing, and the variables list outlives each Parse, so an assignment carries into
 * later expressions.
 */
using System;
using System.Collections;
namespace BelroriaParser
{
    /// <summary>
    /// All fields are per-instance state that the methods hand to one another, so one Parser holds
    /// one expression at a time. A second Parse replaces the token lists and the bracket stack but
    /// keeps the variables and the trace text.
    /// </summary>
    public class Parser
    {
        //=================================================
        protected string line_num;
        /// <summary>
        /// Text form of the ans_Part argument to Parse. PrintError shows it as the part number, or
        /// switches to the error-bound wording when it is "0".
        /// </summary>
        protected string ansPart;
        /// <summary>
        /// Error flag behind the Error property. Parse, GetPostfix and EvaluatePostfix each clear
        /// it on entry, and Parse's resolution loop also borrows it as a "name already known"
        /// marker before GetPostfix clears it again.
        /// </summary>
        protected bool flag = false;
        /// <summary>
        /// Set when the expression starts with '-' directly before something that is not a plain
        /// value or variable. The sign token is then dropped, and Result negates the final figure
        /// instead.
        /// </summary>
        protected bool flag_op = false;
        /// <summary>
        /// Token kinds. Unknown is what a caller presets before GetTokenType and Error is what it
        /// returns on rejection. Result marks a figure produced by Evaluate or EvaluateFunction,
        /// and Unary marks a prefix '-' that was kept as an operator instead of being folded into a
        /// value.
        /// </summary>
        protected enum Type
        {
            Variable,
            Value,
            Operator,
            Function,
            Result,
            LeftBracket,
            RightBracket,
            Comma,
            Error,
            Unary,
            Unknown
        };
        /// <summary>
        /// A value type, so a Token cast out of an ArrayList is a copy. Any change must be written
        /// back into the list, as Parse and Evaluate do. position is the 1-based index (i + 1) into
        /// the lowercased, space-stripped string.
        /// </summary>
        protected struct Token
        {
            public string name;
            public double value;
            public Type type;
            public int position;
        };

        //======================
        protected string ErrorMsg = "";
        /// <summary>
        /// True after Parse or EvaluatePostfix met a problem; ErrorMessage then holds the HTML
        /// text. EvaluatePostfix clears it on entry, so it must be read after Parse before
        /// evaluation starts.
        /// </summary>
        public bool Error
        {
            get
            {
                return flag;
            }
        }
        public string ErrorMessage
        {
            get
            {
                return ErrorMsg;
            }
        }
        /// <summary>
        /// Running HTML trace of the infix and postfix lists, rearrangements and each evaluated
        /// step. Parse, Rearrange, GetPostfix, EvaluatePostfix and Evaluate only append to it, so
        /// setting Text is the only way to empty it.
        /// </summary>
        protected string temp_result = "";
        public string Text
        {
            get
            {
                return temp_result;
            }
            set
            {
                temp_result = value;
            }
        }
        protected double end_result = 0;
        /// <summary>
        /// Negation happens here when a leading '-' was stripped. For "-(2+3)*4" the sign token is
        /// removed, the postfix list computes 20, and Result returns -20.
        /// </summary>
        public double Result
        {
            get
            {
                if( flag_op )
                    return (-end_result );
                else
                    return end_result;
            }
        }
        /// <summary>
        /// Builds a new list on every read, in the order names were first met. Var_Value walks the
        /// same list, so index i of both refers to the same variable.
        /// </summary>
        public ArrayList Var_Name
        {
            get
            {
                ArrayList al = new ArrayList();
                foreach( Token tok in variables )
                    al.Add(tok.name);
                return al;
            }
        }
        /// <summary>
        /// The values as last stored: the value given when Parse first met the name (0 for a user
        /// name, the constant for pi, e and the like), or the value last written by an '=' in
        /// Evaluate.
        /// </summary>
        public ArrayList Var_Value
        {
            get
            {
                ArrayList al = new ArrayList();
                foreach ( Token tok in variables )
                    al.Add(tok.value);
                return al;
            }
        }
        /// <summary>
        /// Subtracts one from the position it is given, so the 1-based positions callers pass show
        /// as 0-based indexes into the compressed text. It only writes ErrorMsg; every caller
        /// raises flag itself.
        /// </summary>
        protected void PrintError( string errMsg , int position)
        {
            if (ansPart != "0")
                ErrorMsg = "<font color=\"red\">" + errMsg + "<br />" +
                "Ans_Part:&nbsp;" + ansPart +
                "&nbsp;&nbsp;Position:&nbsp;" + (position - 1) + ".</font>";
            else
                ErrorMsg = "<font color=\"red\">" + errMsg + "<br />" +
                "Error in error bound value." +
                "&nbsp;&nbsp;Position:&nbsp;" + (position - 1) + ".</font>";


        }
        /// <summary>
        /// Classifies one token by its name and returns the updated copy; the caller presets type
        /// to Unknown, or to Function when the name was followed by '('. Opening brackets are
        /// pushed on brackStack, and a closer pops only when the top opener is of the same kind. A
        /// closer with an empty stack or a different opener on top, and any unlisted name, comes
        /// back as Error with flag and ErrorMsg set.
        /// </summary>
        protected Token GetTokenType( Token token )
        {
            string tmp = "";
            switch ( token.name )
            {
                case "," :
                    token.type = Type.Comma;
                    break;

                case "(" :
                    token.type = Type.LeftBracket;
                    // The pushed copy keeps its position, so Parse can name the place of a bracket
                    // still open at the end of the scan.
                    brackStack.Push(token);
                    break;

                case ")" :
                    // A closer with nothing open, as in "2)", is rejected before the stack is
                    // peeked.
                    if ( brackStack.Count == 0 )
                    {
                        flag = true;
                        PrintError("Invalid syntax - bracket mismatch!!" , token.position - 1 );
                        token.type = Type.Error;
                        return token;
                    }
                    // Kinds must pair up: in "(2]" the top of the stack is "(" while the closer is
                    // "]", so the token is rejected.
                    tmp = ((Token)brackStack.Peek()).name;
                    if (tmp.Equals("("))
                        brackStack.Pop();
                    else
                    {
                        flag = true;
                        PrintError("Invalid syntax - bracket mismatch!!", token.position - 1);
                        token.type = Type.Error;
                        return token;
                    }
                    token.value = 0;
                    token.type = Type.RightBracket;
                    break;

                case "[" :
                    token.value = 0;
                    token.type = Type.LeftBracket;
                    brackStack.Push(token);
                    break;

                case "]" :
                    if ( brackStack.Count == 0 )
                    {
                        flag = true;
                        PrintError("Invalid syntax - bracket mismatch!!" , token.position );
                        token.type = Type.Error;
                        return token;
                    }
                    tmp = ((Token)brackStack.Peek()).name;
                    if (tmp.Equals("["))
                        brackStack.Pop();
                    else
                    {
                        flag = true;
                        PrintError("Invalid syntax - bracket mismatch!!", token.position);
                        token.type = Type.Error;
                        return token;
                    }
                    token.value = 0;
                    token.type = Type.RightBracket;
                    break;

                case "{" :
                    token.value = 0;
                    token.type = Type.LeftBracket;
                    brackStack.Push(token);
                    break;

                case "}" :
                    if ( brackStack.Count == 0 )
                    {
                        flag = true;
                        PrintError("Invalid syntax - bracket mismatch!!" , token.position );
                        token.type = Type.Error;
                        return token;
                    }
                    tmp = ((Token)brackStack.Peek()).name;
                    if (tmp.Equals("{"))
                        brackStack.Pop();
                    else
                    {
                        flag = true;
                        PrintError("Invalid syntax - bracket mismatch!!", token.position);
                        token.type = Type.Error;
                        return token;
                    }
                    token.value = 0;
                    token.type = Type.RightBracket;
                    break;

                case "^" :
                case "*" :
                case "/" :
                case "%" :
                case "+" :
                case "-" :
                // '=' is an ordinary binary operator here. GetPrecedence ranks it lowest apart
                // from the comma, and GetPostfix never lets it pop other operators, so an
                // assignment is applied last.
                case "=" :
                    token.type = Type.Operator;
                    break;

                // '!' is typed as a function but written after its operand. "3!" becomes the
                // tokens 3 and !, the postfix list is 3 !, and evaluation gives 6.
                case "!" :      //factorial function
                case "combin" :    //combin function
                //trignometric functions
                case "cos" :    //Cosine function
                case "sec" :    //Secant function
                case "sin" :    //Sine function
                case "cosec" :    //Cosecant function
                case "csc" :    //Cosecant function
                case "tan" :    //Tangent function
                case "cot" :    //Cotangent function
                //Hyperbolic functions
                case "cosh" :   //Cosine hyperbolic function
                case "sech" :   //Secant hyyperbolic function
                case "sinh" :   //Sine hyperbolic function
                case "csch" :   //Cosecant hyperbolic function
                case "tanh" :   //Tangent hyperbolic function
                case "coth" :   //cotangent hyperbolic function
                //arc trignometric functions
                case "arccos" :  //arc-cosine function
                case "arcsec" :  //arc-secant function
                case "arcsin" :  //arc-sine function
                case "arccsc" :  //arc-cosec function
                case "arctan" :  //arc-tangent function
                case "arccot" :  //arc-cotangent function
                case "arctan2" :  //arc-tangent2 function
                //arc hyperbolic functions
                case "arccosh" :  //arc-cosine hyperbolic function
                case "arcsech" :  //arc-secant hyperbolic function
                case "arcsinh" :  //arc-sine hyperbolic function
                case "arccsch" :  //arc-cosec hyperbolic function
                case "arctanh" :  //arc-tan hyperbolic function
                case "arccoth" :  //arc-cot hyperbolic function
                //Other mathematical functions available for use
                case "log" :    //Log function
                case "ln" :     //natural log function
                case "logn" :     //log to a given base function
                case "sqrt":    //Sqrt function
                case "abs":     //Abs function
                case "exp":     //Exp function
                case "ceiling" :      //ceiling Function = ciel
                case "ceil":
                case "floor" :     //floor funciton
                case "max":     //Max Function
                case "min":     //Min Function
                case "round":   //Round function
                    // Each name typed Function here needs a matching case in EvaluateFunction; a
                    // name missing there is reported as not found at evaluation time.
                    token.type = Type.Function;
                    break;

                case "dne" :    //does not exist - used for Undefined values
                    // "dne" is renamed to "nan", so both spellings share one entry in variables
                    // and '=' refuses both as constants.
                    token.name = "nan";
                    token.value = double.NaN;
                    token.type = Type.Variable;
                    break;
                
                case "nan" :    //does not exist - used for Undefined values
                    token.value = double.NaN;
                    token.type = Type.Variable;
                    break;
                
                case "pi" :     //Greek letter PI
                    token.value = Math.PI;
                    token.type = Type.Variable;
                    break;

                case "e" :      //exponent value or 2.7182
                    token.value = Math.E;
                    token.type = Type.Variable;
                    break;

                case "infinity" :   //represents infinity value
                    token.value = double.PositiveInfinity;
                    token.type = Type.Variable;
                    break;

                // User variable names land here as well as stray symbols. For a name not followed
                // by '(', Parse turns this Error back into Variable; the raised flag is cleared
                // again by the resolution loop and GetPostfix.
                default :   //User Defined Values and erraneous input
                    if (token.type == Type.Function)
                    {
                        PrintError( "Invalid function!!", token.position);
                    }
                    else
                    {
                        PrintError( "Invalid syntax - unknown character(s)!!" , token.position );
                    }
                    flag = true;
                    token.type = Type.Error;
                    return token;
            }
            return token;
        }
        /// <summary>
        /// Rebuilds infix_expr and postfix_expr for one expression and stops at the first problem
        /// with flag set. The scan emits tokens and checks neighbouring characters. A second pass
        /// rearranges function powers, resolves variables and rejects juxtaposed operands. A third
        /// pass deals with prefix signs. On success it calls GetPostfix itself, so a caller runs
        /// EvaluatePostfix next.
        /// </summary>
        public void Parse(string expression, int line, int ans_Part)
        {
            Token tok = new Token();

            string word = "";
            int state = 1;
            int pos = 0;
            int startPos = 0, endPos = 0;
            bool flag_indecimal = false;
            flag = false;   //Flag to show presence of error
            ErrorMsg = "<font color=\"red\">Unknown Error Occured!!</font>";
            // The variables list and the trace text are deliberately left as they are, so earlier
            // assignments stay visible to this expression.
            infix_expr.Clear();
            postfix_expr.Clear();
            flag_op = false;
            brackStack.Clear();
            line_num = line.ToString();
            ansPart = ans_Part.ToString();
            //===================================

            //Convert all uppercase letters to lower case
            expression = expression.ToLower();

            //Remove leading and trailing whitespaces
            expression = expression.Trim();

            //Remove all white spaces and '?' characters from string for conressing string
            while ((pos = expression.IndexOf(' ')) != -1 || (pos = expression.IndexOf('?')) != -1)
                    expression = expression.Remove(pos, 1);

            // Three-state scanner. State 1 sits between tokens, state 2 is inside a number and
            // state 3 inside a name. word collects the current number or name and startPos keeps
            // its 1-based start. A word is emitted only when the character after it arrives, so a
            // word still open at the end is handled after the loop.
            pos = 0;
            for (int i = 0 ; i < expression.Length ; i++ )
            {
                // pos is the 1-based index of the current character, so expression[pos] below is
                // the next character. It exists only while pos is less than Length, which each
                // check tests first.
                pos = i + 1;

                switch ( state )
                {
                    case 1 :
                        // Digits or '.' start a number. flag_indecimal records that a number has
                        // begun and is not cleared again during this scan.
                        if ( char.IsNumber( expression[ i ] ) || expression[i] == '.' )
                        {
                            state = 2;
                            if ( word == "" )
                            {
                                startPos = pos;
                                flag_indecimal = true;
                            }
                            word += expression [ i ];
                            break;
                        }
                        else if ( char.IsLetter( expression[ i ] ) )
                        {
                            state = 3;
                            if ( word == "" )
                            {
                                startPos = pos;
                            }
                            else
                            {
                                if ( flag_indecimal &&  expression[i] != 'e' )
                                {
                                    flag = true;
                                    tok.type = Type.Error;
                                    PrintError( "Invalid syntax!!" , pos );
                                    return;
                                }
                            }
                            word += expression[ i ];
                            break;
                        }
                        else
                        {
                            // Any other character is a one-character token, such as an operator,
                            // bracket or comma, and is classified at once.
                            tok.name = expression[ i ].ToString();
                            tok.value = 0;
                            tok.position = pos;
                            tok.type = Type.Unknown;
                            tok = GetTokenType( tok );

                            //Check for exceptions..................
                            if ( tok.type == Type.Operator && ( pos == expression.Length || expression[pos] == ')' || expression[pos] == '}' || expression[pos] == ']' ) )
                            {
                                flag = true;
                                tok.type = Type.Error;
                                PrintError( "Invalid syntax!!" , ++pos );
                                return ;
                            }
                            //Check for exceptions..................
                            if ( tok.type == Type.LeftBracket && pos != expression.Length && ( expression[pos] == ')' || expression[pos] == ']' || expression[pos] == '}' ) )
                            {
                                flag = true;
                                tok.type = Type.Error;
                                PrintError( "Invalid syntax - No Values!!" , ++pos );
                                return ;
                            }

                            //Check for exceptions for factorial............
                            if (tok.name == "!" && pos != expression.Length)
                            {
                                if (char.IsNumber(expression[pos]))
                                {
                                    flag = true;
                                    tok.type = Type.Error;
                                    PrintError("Invalid syntax!!", ++pos);
                                    return;
                                }
                            }
                            //===========================================

                            if ( tok.type == Type.Error )
                                return;

                            infix_expr.Add( tok );
                        }
                        break;
                    
                    case 2 :
                        if ( char.IsNumber( expression[ i ] ) || expression[i] == '.' || expression[i] == 'e' )
                        {
                            // An exponent 'e' must follow a digit, so "2.e5" is rejected while
                            // "2e5" continues as one number.
                            if (expression[i] == 'e')
                            {
                                if (expression[i - 1] == '.' || !(char.IsNumber(expression[i - 1])))
                                {
                                    flag = true;
                                    tok.type = Type.Error;
                                    PrintError("Invalid syntax!!", pos);
                                    return;
                                }
                            }                
                            // A second '.', or one in the exponent, makes no number.
                            if (expression[i] == '.' && word.IndexOfAny(new char[] { '.', 'e' }) != -1)
                            {
                                flag = true;
                                tok.type = Type.Error;
                                PrintError("Invalid syntax!!", pos);
                                return;
                            }
                            word += expression[ i ];
                            break;
                        }
                        else if (expression[i-1]=='e' && (expression[i] == '-' || expression[i] == '+'))
                        {
                            if (pos == expression.Length || !(char.IsNumber(expression[pos])))
                            {
                                flag = true;
                                tok.type = Type.Error;
                                PrintError("Invalid syntax!!", ++pos);
                                return;
                            }
                            word += expression[i];
                            break;
                        }
                        else if ( !char.IsLetter( expression [ i ] ) )
                        {
                            state = 1;
                            tok.name = word;
                            tok.value = double.Parse(word, System.Globalization.CultureInfo.InvariantCulture);
                            tok.position = startPos;
                            tok.type = Type.Value;
                            infix_expr.Add(tok);

                            tok.name = expression[ i ].ToString();
                            tok.value = 0;
                            tok.position = pos;
                            tok.type = Type.Unknown;
                            tok = GetTokenType( tok );

                            //Check for exceptions..................
                            if ( tok.type == Type.LeftBracket && pos != expression.Length && ( expression[pos] == ')' || expression[pos] == ']' || expression[pos] == '}' ) )
                            {
                                flag = true;
                                tok.type = Type.Error;
                                PrintError( "Invalid syntax - No Values!!" , ++pos );
                                return ;
                            }
                            
                            if (tok.type == Type.Operator && (pos == expression.Length || expression[pos] == ')' || expression[pos] == '}' || expression[pos] == ']'))
                            {
                                flag = true;
                                tok.type = Type.Error;
                                PrintError("Invalid syntax!!", ++pos);
                                return;
                            }

                            //Check for exceptions for factorial............
                            if (tok.name == "!" && pos != expression.Length)
                            {
                                if (char.IsNumber(expression[pos]))
                                {
                                    flag = true;
                                    tok.type = Type.Error;
                                    PrintError("Invalid syntax!!", ++pos);
                                    return;
                                }
                            }
                            //===========================================

                            if ( tok.type == Type.Error )
                                return;

                            infix_expr.Add(tok);

                            word="";
                            break;
                        }
                        else if ( char.IsLetter( expression [ i ] ) && flag_indecimal )
                        {
                            flag = true;
                            tok.type = Type.Error;
                            PrintError( "Invalid syntax!!" , pos );
                            return;
                        }
                        break;
                    // Names may hold digits after their first letter, which is how "arctan2" or a
                    // variable such as "x2" is read whole.
                    case 3 :
                        if ( char.IsLetterOrDigit( expression[i] ) )
                        {
                            if ( word == "" )
                                startPos = pos;
                            word += expression[ i ];
                            break;
                        }
                        else
                        {
                            state = 1;
                            tok.name = word;
                            tok.value = 0;
                            tok.position = startPos;

                            //Check for exceptions..................
                            if (expression[i] == '{' || expression[i] == '[')
                            {
                                flag = true;
                                tok.type = Type.Error;
                                PrintError("Invalid syntax for a function call!!<br />Use '(' instead.", pos);
                                return;
                            }
                            else if (expression[i] == '(')
                            {
                                tok.type = Type.Function;
                                tok = GetTokenType( tok );                             
                                if ( tok.type == Type.Error )
                                    return;
                            }
                            else
                            {
                                // Otherwise constants get their values and any other unlisted name
                                // becomes a user variable with value 0 for now. A known function
                                // name written without '(' keeps the type Function.
                                tok.type = Type.Unknown;
                                tok = GetTokenType( tok );
                                //if this is a user defined variable
                                if (tok.type == Type.Error)
                                    tok.type = Type.Variable;
                            }
                            infix_expr.Add(tok);

                            // The character that ended the name is classified and checked just as
                            // in state 1.
                            tok.name = expression[ i ].ToString();
                            tok.value = 0;
                            tok.position = pos;
                            tok.type = Type.Unknown;
                            tok = GetTokenType( tok );

                            //Check for exceptions..................
                            if ( tok.type == Type.LeftBracket && pos != expression.Length && ( expression[pos] == ')' || expression[pos] == ']' || expression[pos] == '}' ) )
                            {
                                flag = true;
                                tok.type = Type.Error;
                                PrintError( "Invalid syntax - No Values!!" , ++pos );
                                return ;
                            }
                            if (tok.type == Type.Operator && (pos == expression.Length || expression[pos] == ')' || expression[pos] == '}' || expression[pos] == ']'))
                            {
                                flag = true;
                                tok.type = Type.Error;
                                PrintError("Invalid syntax!!", ++pos);
                                return;
                            }

                            //Check for exceptions for factorial............
                            if (tok.name == "!" && pos != expression.Length)
                            {
                                if (char.IsNumber(expression[pos]))
                                {
                                    flag = true;
                                    tok.type = Type.Error;
                                    PrintError("Invalid syntax!!", ++pos);
                                    return;
                                }
                            }
                            //===========================================

                            if ( tok.type == Type.Error )
                                return;
                            
                            infix_expr.Add(tok);

                            word="";
                            break;
                        }
                }
            }
            //Return error messages
            if ( brackStack.Count > 0 )
            {
                flag = true;
                PrintError("Invalid syntax - bracket mismatch!!" ,((Token)brackStack.Pop()).position);
                return;
            }
            // The last word never met a terminator. A number is parsed as in state 2. A name is
            // always made a Variable, with the constants mapped here by hand because GetTokenType
            // is not called, so even a function name at the very end becomes a variable.
            if ( word != "" )
            {
                tok.name = word;
                if ( state == 2 )
                {
                    tok.value = double.Parse(word, System.Globalization.CultureInfo.InvariantCulture);
                    tok.position = startPos;
                    tok.type = Type.Value;
                }
                else
                {
                    if (tok.name == "pi")
                        tok.value = Math.PI;
                    else if (tok.name == "e")
                        tok.value = Math.E;
                    else if (tok.name == "dne")
                    {
                        tok.name="nan";
                        tok.value = double.NaN;
                    }
                    else if (tok.name == "nan")
                        tok.value = double.NaN;
                    else if (tok.name == "infinity")
                        tok.value = double.PositiveInfinity;
                    else
                        tok.value = 0;
                    tok.position = startPos;
                    tok.type = Type.Variable;
                }
                infix_expr.Add(tok);
            }
            //===========================================

            int cnt = infix_expr.Count;
            // Second pass over the scanned tokens. Rearrange moves and reinserts the same tokens,
            // so the count cnt taken before the loop stays valid.
            for ( int i = 0 ; i < cnt ; i++ )
            {
                // A function name followed by '^' has its power moved behind its argument list, so
                // "sin^2(x)" is evaluated as sin(x)^2.
                if ( ((Token)infix_expr[i]).type == Type.Function )
                    if (((Token)infix_expr[i]).name!="!")
                        if ( ((Token)infix_expr[i+1]).name == "^" )
                            Rearrange( i + 1 );

                // flag serves here as a "name already in variables" marker for this token.
                flag =  false;
                // A known name gets its stored value copied into this token, written back because
                // Token is a struct. A new name is added with its current value, so "y+1" with a
                // fresh y registers y as 0 and evaluates to 1.
                if ( ((Token)infix_expr[i]).type == Type.Variable )
                {
                    foreach (Token tokInVar in variables)
                        if (tokInVar.name == ((Token)infix_expr[i]).name)
                        {
                            Token temp = (Token) infix_expr[i];
                            temp.value = tokInVar.value;
                            infix_expr[i] = temp;
                            flag = true;
                        }
                    if (!flag)
                        variables.Add(((Token) infix_expr[i]));
                }
                // An opening bracket right after a value or variable, as in "2(3)" or "x(1)", is
                // rejected. Function tokens are neither, so "sin(" passes.
                if (((Token) infix_expr[i]).type == Type.LeftBracket)
                    if (i!=0)
                        if ( ((Token)infix_expr[i-1]).type == Type.Value || ((Token)infix_expr[i-1]).type == Type.Variable    ) 
                        {
                            flag = true;
                            PrintError("Invalid syntax!!", ((Token) infix_expr[i]).position);
                            return;
                        }
                // endPos = i + 1 is used only to test that a token follows. A closer followed by a
                // value, variable or opener, as in "(1)2" or "(1)(2)", is rejected.
                endPos = i + 1;
                if ( ((Token)infix_expr[i]).type == Type.RightBracket )
                    if ( endPos != cnt )
                        if ( ((Token)infix_expr[i+1]).type == Type.Value || ((Token)infix_expr[i+1]).type == Type.Variable || ((Token)infix_expr[i+1]).type == Type.LeftBracket )
                        {
                            flag = true;
                            PrintError("Invalid syntax!!" , ((Token) infix_expr[i+1]).position);
                            return ;
                        }
            }
            // Third pass over prefix signs. Each removal lowers cnt, and a removal followed by
            // continue moves past the token that slid into slot i.
            temp_result += "Infix Expr is  " ;
            for (int i = 0; i < cnt; i++)
            {
                // Each '+' or '-' ends up binary, dropped, fused into a negative Value, or kept as
                // a Unary operator.
                if (((Token)infix_expr[i]).name == "-" || ((Token)infix_expr[i]).name == "+")
                {
                    //Check for unary unused operator exceptions
                    if (((Token)infix_expr[i + 1]).type == Type.Operator)
                    {
                        flag = true;
                        PrintError("Invalid syntax - Paranthesize the expression!!", ((Token)infix_expr[i + 1]).position);
                        return;
                    }
                    if (i == 0)
                    {
                        // A leading sign before a bracket or function is removed. A '-' there
                        // raises flag_op, so Result negates the whole outcome: "-(2+3)*4"
                        // evaluates 20 and reports -20.
                        if (((Token)infix_expr[i + 1]).type != Type.Value && ((Token)infix_expr[i + 1]).type != Type.Variable)
                        {
                            if (((Token)infix_expr[i]).name == "-")
                            {
                                flag_op = true;
                                //We can use the value [-1] and continue the Evaluation.
                                //We do this manually
                            }
                            infix_expr.RemoveAt(i);
                        }
                        else // for creating a value of -: eg  -25
                            if (((Token)infix_expr[i]).name == "-")
                            {
                                //for confuct like exp(-3.25546e-6)
                                if ( (endPos=i+2) != cnt )
                                    if (((Token) infix_expr[endPos]).name == "!" || ((Token) infix_expr[endPos]).name == "^")
                                    {
                                        Token unary = (Token) infix_expr[i];
                                        unary.type = Type.Unary;
                                        infix_expr[i] = unary;
                                        continue ;
                                    }
                                // Otherwise sign and operand fuse into one Value: "-25+5" becomes
                                // the tokens -25, +, 5. The new token carries a variable's value
                                // as resolved above rather than staying a variable.
                                tok.name = "-" + ((Token)infix_expr[i + 1]).name;
                                tok.value = 0 - ((Token)infix_expr[i + 1]).value;
                                tok.position = ((Token)infix_expr[i]).position;
                                tok.type = Type.Value;
                                infix_expr.RemoveAt(i);
                                infix_expr.RemoveAt(i);
                                infix_expr.Insert(i, tok);
                            }
                            else
                            {
                                // A leading '+' before a value is simply dropped.
                                infix_expr.RemoveAt(i);
                            }
                        cnt--;
                        continue;
                    }
                    //============================================================================

                    if (i != 0)
                        if (((Token)infix_expr[i - 1]).type != Type.Value && 
                            ((Token)infix_expr[i - 1]).type != Type.Variable && 
                            ((Token)infix_expr[i - 1]).type != Type.RightBracket)
                        {
                            // A prefix '+', as in "2*+3", is removed and changes nothing.
                            if (((Token)infix_expr[i]).name == "+")
                            {
                                infix_expr.RemoveAt(i);
                                cnt--;
                                continue;
                            }
                            else if (((Token)infix_expr[i-1]).type == Type.LeftBracket
                                && ((Token)infix_expr[i+1]).type == Type.LeftBracket)
                            {
                                Token unary = (Token) infix_expr[i];
                                unary.type = Type.Unary;
                                //-4*-3.25e-5
                                infix_expr[i] = unary;
                                continue;
                            }

                            //for confuct like exp(-3.25546e-6)
                            if (((Token) infix_expr[i]).name == "-")
                                if ( (endPos=i+2) != cnt )
                                    if (((Token) infix_expr[endPos]).name == "!" || ((Token) infix_expr[endPos]).name == "^")
                                    {
                                        Token unary = (Token) infix_expr[i];
                                        unary.type = Type.Unary;
                                        infix_expr[i] = unary;
                                        continue ;
                                    }

                            //for creating a value of -: eg  -25
                            if (((Token)infix_expr[i + 1]).type != Type.Value && 
                                ((Token)infix_expr[i + 1]).type != Type.Variable)
                            {
                                //for confuct like 5+-exp(-3.25e-5)
                                if (((Token)infix_expr[i]).name == "-")
                                {
                                    Token unary = (Token)infix_expr[i];
                                    unary.type = Type.Unary;
                                    infix_expr[i] = unary;
                                    continue;
                                }else
                                    infix_expr.RemoveAt(i);
                            }
                            else
                            {
                                // A '-' before a value fuses with it, so "2*-3" becomes the tokens
                                // 2, *, -3.
                                tok.name = "-" + ((Token)infix_expr[i + 1]).name;
                                tok.value = 0 - ((Token)infix_expr[i + 1]).value;
                                tok.position = ((Token)infix_expr[i]).position;
                                tok.type = Type.Value;
                                infix_expr.RemoveAt(i);
                                infix_expr.RemoveAt(i);
                                infix_expr.Insert(i, tok);
                            }
                            // One token fewer. The fused value now at i is passed over on the next
                            // step.
                            cnt--;
                        }
                }
            }
            //Print Infix Expression
            for ( int i = 0 ; i < infix_expr.Count; i ++ )
                temp_result += ((Token)infix_expr[i]).name + " && " + ((Token)infix_expr[i]).value + "&&" + ((Token)infix_expr[i]).type + "<br />";

            //Convert expression to post-fix prefun
            GetPostfix();
        }

        /// <summary>
        /// Moves a '^' and its exponent from after a function name to after the function's argument
        /// list. For "sin ^ 2 ( x )" with startPos at '^', the queue holds ^ and 2 and endPos is
        /// the index of ')', 5. Moving them in turn gives "sin ( x ) ^ 2". The token count does not
        /// change.
        /// </summary>
        protected void Rearrange( int startPos)
        {
            int brCnt = 0;
            int start ;
            int endPos = 0;
            bool gotVal = false;
            Stack parStr = new Stack();
            Token par;
            Queue tmpQue = new Queue();

            //Enque all elements in queue
            tmpQue.Enqueue(((Token)infix_expr[startPos]));
            start = startPos + 1;
            while (start < infix_expr.Count)
            {
                // A bare number right before '(' is taken as the whole exponent. Otherwise
                // exponent tokens are queued until the bracket depth brCnt is back to 0. That
                // takes "(2)" whole in "sin^(2)(x)", or one name such as x in "sin^x(1)".
                if (((Token)infix_expr[start]).type == Type.Value && !gotVal && start + 1 < infix_expr.Count && ((Token)infix_expr[start+1]).name == "(" && tmpQue.Count == 1)
                {
                    gotVal = true;
                    tmpQue.Enqueue(((Token)infix_expr[start]));
                }
                else
                {
                    // Once the exponent is complete, parStr tracks the argument list's brackets,
                    // and the ')' that empties it gives endPos.
                    if (gotVal)
                    {
                        if (((Token)infix_expr[start]).name == ")")
                        {
                            if (parStr.Count > 0)
                                par = (Token)parStr.Pop();
                            if (parStr.Count == 0)
                            {
                                endPos = start;
                                break;
                            }
                        }else if (((Token)infix_expr[start]).name == "(")
                        {
                            parStr.Push(((Token)infix_expr[start]));
                        }
                    }else
                    {
                        if (((Token)infix_expr[start]).name == "(")
                            brCnt++;
                        else if (((Token)infix_expr[start]).name == ")")
                            brCnt--;

                       tmpQue.Enqueue(((Token)infix_expr[start]));
                       if ( brCnt ==0 )
                            gotVal = true;
                    }
                }

                start++;
            }

            temp_result += "<br />Rearranged tokens are:<br />";
            // Removing at startPos shifts everything left by one, so inserting each queued token
            // at the same endPos places it after the previous one. The exponent thus keeps its
            // order, for example "sin ( x ) ^ ( 2 )".
            while (tmpQue.Count > 0)
            {
                par = (Token)tmpQue.Dequeue();
                temp_result += par.name + "&nbsp;&nbsp;";
                infix_expr.RemoveAt(startPos);
                infix_expr.Insert(endPos, par);
            }
            temp_result += "<br />";
            return;
        }
        /// <summary>
        /// This function converts the expression from inline to postfix notation
        /// using modified shunting yard algorithm. For more infor lookup wiki
        /// or Google.
        /// </summary>
        protected void GetPostfix()
        {
            // Brackets of any kind match each other here, since GetTokenType already checked their
            // kinds; they never reach postfix_expr. Values and variables go straight out, and
            // operators, functions, commas and Unary tokens wait on opStack.
            Token tok;
            Stack opStack = new Stack();

            flag = false;
            foreach ( Token token in infix_expr)
            {
                if ( token.type == Type.Value || token.type == Type.Variable )
                {
                    postfix_expr.Add( token );
                }
                else if ( token.name == "(" || token.name == "[" || token.name == "{" )
                {
                    opStack.Push( token );
                }
                else if ( token.name == ")" || token.name == "]" || token.name == "}" )
                {
                    // A closer pops operators out until the nearest opener, which is dropped. A
                    // function name below that opener stays on the stack until a later operator or
                    // the end pops it.
                    if ( opStack.Count > 0 )
                    {
                        tok = ( Token )opStack.Pop();
                        while ( tok.name != "(" && tok.name != "[" && tok.name != "{" )
                        {
                            postfix_expr.Add( tok );
                            tok = ( Token )opStack.Pop();
                        }
                    }
                }
                else
                {
                    if ( opStack.Count > 0 )
                    {
                        tok = ( Token )opStack.Peek();
                        //Check for exceptions
                        if ( token.name == "^" && tok.name == token.name && token.type == Type.Operator)
                        {
                            flag = true;
                            PrintError("Invalid syntax - Paranthesize the expression!!", token.position);
                            return;
                        }
                        // Pops while the top is an operator, function, comma or Unary of equal or
                        // higher precedence. Brackets are not in that list, so popping stops at an
                        // opener. Equal precedence pops, so "8-3-2" gives 8 3 - 2 - and 3. The
                        // popped token is tested once more after the loop, because the loop also
                        // ends when the stack empties before that test.
                        tok = ( Token )opStack.Pop();
                        while (   opStack.Count != 0
                               && (tok.type == Type.Operator || tok.type == Type.Function || tok.type == Type.Comma || tok.type == Type.Unary)                 
                               && GetPrecedence(tok) >= GetPrecedence(token)
                               && token.name != "=" )
                        {
                            postfix_expr.Add( tok );
                            tok = ( Token )opStack.Pop();
                        }
                        if (   (tok.type == Type.Operator || tok.type == Type.Function || tok.type == Type.Comma || tok.type == Type.Unary)
                            && GetPrecedence(tok) >= GetPrecedence(token)
                            && token.name != "=")
                        {
                            postfix_expr.Add(tok);
                        }
                        else
                        {
                            opStack.Push( tok );
                        }
                    }
                    // A comma has precedence 0, so it pops everything back to its '(' and then
                    // waits itself. "max(1,2)" becomes 1 2 , max, and the commas later tell
                    // EvaluatePostfix how many arguments to gather.
                    opStack.Push( token );
                }
            }
            // Operators left at the end leave in reverse push order, so a function or '=' pushed
            // early comes out last.
            while ( opStack.Count > 0 )
            {
                tok = ( Token )opStack.Pop();
                postfix_expr.Add( tok );
            }

            temp_result += "<br /><br /> Postfix Expr is   ";
            for ( int i = 0 ; i < postfix_expr.Count ; i++ )
                temp_result += ((Token)postfix_expr[i]).name + " # " + ((Token)postfix_expr[i]).value + " # " + ((Token)postfix_expr[i]).type + "<br />";

        }
        /// <summary>
        /// A utility to get operator precendence
        /// </summary>
        /// <param name="tok">Token</param>
        /// <returns>Precedence of the paramter tok</returns>
        protected int GetPrecedence( Token tok )
        {
            // Order from highest: function 6, '^' 5, Unary 4, '*' '/' '%' 3, '+' '-' 2, '=' 1,
            // comma 0, anything else -1. Unary below '^' makes "-2^2" come to -4, and a function
            // above all operators makes "sin(x)*2" apply sin first.
            switch ( tok.type )
            {
                case Type.LeftBracket : 
                case Type.RightBracket :
                    return 7;
                case Type.Function :
                    return 6;
                case Type.Unary:
                    return 4;
                case Type.Comma :
                    return 0;
                default :
                    switch ( tok.name )
                    {
                        case "^":
                            return 5;
                        case "/":
                        case "*":
                        case "%":
                            return 3;
                        case "+":
                        case "-":
                            return 2;
                        case "=":
                            return 1;
                    }
                    break;
            }

            return -1;
        }
        /// <summary>
        /// Evaluates the postfix expression
        /// </summary>

        public void EvaluatePostfix()
        {
            Token tok1, tok2, tok;
            Stack result = new Stack();
            ArrayList argArray = new ArrayList();

            flag = false;//No syntax error and no errors encountered before!!      
            foreach ( Token token in postfix_expr )
            {
                if (token.name == "+")// sum op
                    temp_result += "<br /> " + token.name + " " + token.type;

                // Commas are pushed too, as separators that a following function counts to collect
                // its arguments.
                if ( token.type == Type.Value || token.type == Type.Variable || token.type == Type.Result || token.type == Type.Comma )
                {
                    result.Push( token );
                }
                else if ( token.name == "-" && token.type == Type.Unary )
                {
                    tok1 = ( Token )result.Pop();
                    tok1.value = 0 - tok1.value;
                    result.Push( tok1 );
                }
                else if ( token.type == Type.Operator )
                {
                    // The right operand is on top, so it is popped first: for 8 2 / tok2 is 2,
                    // tok1 is 8, and the result is 4.
                    tok2 = ( Token )result.Pop();
                    tok1 = ( Token )result.Pop();

                    temp_result += "<br /> OPR = " + token.name;

                    tok = Evaluate( tok1, token, tok2 );
                    // Evaluate reports failure as an Error token whose name holds the HTML
                    // message.
                    if ( tok.type == Type.Error )
                    {
                        flag = true;
                        ErrorMsg = tok.name;
                        return;
                    }
                    temp_result += "<br />$" + tok.name + " = " + tok.value;
                    result.Push( tok );
                }
                else if ( token.type == Type.Function )
                {
                    argArray.Clear();
                    tok1 = ( Token )result.Pop();
                    // A plain figure on top means a one-argument call, as for "sin(x)" or "3!".
                    if ( tok1.type == Type.Value || tok1.type == Type.Variable || tok1.type == Type.Result )
                    {
                        tok = EvaluateFunction( token.name , tok1 );
                        if ( tok.type == Type.Error )
                        {
                            flag = true;
                            ErrorMsg = tok.name;
                            return;
                        }
                        result.Push(tok);
                    }
                    else if (tok1.type == Type.Comma)
                    {
                        // Each comma has one argument beneath it. For 1 2 , max the pops give ',',
                        // then 2, then 1. The list [2, 1] is reversed to [1, 2], so args[0] is the
                        // first written argument.
                        while ( tok1.type == Type.Comma)
                        {
                            tok1 = (Token )result.Pop();
                            argArray.Add(tok1);
                            tok1 = (Token )result.Pop();
                        }
                        argArray.Add(tok1);
                        argArray.Reverse();
                        tok = EvaluateFunction( token.name , argArray.ToArray() );
                        if ( tok.type == Type.Error )
                        {
                            flag = true;
                            ErrorMsg = tok.name;
                            return;
                        }
                        result.Push(tok);
                    }
                    else
                    {
                        // Any other top is put back and the function is called with no arguments.
                        // Every case in EvaluateFunction checks its argument count, so this
                        // returns a parameter-count error.
                        result.Push(tok1);
                        tok = EvaluateFunction(token.name);
                        if ( tok.type == Type.Error )
                        {
                            flag = true;
                            ErrorMsg = tok.name;
                            return;
                        }
                        result.Push(tok);
                    }
                }
            }
            // A leftover such as "1,2", which leaves 1 2 , on the stack, sets the flag without
            // writing a new message, so ErrorMsg keeps its earlier text.
            if ( result.Count == 1 )
            {
                tok = ( Token )result.Pop();
                end_result = tok.value;
            }
            else
                flag = true;    //no single value was left, e.g. a bare comma list
        }
        /// <summary>
        /// Evaluates the expression of the form value1 operator value2
        /// </summary>
        /// <param name="tok1">Token with value1</param>
        /// <param name="opr">The operator to be applied</param>
        /// <param name="tok2">Token  with value2</param>
        /// <returns>The result of the evaluation</returns>
        protected Token Evaluate( Token tok1, Token opr, Token tok2 )
        {
            Token result;

            result.name = tok1.name + opr.name + tok2.name;
            result.position = 0;
            result.type = Type.Result;
            result.value = 0;
            if ( tok1.value == double.NaN || tok2.value == double.NaN )
            {
                result.value = double.NaN;
                if ( opr.name == "=" && tok2.value == double.NaN)
                {
                    for ( int i = 0 ; i < variables.Count ; i++ )
                        if ( ((Token)variables[i]).name == tok1.name )
                        {
                            Token val = (Token)variables[i];
                            val.value = tok2.value;
                            variables[i] = val;
                        }
                }
                return result;
            }

            switch ( opr.name )
            {
                case "^" :
                    result.value = Math.Pow( tok1.value , tok2.value );
                    break;
                // Only '/' checks for zero: "5/0" returns an error, while "5%0" gives NaN by IEEE
                // remainder rules.
                case "/" :
                    if ( tok2.value == 0 )
                    {
                        result.name = "<font color=\"red\">Error: Divide by Zero.</font>";
                        result.type = Type.Error;
                        break;
                    }
                    result.value = tok1.value / tok2.value;
                    break;
                case "*" :
                    result.value = tok1.value * tok2.value;
                    break;
                case "%" :
                    // The C# remainder takes the dividend's sign and works on fractions: -7 % 3 is
                    // -1 and 7.5 % 2 is 1.5.
                    result.value = tok1.value % tok2.value;
                    break;
                case "+" :
                    result.value = tok1.value + tok2.value;
                    break;
                case "-" :
                    result.value = tok1.value - tok2.value;
                    break;
                case "=" :
                    // Assignment to the built-in constants is refused; "dne" was renamed "nan"
                    // earlier, so it is refused too.
                    if ( tok1.name == "nan" || tok1.name == "pi" || tok1.name == "e" || tok1.name == "infinity" )
                    {
                        result.type = Type.Error;
                        result.name = "<font color=\"red\">Cannot assign a value to the constant" + tok1.name + "!<br />Line:&nbsp;" + line_num + "&nbsp;Position:&nbsp;" + tok1.position + ".</font>";
                        break;
                    }else{
                        // tok1 is a copy, so the lasting effect is the write into variables. The
                        // assignment's own value is the assigned figure, so "y=x=3" (postfix y x 3
                        // = =) sets x to 3 and then y to 3.
                        tok1.value = tok2.value;
                        result.value = tok1.value;
                        temp_result += "<br />&" + result.name + " = " + result.value;
                        temp_result += "<br />&tok1.name " + tok1.name + " = " + tok1.value;
                        temp_result += "<br />&tok2.name " + tok2.name + " = " + tok2.value;
                        for ( int i = 0 ; i < variables.Count ; i++ )
                        if ( ((Token)variables[i]).name == tok1.name )
                        {
                            Token val = (Token)variables[i];
                            val.value = tok1.value;
                            variables[i] = val;
                        }
                    }
                    break;
                default :
                    result.type = Type.Error;
                    result.name = "<font color=\"red\">Undefined operator: " + opr.name + "<br />Line:&nbsp;" + line_num + "&nbsp;Position:&nbsp;" + opr.position + ".</font>";
                    break;
            }
            return result;
        }
        /// <summary>
        /// Used for evaluting factorial function
        /// </summary>
        /// <param name="num">number to compute factorial of</param>
        /// <returns>factorial of the number</returns>
        protected double Factorial(double num)
        {
            double fact = 1;

            if (num<0)//fact of -ve numbers is not defined
            {
                return double.NaN;
            }

            //once the product exceeds the range of a double it stays infinite
            for ( int i = 2 ; i<=num && !double.IsInfinity(fact); i++)
                fact*=i;

            return fact;
        }
        /// <summary>
        /// Evaluates functions
        /// </summary>
        /// <param name="name">Name of the function</param>
        /// <param name="args">arguments to be passed to the function</param>
        /// <returns>The result of the function</returns>

        protected Token EvaluateFunction( string name , params object[] args )
        {
            Token result;
            double temp = 0;
            bool flag;
               
            result.name = "";
            result.position = 0;
            result.type = Type.Result;
            result.value = 0;

            switch (name)
            {
                case "!":
                    if (args.Length == 1)
                    {
                        result.name = "Factorial(" + ((Token)args[0]).value + ")";
                        result.value = 1;
                        //for factorial use only positve values&integers
                        if (((Token)args[0]).value/Math.Floor(((Token)args[0]).value) >1)
                        {
                            result.name = "<font color=\"red\">Factorial is not  defined on fractions.</font>";
                            result.type = Type.Error;
                        }else   
                            result.value = Factorial(((Token)args[0]).value);
                    }
                    else
                    {
                        result.name = "<font color=\"red\">Invalid number of parameters for factorial '!'.</font>";
                        result.type = Type.Error;
                    }
                    break;

                case "combin":
                    //Make sure we have exactlytwo operand
                    if (args.Length == 2)
                    {
                        // combin(n, k) needs k ≤ n and returns n!/((n-k)!·k!): combin(5,2) is
                        // 120/(6·2) = 10.
                        if (((Token)args[1]).value>((Token)args[0]).value)
                        {
                            result.name = "<font color=\"red\">Invalid input parameters to the function '" + name + "'.</font>";
                            result.type = Type.Error;
                            break;
                        }
                        result.name = name + "(" + ((Token)args[0]).value + "'" + ((Token)args[1]).value + ")";
                        temp = ((Token)args[0]).value - ((Token)args[1]).value;
                        if (temp < 0)
                            temp *= -1;
                        result.value = Factorial( ((Token) args[0]).value ) / ( Factorial( temp ) * Factorial( ((Token) args[1]).value ) );
                    }
                    else
                    {
                        result.name = "<font color=\"red\">Invalid number of parameters in '" + name + "'.</font>";
                        result.type = Type.Error;
                    }
                    break;

                // The trigonometric cases take radians, as Math.Cos and its siblings do.
                case "cos":
                    if ( args.Length == 1 )
                    {
                        result.name = name + "(" + ((Token)args[0]).value + ")";
                        result.value = Math.Cos(((Token)args[0]).value);
                    }
                    else
                    {
                        result.name = "<font color=\"red\">Invalid number of parameters in '" + name + "'.</font>";
                        result.type = Type.Error;
                    }
                    break;

                // Secant, cosecant, cotangent and their hyperbolic forms are reciprocals of the
                // library functions. A zero denominator gives infinity rather than an error;
                // coth(0) is 1/0, which is positive infinity.
                case "sec":
                    if ( args.Length == 1 )
                    {
                        result.name = name + "(" + ((Token)args[0]).value + ")";
                        result.value = 1 / Math.Cos(((Token)args[0]).value);
                    }
                    else
                    {
                        result.name = "<font color=\"red\">Invalid number of parameters in '" + name + "'.</font>";
                        result.type = Type.Error;
                    }
                    break;

                case "sin":
                    if ( args.Length == 1 )
                    {
                        result.name = name + "(" + ((Token)args[0]).value + ")";
                        result.value = Math.Sin(((Token)args[0]).value);
                    }
                    else
                    {
                        result.name = "<font color=\"red\">Invalid number of parameters in '" + name + "'.</font>";
                        result.type = Type.Error;
                    }
                    break;

                case "cosec":
                case "csc":
                    if ( args.Length == 1 )
                    {
                        result.name = name + "(" + ((Token)args[0]).value + ")";
                        result.value = 1 / Math.Sin(((Token)args[0]).value);
                    }
                    else
                    {
                        result.name = "<font color=\"red\">Invalid number of parameters in '" + name + "'.</font>";
                        result.type = Type.Error;
                    }
                    break;

                case "tan":
                    if ( args.Length == 1 )
                    {
                        result.name = name + "(" + ((Token)args[0]).value + ")";
                        result.value = Math.Tan(((Token)args[0]).value);
                    }
                    else
                    {
                        result.name = "<font color=\"red\">Invalid number of parameters in '" + name + "'.</font>";
                        result.type = Type.Error;
                    }
                    break;

                case "cot":
                    if ( args.Length == 1 )
                    {
                        result.name = name + "(" + ((Token)args[0]).value + ")";
                        result.value = 1 / Math.Tan(((Token)args[0]).value);
                    }
                    else
                    {
                        result.name = "<font color=\"red\">Invalid number of parameters in '" + name + "'.</font>";
                        result.type = Type.Error;
                    }
                    break;

                case "cosh":
                    if ( args.Length == 1 )
                    {
                        result.name = name + "(" + ((Token)args[0]).value + ")";
                        result.value = Math.Cosh(((Token)args[0]).value);
                    }
                    else
                    {
                        result.name = "<font color=\"red\">Invalid number of parameters in '" + name + "'.</font>";
                        result.type = Type.Error;
                    }
                    break;

                case "sech":
                    if ( args.Length == 1 )
                    {
                        result.name = name + "(" + ((Token)args[0]).value + ")";
                        result.value = 1 / Math.Cosh(((Token)args[0]).value);
                    }
                    else
                    {
                        result.name = "<font color=\"red\">Invalid number of parameters in '" + name + "'.</font>";
                        result.type = Type.Error;
                    }
                    break;

                case "sinh":
                    if ( args.Length == 1 )
                    {
                        result.name = name + "(" + ((Token)args[0]).value + ")";
                        result.value = Math.Sinh(((Token)args[0]).value);
                    }
                    else
                    {
                        result.name = "<font color=\"red\">Invalid number of parameters in '" + name + "'.</font>";
                        result.type = Type.Error;
                    }
                    break;

                case "csch":
                    if ( args.Length == 1 )
                    {
                        result.name = name + "(" + ((Token)args[0]).value + ")";
                        result.value = 1 / Math.Sinh(((Token)args[0]).value);
                    }
                    else
                    {
                        result.name = "<font color=\"red\">Invalid number of parameters in '" + name + "'.</font>";
                        result.type = Type.Error;
                    }
                    break;

                case "tanh":
                    if ( args.Length == 1 )
                    {
                        result.name = name + "(" + ((Token)args[0]).value + ")";
                        result.value = Math.Tanh(((Token)args[0]).value);
                    }
                    else
                    {
                        result.name = "<font color=\"red\">Invalid number of parameters in '" + name + "'.</font>";
                        result.type = Type.Error;
                    }
                    break;

                case "coth":
                    if ( args.Length == 1 )
                    {
                        result.name = name + "(" + ((Token)args[0]).value + ")";
                        result.value = 1 / Math.Tanh(((Token)args[0]).value);
                    }
                    else
                    {
                        result.name = "<font color=\"red\">Invalid number of parameters in '" + name + "'.</font>";
                        result.type = Type.Error;
                    }
                    break;

                case "arccos":
                    if ( args.Length == 1 )
                    {
                        result.name = name + "(" + ((Token)args[0]).value + ")";
                        result.value = Math.Acos(((Token)args[0]).value);
                    }
                    else
                    {
                        result.name = "<font color=\"red\">Invalid number of parameters in '" + name + "'.</font>";
                        result.type = Type.Error;
                    }
                    break;

                case "arcsec":
                    if ( args.Length == 1 )
                    {
                        result.name = name + "(" + ((Token)args[0]).value + ")";
                        // The reciprocal inverses go through 1/x: arcsec(2) is acos(0.5), about
                        // 1.047.
                        result.value = Math.Acos(1 / ((Token)args[0]).value);
                    }
                    else
                    {
                        result.name = "<font color=\"red\">Invalid number of parameters in '" + name + "'.</font>";
                        result.type = Type.Error;
                    }
                    break;

                case "arcsin":
                    if ( args.Length == 1 )
                    {
                        result.name = name + "(" + ((Token)args[0]).value + ")";
                        result.value = Math.Asin(((Token)args[0]).value);
                    }
                    else
                    {
                        result.name = "<font color=\"red\">Invalid number of parameters in '" + name + "'.</font>";
                        result.type = Type.Error;
                    }
                    break;

                case "arccsc":
                    if ( args.Length == 1 )
                    {
                        result.name = name + "(" + ((Token)args[0]).value + ")";
                        result.value = Math.Asin(1 / ((Token)args[0]).value);
                    }
                    else
                    {
                        result.name = "<font color=\"red\">Invalid number of parameters in '" + name + "'.</font>";
                        result.type = Type.Error;
                    }
                    break;

                case "arctan":
                    if ( args.Length == 1 )
                    {
                        result.name = name + "(" + ((Token)args[0]).value + ")";
                        result.value = Math.Atan(((Token)args[0]).value);
                    }
                    else
                    {
                        result.name = "<font color=\"red\">Invalid number of parameters in '" + name + "'.</font>";
                        result.type = Type.Error;
                    }
                    break;

                case "arccot":
                    if ( args.Length == 1 )
                    {
                        result.name = name + "(" + ((Token)args[0]).value + ")";
                        // arccot uses atan(1/x), so a negative argument gives a negative angle:
                        // arccot(-1) is -π/4.
                        result.value = Math.Atan(1 / ((Token)args[0]).value);
                    }
                    else
                    {
                        result.name = "<font color=\"red\">Invalid number of parameters in '" + name + "'.</font>";
                        result.type = Type.Error;
                    }
                    break;

                case "arctan2":
                    if ( args.Length == 2 )
                    {
                        result.name = name + "(" + ((Token)args[0]).value + "'" + ((Token)args[1]).value + ")";
                        // The first argument is y and the second x, as in Math.Atan2:
                        // arctan2(1,-1) is about 2.356, an angle in the second quadrant.
                        result.value = Math.Atan2( ((Token)args[0]).value, ((Token)args[1]).value );
                    }
                    else
                    {
                        result.name = "<font color=\"red\">Invalid number of parameters in '" + name + "'.</font>";
                        result.type = Type.Error;
                    }
                    break;

                case "arccosh":
                    if ( args.Length == 1 )
                    {
                        result.name = name + "(" + ((Token)args[0]).value + ")";
                        // For x > 0 this is ln(x + √(x²−1)), and for x < -1 it uses x − √(x²−1).
                        // arccosh(2) = ln(2 + 1.732) ≈ 1.317.
                        result.value = Math.Sqrt( ((Token)args[0]).value * ((Token)args[0]).value - 1);
                        if ( ((Token)args[0]).value < -1 )
                            result.value = ((Token)args[0]).value - result.value;
                        else
                        {
                            if ( ((Token)args[0]).value > 0 )
                                result.value = ((Token)args[0]).value + result.value;
                        }
                        result.value = Math.Log(result.value, Math.E);
                    }
                    else
                    {
                        result.name = "<font color=\"red\">Invalid number of parameters in '" + name + "'.</font>";
                        result.type = Type.Error;
                    }
                    break;

                case "arcsech":
                    if ( args.Length == 1 )
                    {
                        result.name = name + "(" + ((Token)args[0]).value + ")";
                        // For 0 < x this is ln((1 + √(1−x²))/x): arcsech(0.5) = ln(1.866/0.5) ≈
                        // 1.317.
                        result.value = Math.Sqrt( 1 - ((Token)args[0]).value * ((Token)args[0]).value);
                        if ( ((Token)args[0]).value < -1 )
                            result.value = (((Token)args[0]).value - result.value) / ((Token)args[0]).value;
                        else
                        {
                            if ( ((Token)args[0]).value > 0 )
                                result.value = (1 + result.value) / ((Token)args[0]).value;
                        }
                        result.value = Math.Log(result.value, Math.E);
                    }
                    else
                    {
                        result.name = "<font color=\"red\">Invalid number of parameters in '" + name + "'.</font>";
                        result.type = Type.Error;
                    }
                    break;

                case "arcsinh":
                    if ( args.Length == 1 )
                    {
                        result.name = name + "(" + ((Token)args[0]).value + ")";
                        // ln(x + √(x²+1)): arcsinh(1) = ln(1 + 1.414) ≈ 0.881.
                        result.value = ( ((Token)args[0]).value + Math.Sqrt( ((Token)args[0]).value * ((Token)args[0]).value + 1 ));
                        result.value = Math.Log(result.value, Math.E);
                    }
                    else
                    {
                        result.name = "<font color=\"red\">Invalid number of parameters in '" + name + "'.</font>";
                        result.type = Type.Error;
                    }
                    break;

                case "arccsch":
                    if ( args.Length == 1 )
                    {
                        result.name = name + "(" + ((Token)args[0]).value + ")";
                        result.value = Math.Sqrt( 1 + ((Token)args[0]).value * ((Token)args[0]).value);
                        // The sign of x picks the branch: arccsch(-1) = ln((1 − 1.414)/−1) =
                        // ln(0.414) ≈ -0.881.
                        if ( ((Token)args[0]).value < 0 )
                            result.value = (1 - result.value) / ((Token)args[0]).value;
                        else
                        {
                            if ( ((Token)args[0]).value > 0 )
                                result.value = (1 + result.value) / ((Token)args[0]).value;
                        }
                        result.value = Math.Log(result.value, Math.E);
                    }
                    else
                    {
                        result.name = "<font color=\"red\">Invalid number of parameters in '" + name + "'.</font>";
                        result.type = Type.Error;
                    }
                    break;

                case "arctanh":
                    if ( args.Length == 1 )
                    {
                        result.name = name + "(" + ((Token)args[0]).value + ")";
                        // ½·ln((1+x)/(1−x)): arctanh(0.5) = ½·ln 3 ≈ 0.549.
                        result.value = (1 + ((Token)args[0]).value) / ( 1 - ((Token)args[0]).value );
                        result.value = Math.Log(result.value, Math.E) / 2;
                    }
                    else
                    {
                        result.name = "<font color=\"red\">Invalid number of parameters in '" + name + "'.</font>";
                        result.type = Type.Error;
                    }
                    break;

                case "arccoth":
                    if ( args.Length == 1 )
                    {
                        result.name = name + "(" + ((Token)args[0]).value + ")";
                        // ½·ln((x+1)/(x−1)): arccoth(2) = ½·ln 3 ≈ 0.549.
                        result.value = (((Token)args[0]).value + 1) / ( ((Token)args[0]).value - 1 );
                        result.value = Math.Log(result.value, Math.E) / 2;
                    }
                    else
                    {
                        result.name = "<font color=\"red\">Invalid number of parameters in '" + name + "'.</font>";
                        result.type = Type.Error;
                    }
                    break;

                case "log":
                    if ( args.Length == 1 )
                    {
                        result.name = name + "(" + ((Token)args[0]).value + ")";
                        // log is base 10 and ln is natural.
                        result.value = Math.Log10( ((Token)args[0]).value );
                    }
                    else
                    {
                        result.name = "<font color=\"red\">Invalid number of parameters in '" + name + "'.</font>";
                        result.type = Type.Error;
                    }
                    break;

                case "ln":
                    if ( args.Length == 1 )
                    {
                        result.name = name + "(" + ((Token)args[0]).value + ")";
                        result.value = Math.Log( ((Token)args[0]).value , Math.E);
                    }
                    else
                    {
                        result.name = "<font color=\"red\">Invalid number of parameters in '" + name + "'.</font>";
                        result.type = Type.Error;
                    }
                    break;

                case "logn":
                    if ( args.Length == 2 )
                    {
                        result.name = name + "(" + ((Token)args[0]).value + "'" + ((Token)args[1]).value + ")";
                        // The first argument is the base: logn(2,8) = ln 8 / ln 2 = 3.
                        result.value = Math.Log( ((Token)args[1]).value)/Math.Log(((Token)args[0]).value);
                    }
                    else
                    {
                        result.name = "<font color=\"red\">Invalid number of parameters in '" + name + "'.</font>";
                        result.type = Type.Error;
                    }
                    break;

                case "sqrt":
                    if ( args.Length == 1)
                    {
                        result.name = name + "(" + ((Token)args[0]).value + ")";
                        // Math.Sqrt of a negative gives NaN rather than an error.
                        result.value = Math.Sqrt( ((Token)args[0]).value);
                    }
                    else
                    {
                        result.name = "<font color=\"red\">Invalid number of parameters in '" + name + "'.</font>";
                        result.type = Type.Error;
                    }
                    break;

                case "abs":
                    if ( args.Length == 1)
                    {
                        result.name = name + "(" + ((Token)args[0]).value + ")";
                        result.value = Math.Abs( ((Token)args[0]).value);
                    }
                    else
                    {
                        result.name = "<font color=\"red\">Invalid number of parameters in '" + name + "'.</font>";
                        result.type = Type.Error;
                    }
                    break;

                case "exp":
                    if ( args.Length == 1)
                    {
                        result.name = name + "(" + ((Token)args[0]).value + ")";
                        result.value = Math.Exp( ((Token)args[0]).value );
                    }
                    else
                    {
                        result.name = "<font color=\"red\">Invalid number of parameters in '" + name + "'.</font>";
                        result.type = Type.Error;
                    }
                    break;

                case "ceiling":
                case "ceil":
                    if ( args.Length == 1)
                    {
                        result.name = name + "(" + ((Token)args[0]).value + ")";
                        // Both round toward their own direction on negatives: ceil(-2.5) is -2 and
                        // floor(-2.5) is -3.
                        result.value = Math.Ceiling( ((Token)args[0]).value );
                    }
                    else
                    {
                        result.name = "<font color=\"red\">Invalid number of parameters in '" + name + "'.</font>";
                        result.type = Type.Error;
                    }
                    break;

                case "floor":
                    if ( args.Length == 1)
                    {
                        result.name = name + "(" + ((Token)args[0]).value + ")";
                        result.value = Math.Floor( ((Token)args[0]).value );
                    }
                    else
                    {
                        result.name = "<font color=\"red\">Invalid number of parameters in '" + name + "'.</font>";
                        result.type = Type.Error;
                    }
                    break;

                case "max":
                    if ( args.Length == 2)
                    {
                        result.name = name + "(" + ((Token)args[0]).value + "'" + ((Token)args[1]).value + ")";
                        result.value = Math.Max( ((Token)args[0]).value, ((Token)args[1]).value );
                    }
                    else
                    {
                        result.name = "<font color=\"red\">Invalid number of parameters in '" + name + "'.</font>";
                        result.type = Type.Error;
                    }
                    break;

                case "min":
                    if ( args.Length == 2)
                    {
                        result.name = name + "(" + ((Token)args[0]).value + "'" + ((Token)args[1]).value + ")";
                        result.value = Math.Min( ((Token)args[0]).value, ((Token)args[1]).value );
                    }
                    else
                    {
                        result.name = "<font color=\"red\">Invalid number of parameters in '" + name + "'.</font>";
                        result.type = Type.Error;
                    }
                    break;

                case "round":
                    // The local flag records that one of the two accepted argument counts matched.
                    flag = false;
                    if ( args.Length == 1 )
                    {
                        result.name = name + "(" + ((Token)args[0]).value + ")";
                        // Math.Round rounds halves to even by default: round(2.5) is 2 and
                        // round(3.5) is 4.
                        result.value = Math.Round ( ((Token)args[0]).value );
                        flag = true;
                    }
                    if ( args.Length == 2 )
                    {
                        result.name = name + "(" + ((Token)args[0]).value + "'" + ((Token)args[1]).value + ")";
                        // The digit count is cast to int, dropping its fraction: round(3.14159,
                        // 2.9) rounds to 2 places, giving 3.14. Math.Round accepts only 0 to 15
                        // digits.
                        result.value = Math.Round ( ((Token)args[0]).value , (int)((Token)args[1]).value );
                        flag = true;
                    }
                    else if ( !flag )
                    {
                        result.name = "<font color=\"red\">Invalid number of parameters in '" + name + "'.</font>";
                        result.type = Type.Error;
                    }
                    break;
                default :
                        // A name typed Function in GetTokenType but lacking a case here ends up in
                        // this branch.
                        result.name = "<font color=\"red\">Function: " + name + " not found.</font>";
                        result.type = Type.Error;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Stack to keep track of [ paranthesis, braces and square brackets ]
        /// </summary>
        protected Stack brackStack = new Stack();
        /// <summary>
        /// List to row/list variables and their values
        /// </summary>
        protected ArrayList variables = new ArrayList();
        /// <summary>
        /// The ArrayList to store the infix tokens
        /// </summary>
        protected ArrayList infix_expr = new ArrayList();
        /// <summary>
        /// The ArrayList to tore the postfix tokens post - conversion
        /// </summary>
        protected ArrayList postfix_expr = new ArrayList();
    }
}
