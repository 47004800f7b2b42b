using System;
using System.Collections.Generic;
using System.Linq;

namespace RaldeRio.MfgCommon
{
    /// <summary>
    /// Vytvoření multi-lines textu podle zadané délky řádku a zadaného oddělovače - tím víceřádkové texty vždy končí
    /// </summary>
    public class MultilineBuilder
    {
        string _text = null;
        int _lineLenght = 80;
        /// <summary>
        /// The default holds a single multi-character divider string. Splitting is on the whole
        /// string, not on each of its characters.
        /// </summary>
        string[] _lineDividers = new string[] { "¨°;^" }; // oddělovače kde text má/může být odřádkován podle délky řádku definované v _lineLenght

        /// <summary>
        /// vytvoření multi-lines textu podle zadané délky řádku a zadaného oddělovače - tím víceřádkové texty vždy končí
        /// </summary>
        /// <param name="text"></param>
        public MultilineBuilder(string text)
        {
            _text = text;
        }
        /// <summary>
        /// vytvoření multi-lines textu podle zadané délky řádku a zadaného oddělovače - tím víceřádkové texty vždy končí
        /// </summary>
        /// <param name="text"></param>
        public MultilineBuilder(string text, int lineLenght)
        {
            _text = text;
            _lineLenght = lineLenght;
        }

        /// <summary>
        /// vytvoření multi-lines textu podle zadané délky řádku a zadaného oddělovače - tím víceřádkové texty vždy končí
        /// </summary>
        /// <param name="text"></param>
        public MultilineBuilder(string text, int lineLenght, string[] lineDividers)
        {
            _text = text;
            _lineLenght = lineLenght;
            if(lineDividers != null)
                _lineDividers = lineDividers;
        }

        /// <summary>
        /// Normalises line endings, splits on the dividers, then wraps each piece to at most
        /// _lineLenght characters. Every piece gives at least one output line, even when it is
        /// empty.
        /// </summary>
        public List<string> ParseToLines()
        {
            List<string> mtexts = new List<string>();
            try
            {
                // nejprve jen fixace <cr/lf>
                const string crlf = "\r\n";
                // CRLF is replaced first, so a Windows line break counts as one break and not two.
                // A lone CR is then treated as LF.
                string text = _text.Replace(crlf, "\n").Replace('\r', '\n');
                var textlines = text.Split(new char[] { '\n' });
                foreach (string textline in textlines)
                {
                    // druhá část = rozdělení na podle zadané maximální délky
                    // přípravy pro "rozdělení použitím oddělovačů"
                    string[] p_tokens = textline.Split(_lineDividers, StringSplitOptions.None);

                    // do výstupu bude uložen aktuální text (tento text se při tom může rozdělit do jednoho, nebo vícero řádků podle zadané délky)
                    for (int p_i = 0; p_i < p_tokens.Length; p_i++)
                    {
                        // The loop always shrinks the token, because the cut position is at least
                        // 1 when _lineLenght is positive. A zero or negative length would repeat
                        // forever or throw.
                        while (p_tokens[p_i].Length > _lineLenght)
                        {
                            int p_sepPos;
                            // Searches backwards from index _lineLenght, which is valid because
                            // the token is longer than that. The character at the cut moves to the
                            // next line, where Trim drops a space.
                            for (p_sepPos = _lineLenght; p_sepPos > -1; p_sepPos--)
                            {
                                // existuje oddělovač? 
                                if (" .,:?!".Contains(p_tokens[p_i].Substring(p_sepPos, 1)))
                                    break;
                            }
                            // With no break character found, or one only at position 0, the text
                            // is cut hard at the line length. Example: with length 10,
                            // "abcdefghijklm" becomes "abcdefghij" and "klm".
                            if(p_sepPos <= 0)
                                p_sepPos = _lineLenght;
                            // rozdělování
                            mtexts.Add(p_tokens[p_i].Substring(0, p_sepPos).Trim());
                            p_tokens[p_i] = p_tokens[p_i].Substring(p_sepPos).Trim();
                        }
                        // aktuální text
                        mtexts.Add(p_tokens[p_i].Trim());
                    }
                }
            }
            catch (Exception ex)
            {
                // Rethrows with only the message, so the original exception type and stack trace
                // are lost. A null text ends up here as well.
                throw new Exception("chyba rozdělení na řádky: " + ex.Message);
            }
            return mtexts;
        }

         /// <summary>
        /// sestaví z uložených množných textů jeden text, oddělený znakem CR+LF
        /// </summary>
        /// <returns></returns>
        public string ParseToRow()
        {
            bool trimmed;
            // 999999 works as an effectively unlimited line count.
            return ParseToRow(null, 999999
                , out trimmed);
        }

        /// <summary>
        /// sestaví z uložených množných textů jeden text, oddělený znakem CR+LF
        /// </summary>
        /// <returns></returns>
        public string ParseToRow(string lineDelimiter, int maxLineCount, out bool trimmed)
        {
            // Joins lines with the delimiter, with nothing after the last line. A maxLineCount of
            // 0 gives "" with trimmed=true when any line exists, and a negative count never trims.
            string result = "";
            trimmed = false;
            if(lineDelimiter == null)
                lineDelimiter = Environment.NewLine;

            bool hasLines = false;
            foreach (var line in ParseToLines())
            {
                if (maxLineCount == 0)
                {
                    trimmed = true;
                    break;
                }
                result += (String.Format("{0}{1}", line, lineDelimiter));
                hasLines = true;
                maxLineCount--;
            }
            // Removes the delimiter after the last line. Example: lines "a","b" with CRLF give
            // "a\r\nb".
            if(hasLines)
                result = result.Substring(0, result.Length - lineDelimiter.Length);

            return result;
        }
    }
}
