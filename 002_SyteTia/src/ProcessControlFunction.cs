/*
 * Parses an infix text formula into a tree of ProcessControlFunction nodes, then computes it from
 * live channel values. Leaves are channel or constant nodes, inner nodes apply a unary or binary
 * operator to child nodes. A caller first pushes each channel's value and range into the tree with
 * setVariableCurrentValue, then calls evaluateFunction, which recurses through the children and
 * caches on every node both the result and a derived minimum and maximum. The cached values are
 * then read through getLastCurrentValue, MinValue, MaxValue and getLastCurrentPercentageValue
 * without evaluating again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Diagnostics;

namespace SyteTia
{
    public class ProcessControlFunction
    {
        /// <summary>
        /// Picks how evaluateFunction computes the node: CHANNEL and CONSTANT return the stored
        /// value, UNARY and BINARY compute from their children.
        /// </summary>
        public enum functionMode
        {
            CHANNEL = 0,
            CONSTANT = 1,
            UNARY = 2,
            BINARY = 3,
        }

        /// <summary>
        /// Operator values equal their character codes, so stringToUnaryFunc and stringToBinaryFunc
        /// can cast a parsed character directly to the enum.
        /// </summary>
        public enum unaryOperator
        {
            ROOT = (int)'√'
        }

        /// <summary>
        /// Multiplication is written as 'x', not '*'; any other character also casts to this enum
        /// but then fails in calcBinaryFunc.
        /// </summary>
        public enum binaryOperator
        {
            PLUS = (int)'+',
            MINUS = (int)'-',
            MULTIPLIER = (int)'x',
            DIVIDER = (int)'/',
            HIGH_VALUE = (int)'H',
            LOW_VALUE = (int)'L'
        }

        private functionMode mode;
        private float currentValue;
        private float minValue;
        private float maxValue;


        private unaryOperator uOperator;
        private binaryOperator bOperator;

        private ProcessControlFunction leftPCF;
        private ProcessControlFunction rightPCF;

        /// <summary>
        /// Channel id given to constant nodes; setVariableCurrentValue never updates constant
        /// nodes, whatever id is passed.
        /// </summary>
        private const String CONSTANTVALUE = "CONSTANT";

        /// <summary>
        /// Split uses this set to separate operands; minus is '-' as binaryOperator.MINUS.
        /// </summary>
        private static char[] ALL_OPERATOR = { '+', '-', 'x', '/', 'L', 'H', '√' }; //LOW, HIGH, ROOT
        /// <summary>
        /// Numbers are parsed with the en-US format so the decimal separator is always '.',
        /// independent of the machine culture.
        /// </summary>
        private static IFormatProvider IFP = CultureInfo.GetCultureInfo("en-US").NumberFormat; 

        // this method is designed to create a new process control function object out of
        // a string passed as parameter
        // it is expected the string to be in infix format i.e ((Cha01-Cha02)/Cha03)
        public static ProcessControlFunction stringToPCF(String textFunc)
        {
            // at per this format it must always begins and ends with a parenthesis!
            if (textFunc.Substring(0, 1) != "(" || textFunc.Substring(textFunc.Length - 1, 1) != ")")
                throw new InvalidOperationException("Missing parenthesis");
            
            // Counts opening parentheses; one pair or none means a flat expression with at most
            // one operator.
            Func<char, bool> isClosingParenthesis = (char s) => s == '(';

            if (textFunc.Count(isClosingParenthesis) <= 1)
            {
                textFunc = textFunc.Replace("(", "");
                textFunc = textFunc.Replace(")", "");
                textFunc = textFunc.Replace("-(", "_(");        // handle the case of part of the PCF wit negative sign
                // Splits into operand texts; e.g. "Cha01-Cha02" gives ["Cha01","Cha02"] and
                // "√Cha01" gives ["","Cha01"].
                String[] vs = textFunc.Split(ALL_OPERATOR);
                textFunc = textFunc.Replace("_(", "-(");        // get back the correct string in case of error
                
                // A single piece is a leaf: "2.5" parses as a constant, while "Cha01" fails the
                // number parse and becomes a channel node. Only a decimal point is allowed, so
                // signs or exponents make the text a channel id.
                if (vs.Count() == 1)
                {
                    float dblResult;
                    bool done = Single.TryParse(vs[0], NumberStyles.AllowDecimalPoint, IFP, out dblResult);
                    if (done)
                        return new ProcessControlFunction(dblResult);
                    else
                        return new ProcessControlFunction(vs[0]);
                }
                else if (vs.Count() == 2 && vs[0] == "")
                {
                    // Removing the operand text leaves only the operator character.
                    textFunc = textFunc.Replace(vs[1], "");
                    // An empty first piece means the operator stands before the only operand, as
                    // in "√Cha01", so this builds a unary node over a channel.
                    return new ProcessControlFunction(stringToUnaryFunc(textFunc), new ProcessControlFunction(vs[1]));
                }
                else if (vs.Count() == 2 && vs[0] != "" && vs[1] != "")
                {
                    // Removing both operand texts leaves just the operator, e.g. "Cha01-Cha02"
                    // becomes "-", which stringToBinaryFunc turns into MINUS.
                    textFunc = textFunc.Replace(vs[0],"");
                    textFunc = textFunc.Replace(vs[1], "");
                    return new ProcessControlFunction(new ProcessControlFunction(vs[0]), stringToBinaryFunc(textFunc), new ProcessControlFunction(vs[1]));
                }
                else
                {
                    // Reached for more than one operator in a flat expression, e.g.
                    // "(Cha01-Cha02-Cha03)" splits into three pieces.
                    throw new InvalidOperationException("Invalid String PCF");
                }

            }
            else
            {
                // Strips the outer pair, then scans keeping countP as the depth; the first
                // character found at depth zero that is not a parenthesis is taken as the operator
                // splitting the text.
                textFunc = textFunc.Remove(0, 1);
                textFunc = textFunc.Remove(textFunc.Length - 1, 1);
                int countP = 0;
                for (int i = 0; i < textFunc.Length; i++)
                {
                    if (textFunc.Substring(i, 1) == "(")
                    {
                        countP++;
                    }
                    else if (textFunc.Substring(i, 1) == ")")
                    {
                        countP--;
                    }
                    else if (countP == 0)
                    {
                        if (i == 0)
                        {
                            // An operator at position zero is unary: "(√(Cha01-Cha02))" becomes
                            // ROOT over the parsed "(Cha01-Cha02)".
                            return new ProcessControlFunction(stringToUnaryFunc(textFunc.Substring(i,1)), stringToPCF(textFunc.Remove(0, 1)));
                        }
                        else
                        {
                            // Each side is parsed recursively and must start and end with a
                            // parenthesis itself: "((Cha01-Cha02)/(Cha03))" splits at '/' into
                            // "(Cha01-Cha02)" and "(Cha03)".
                            return new ProcessControlFunction(stringToPCF(textFunc.Substring(0, i)), stringToBinaryFunc(textFunc.Substring(i, 1)), stringToPCF(textFunc.Substring(i+1)));
                        }
                    }

                }
                // Reached when no character sits at depth zero, e.g. the inner text is only nested
                // parenthesized groups.
                throw new InvalidOperationException("Invalid String PCF");
            }

        }

        /// <summary>
        /// Accepts exactly one character; the cast is not checked against the defined operators, so
        /// an unknown character fails later in calcUnaryFunc.
        /// </summary>
        private static unaryOperator stringToUnaryFunc(String textFunc)
        {
            if (textFunc.Length != 1)
                throw new NotImplementedException("This Unary Function char is Invalid");
            return (unaryOperator)textFunc.ToCharArray()[0];
        }

        private static binaryOperator stringToBinaryFunc(String textFunc)
        {
            if (textFunc.Length != 1)
                throw new NotImplementedException("This Binary Function char is Invalid");
            return (binaryOperator)textFunc.ToCharArray()[0];
        }


        private String channelId = "";
        private String functionID = "";

        /// <summary>
        /// Binary nodes use both children; their range is derived on each evaluation.
        /// </summary>
        public ProcessControlFunction(ProcessControlFunction pcfLeft,binaryOperator bo,ProcessControlFunction pcfRight)
        {
            this.mode = functionMode.BINARY;
            this.bOperator = bo;
            this.leftPCF = pcfLeft;
            this.rightPCF = pcfRight;
        }

        /// <summary>
        /// Unary nodes keep their operand in rightPCF and leave leftPCF null.
        /// </summary>
        public ProcessControlFunction(unaryOperator uo, ProcessControlFunction pcf)
        {
            this.mode = functionMode.UNARY;
            this.uOperator = uo;
            this.leftPCF = null;
            this.rightPCF = pcf;

        }
        /// <summary>
        /// A channel node's value, minimum and maximum stay 0 until setVariableCurrentValue
        /// delivers a matching channel id.
        /// </summary>
        public ProcessControlFunction(String aChannelId)
        {
            this.mode = functionMode.CHANNEL;
            this.channelId = aChannelId;
            this.leftPCF = null;
            this.rightPCF = null;
        }

        /// <summary>
        /// A constant's range collapses to the constant itself, so it adds no spread to a parent's
        /// range.
        /// </summary>
        public ProcessControlFunction(float constant)
        {
            this.mode = functionMode.CONSTANT;
            this.channelId = CONSTANTVALUE;
            this.leftPCF = null;
            this.rightPCF = null;
            this.currentValue = constant;
            this.minValue = constant;
            this.maxValue = constant;
        }

        /// <summary>
        /// Walks the whole tree and updates every channel node whose id matches, so a channel used
        /// twice in a formula receives the value in both places; non-matching ids change nothing.
        /// </summary>
        public void setVariableCurrentValue(String aChannelId, float value, float minimumValue, float maximumValue)
        {
            switch (mode)
            {
                case functionMode.CHANNEL:

                    if (channelId == aChannelId)
                    {
                        currentValue = value;
                        minValue = minimumValue;
                        maxValue = maximumValue;
                    }
                    break;

                case functionMode.CONSTANT:
                    break;

                case functionMode.UNARY:
                    if (leftPCF != null)
                        leftPCF.setVariableCurrentValue(aChannelId, value, minimumValue, maximumValue);
                    if (rightPCF != null)
                        rightPCF.setVariableCurrentValue(aChannelId, value, minimumValue, maximumValue);
                    break;
                case functionMode.BINARY:
                    if (leftPCF != null)
                        leftPCF.setVariableCurrentValue(aChannelId, value, minimumValue, maximumValue);
                    if (rightPCF != null)
                        rightPCF.setVariableCurrentValue(aChannelId, value, minimumValue, maximumValue);
                    break;

                default:
                    throw new NotImplementedException("This Function Mode does not exist");
            }
        }

        /// <summary>
        /// Recomputes the subtree on every call and stores the result and range on each inner node
        /// along the way.
        /// </summary>
        public float evaluateFunction()
        {

            switch (mode)
            {
                case functionMode.CHANNEL:
                        return currentValue;
                case functionMode.CONSTANT:
                        return currentValue;
                case functionMode.UNARY:
                    return calcUnaryFunc();
                case functionMode.BINARY:
                    return calcBinaryFunc();

                default:
                    throw new NotImplementedException("This Function Mode does not exist");
            }
        }

        public float calcUnaryFunc()
        {
            float val = float.MinValue;
            float min = this.minValue;
            float max = this.maxValue;
            if (uOperator == unaryOperator.ROOT)
            {
                // The operand is evaluated here and again on the next line; a negative value
                // throws before any state changes.
                if (rightPCF.evaluateFunction() < 0)
                    throw new InvalidOperationException();
               
                double rightValue = rightPCF.evaluateFunction();
                // The range is read only after the child was evaluated, so it reflects the child's
                // latest computation.
                minValue = rightPCF.MinValue;
                maxValue = rightPCF.MaxValue;
                // The branch is chosen by the current value only, so min and max are always
                // computed with the same formula as the value.
                if (rightValue < 1) // Increase decimal accuracy for small numbers
                {
                    val = (float)Math.Sqrt(rightValue * 100) / 100;
                    min = (float)Math.Sqrt(minValue * 100) / 100;
                    max = (float)Math.Sqrt(maxValue * 100) / 100;
                }
                else
                {
                    val = (float)Math.Sqrt(rightValue);
                    min = (float)Math.Sqrt(minValue);
                    max = (float)Math.Sqrt(maxValue);
                }         
            }
            else
            {
                throw new NotImplementedException("This Unary Function does not exist");
            }

            // A NaN result becomes 0 and the node keeps the child's range copied above instead of
            // the rooted one.
            if (float.IsNaN(val))
            {
                val = 0;
            }
            else
            {
                minValue = min;
                maxValue = max;
            }

            currentValue = val;
            return currentValue;
        }

        public float calcBinaryFunc()
        {
            float val = float.MinValue;
            
            // The range is combined bound by bound: min with min and max with max, e.g. PLUS on
            // ranges 0..10 and 0..5 gives 0..15.
            switch (bOperator)
            {
                case binaryOperator.PLUS:
                    val = leftPCF.evaluateFunction() + rightPCF.evaluateFunction();
                    minValue = leftPCF.MinValue + rightPCF.MinValue; 
                    maxValue = leftPCF.MaxValue + rightPCF.MaxValue;
                    break;

                case binaryOperator.MINUS:
                    val = leftPCF.evaluateFunction() - rightPCF.evaluateFunction();
                    minValue = leftPCF.MinValue - rightPCF.MinValue;
                    maxValue = leftPCF.MaxValue - rightPCF.MaxValue;
                    break;

                case binaryOperator.MULTIPLIER:
                    val = leftPCF.evaluateFunction() * rightPCF.evaluateFunction();
                    minValue = leftPCF.MinValue * rightPCF.MinValue;
                    maxValue = leftPCF.MaxValue * rightPCF.MaxValue;
                    break;

                case binaryOperator.DIVIDER:
                    // Only the evaluated divisor is checked; the range quotients use float
                    // division, so a zero divisor MinValue or MaxValue yields infinity or NaN
                    // instead of an exception.
                    if (rightPCF.evaluateFunction() == 0)
                        throw new DivideByZeroException();
                    
                    val = leftPCF.evaluateFunction() / rightPCF.evaluateFunction();
                    minValue = leftPCF.MinValue / rightPCF.MinValue;
                    maxValue = leftPCF.MaxValue / rightPCF.MaxValue;
                    break;
                case binaryOperator.HIGH_VALUE:
                    val = Math.Max(leftPCF.evaluateFunction(), rightPCF.evaluateFunction());
                    minValue = Math.Max(leftPCF.MinValue, rightPCF.MinValue);
                    maxValue = Math.Max(leftPCF.MaxValue, rightPCF.MaxValue);
                    break;

                case binaryOperator.LOW_VALUE:
                    val = Math.Min(leftPCF.evaluateFunction(), rightPCF.evaluateFunction());
                    minValue = Math.Min(leftPCF.MinValue, rightPCF.MinValue);
                    maxValue = Math.Min(leftPCF.MaxValue, rightPCF.MaxValue);
                    break;
                default:
                    throw new NotImplementedException("This Binary Function does not exist");
            }
            
            currentValue = val;
            return currentValue;
        }

        /// <summary>
        /// Returns the value cached by the last evaluation or channel update, without computing
        /// again.
        /// </summary>
        public float getLastCurrentValue()
        {
            return currentValue;
        }
        public float MinValue
        {
            get { return minValue; }
        }
        public float MaxValue 
        {
            get { return maxValue; }
        }

        public String FunctionID
        {
            get { return functionID; }
            set { functionID = value; }
        }

        /// <summary>
        /// Scales the cached value into a fraction of the cached range, e.g. value 5 with range
        /// 0..10 gives 0.5.
        /// </summary>
        public float getLastCurrentPercentageValue()
        {
            float temp = 0.0f;
            try
            {
                temp = (currentValue - minValue) / (maxValue - minValue);
            }
            catch (Exception)
            {
                Trace.WriteLine("No valid min/max value for the channel. Cannot divide value by 0 to retrieve percentage");
            }
            return temp;
        }
    }
}
