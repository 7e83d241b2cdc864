/*
 * Python editing support for the ICSharpCode text editor: a formatting strategy that indents one
 * extra level after a line ending in a colon, and a folding strategy that builds fold markers for
 * def and class blocks from indentation. The folding strategy walks the lines top to bottom and
 * keeps a stack of open blocks. A line whose first non-whitespace word starts at the same or a
 * smaller word index than an open block closes that block. Each closed block stretches its
 * parent's end to its own end, and any blocks still open are closed once the last line is reached.
 */
using System;
using System.Collections.Generic;
using ICSharpCode.TextEditor.Document;
using ICSharpCode.TextEditor;

namespace Ripe.SharpDev
{
    class PythonFormattingStrategy : DefaultFormattingStrategy
    {
        /// <summary>
        /// When the previous line's raw text ends with ":", the line gets the previous line's
        /// indentation plus one level, and the new indentation length is returned; for example,
        /// after "    def f():" with tabs converted the line gets 8 spaces and 8 is returned. A
        /// trailing space or comment after the colon falls through to the base behaviour.
        /// </summary>
        protected override int SmartIndentLine(TextArea area, int line)
        {
            IDocument document = area.Document;
            LineSegment previousLine = document.GetLineSegment(line - 1);

            if (document.GetText(previousLine).EndsWith(":"))
            {
                LineSegment curLine = document.GetLineSegment(line);

                string indentation = "    ";
                if (!area.TextEditorProperties.ConvertTabsToSpaces) indentation = "\t";

                string newIndentation = GetIndentation(area, line - 1) + indentation;
                // The current line's existing text, including any whitespace it already starts
                // with, is kept after the new indentation.
                document.Replace(curLine.Offset, curLine.Length, newIndentation + document.GetText(curLine));

                return newIndentation.Length;
            }
            else
            {
                return base.SmartIndentLine(area, line);
            }
        }
    }

    /// <summary>
    /// An extremely simple folding strategy that uses the indentation to determine whether
    /// a block should be folded or not.
    /// </summary>
    class PythonFoldingStrategy : IFoldingStrategy
    {
        /// <summary>
        /// Holds an open block's header position, its latest known end, and the trimmed header text
        /// shown when folded.
        /// </summary>
        class FoldInfo
        {
            public int start_line;
            public int end_line;
            public int start_column;
            public int end_column;
            public string foldtext;
        }

        /// <summary>
        /// Matching is ordinal and case-sensitive, so only these exact lowercase keywords open a
        /// fold.
        /// </summary>
        static readonly string[] m_tokens = new string[] { "def", "class" };

        static bool IsStartToken(string token)
        {
            for (int i = 0; i < m_tokens.Length; ++i)
            {
                if (token.Equals(m_tokens[i], StringComparison.Ordinal)) return true;
            }
            return false;
        }

        /// <summary>
        /// Returns an index into the word list, not a character column; GenerateFoldMarkers uses it
        /// as the indentation measure. Returns -1 for a null list or one with only whitespace.
        /// </summary>
        static int FirstNonWhiteSpaceWord(List<TextWord> words)
        {
            if (words == null) return -1;

            for (int i = 0; i < words.Count; ++i)
            {
                if (!words[i].IsWhiteSpace) return i;
            }

            return -1;
        }

        /// <summary>
        /// The last non-whitespace word must be exactly ":", so a comment after the colon stops the
        /// line from opening a block.
        /// </summary>
        static bool LastWordIsColon(List<TextWord> words)
        {
            if (words == null) return false;

            int count = words.Count;
            for (int i = count - 1; i >= 0; --i)
            {
                if (!words[i].IsWhiteSpace) return words[i].Word == ":";
            }

            return false;
        }

        public List<FoldMarker> GenerateFoldMarkers(IDocument document, string fileName, object parseInformation)
        {
            Stack<FoldInfo> folds = new Stack<FoldInfo>();
            List<FoldMarker> list = new List<FoldMarker>();

            for (int i = 0; i < document.TotalNumberOfLines; ++i)
            {
                LineSegment line = document.GetLineSegment(i);
                if (line.IsDeleted) continue;

                var words = line.Words;
                int first_nw = FirstNonWhiteSpaceWord(words);
                // Blank and whitespace-only lines are skipped, so they neither close blocks nor
                // extend a block's end.
                if (first_nw < 0) continue;

                // pop higher indented blocks from the stack
                while (folds.Count > 0 && folds.Peek().start_column >= first_nw)
                {
                    // For example, a block whose header starts at word index 2 closes when a later
                    // line's first word is at index 2 or less.
                    FoldInfo f = folds.Pop();
                    list.Add(new FoldMarker(document, f.start_line, f.start_column, f.end_line, f.end_column, FoldType.MemberBody, f.foldtext));
                    if (folds.Count > 0)
                    {
                        // make upper fold block touch next line below this fold
                        folds.Peek().end_line = f.end_line;
                        folds.Peek().end_column = f.end_column;
                    }
                }

                // if this word starts a new block..
                TextWord word = words[first_nw];
                // A block opens only when the line starts with def or class and ends with a colon.
                if (word != null && IsStartToken(word.Word) && LastWordIsColon(words))
                {
                    FoldInfo f = new FoldInfo();

                    f.foldtext = document.GetText(line).Trim();

                    // start block at the current location
                    f.start_column = first_nw;
                    f.start_line = line.LineNumber;

                    // pop higher indented blocks from the stack
                    while (folds.Count > 0 && folds.Peek().start_column >= first_nw)
                    {
                        FoldInfo x = folds.Pop();
                        list.Add(new FoldMarker(document, x.start_line, x.start_column, x.end_line, x.end_column, FoldType.MemberBody, x.foldtext));
                        if (folds.Count > 0)
                        {
                            // make upper fold block touch next line below this fold
                            folds.Peek().end_line = x.end_line;
                            folds.Peek().end_column = x.end_column;
                        }
                    }

                    // The new block's end is set just below, so a header with no body gives a
                    // one-line fold.
                    folds.Push(f);
                }

                // set end location of current block
                if (folds.Count > 0)
                {
                    // The innermost open block ends on this line, so each block ends at the last
                    // non-blank line seen inside it.
                    FoldInfo f = folds.Peek();
                    f.end_line = line.LineNumber;
                    f.end_column = line.TotalLength;
                }
            }

            // Closes the blocks still open at the end of the document, innermost first, and
            // stretches each parent's end to match.
            while (folds.Count > 0)
            {
                FoldInfo f = folds.Pop();
                list.Add(new FoldMarker(document, f.start_line, f.start_column, f.end_line, f.end_column, FoldType.MemberBody, f.foldtext));
                if (folds.Count > 0)
                {
                    // make upper fold block touch next line below this fold
                    FoldInfo fold = folds.Peek();
                    fold.end_line = f.end_line;
                    fold.end_column = f.end_column;
                }
            }

            return list;
        }
    }
}
