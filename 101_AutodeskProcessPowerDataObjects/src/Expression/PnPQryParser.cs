/*
 * Checks expression syntax by recursive descent and builds nothing. ParseExpression sets the
 * shared text and cursor. ParseSum reads products joined by ||, + or -, and ParseProduct reads
 * operands joined by * or /, so * and / bind tighter. ParseOperand reads one operand and recurses
 * back into ParseSum for parentheses and call arguments. Every step that consumes a token also
 * skips the white space after it, so each parse method starts on a non-space character or at the
 * end.
 */
using System.Globalization;

namespace Autodesk.ProcessPower.DataObjects.Expression
{
    /// <summary>
    /// Parser of the expressions computed columns and filters are written in: operands are property names
    /// (double-quoted when they hold spaces), 'string' literals (a doubled quote inside), numbers and function
    /// calls Name(argument, ...); operators are + - * / and || (concatenation), with unary - and parentheses.
    /// </summary>
    public partial class PnPQryParser
    {
        private string m_text;
        private int m_position;

        /// <summary>Checks the expression; throws PnPExpressionException at the first syntax error.</summary>
        public void ParseExpression(string expression)
        {
            // Null becomes empty, which the check below then rejects as an empty expression at
            // position 0.
            m_text = expression ?? string.Empty;
            m_position = 0;
            SkipWhiteSpace();
            if (m_position == m_text.Length)
                throw new PnPExpressionException("Empty expression", m_position);
            ParseSum();
            // A complete sum that stops before the end has met text no rule accepts: for "a b" the
            // sum ends after a, and 'b' is reported at position 2.
            if (m_position < m_text.Length)
                throw new PnPExpressionException("Unexpected '" + m_text[m_position] + "'", m_position);
        }

        private void ParseSum()
        {
            ParseProduct();
            // Terms are read left to right, any number of them; || is matched as one two-character
            // operator.
            while (TakeOperator("||") || TakeOperator("+") || TakeOperator("-"))
                ParseProduct();
        }

        private void ParseProduct()
        {
            ParseOperand();
            while (TakeOperator("*") || TakeOperator("/"))
                ParseOperand();
        }

        private void ParseOperand()
        {
            if (m_position == m_text.Length)
                throw new PnPExpressionException("Operand expected", m_position);
            // Read before TakeOperator moves the cursor, so c is the operand's first character.
            char c = m_text[m_position];
            // Unary minus recurses into ParseOperand, so --x is accepted.
            if (TakeOperator("-"))
            {
                ParseOperand();
            }
            else if (TakeOperator("("))
            {
                ParseSum();
                Expect(")");
            }
            else if (c == '\'' || c == '"')
            {
                // 'literal' or "quoted property name"; a doubled quote stands for one quote
                int start = m_position++;
                while (true)
                {
                    // The error reports the opening quote's position, not the end of the text.
                    if (m_position == m_text.Length)
                        throw new PnPExpressionException("Unterminated " + (c == '\'' ? "string" : "name"), start);
                    // For 'it''s', the quote after it is followed by another quote, so both are
                    // skipped and scanning goes on to the final quote.
                    if (m_text[m_position++] == c)
                    {
                        if (m_position < m_text.Length && m_text[m_position] == c)
                            m_position++;
                        else
                            break;
                    }
                }
                SkipWhiteSpace();
            }
            else if (char.IsDigit(c) || c == '.')
            {
                int start = m_position;
                // Letters are taken too, so 1e5 reaches TryParse whole and reads as 100000, while
                // 12ab fails as an invalid number instead of leaving ab to the caller.
                while (m_position < m_text.Length && (char.IsLetterOrDigit(m_text[m_position]) || m_text[m_position] == '.'))
                    m_position++;
                double number;
                if (!double.TryParse(m_text.Substring(start, m_position - start), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    throw new PnPExpressionException("Invalid number", start);
                SkipWhiteSpace();
            }
            else if (char.IsLetter(c) || c == '_')
            {
                while (m_position < m_text.Length && (char.IsLetterOrDigit(m_text[m_position]) || m_text[m_position] == '_'))
                    m_position++;
                SkipWhiteSpace();
                // A name followed by ( is a function call; without it the name stands alone as a
                // property name.
                if (TakeOperator("("))
                {
                    // function call: no arguments or a comma separated list
                    if (!TakeOperator(")"))
                    {
                        ParseSum();
                        while (TakeOperator(","))
                            ParseSum();
                        Expect(")");
                    }
                }
            }
            else
            {
                throw new PnPExpressionException("Operand expected", m_position);
            }
        }

        private bool TakeOperator(string op)
        {
            // Compares ordinally, so a match must be exact; on a mismatch it returns false and
            // leaves the cursor where it was.
            if (string.CompareOrdinal(m_text, m_position, op, 0, op.Length) != 0)
                return false;
            m_position += op.Length;
            SkipWhiteSpace();
            return true;
        }

        private void Expect(string op)
        {
            if (!TakeOperator(op))
                throw new PnPExpressionException("'" + op + "' expected", m_position);
        }

        private void SkipWhiteSpace()
        {
            while (m_position < m_text.Length && char.IsWhiteSpace(m_text[m_position]))
                m_position++;
        }
    }
}
