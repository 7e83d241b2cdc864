/*
 * Decides, from the key just typed and the words on the caret's line, which completion list a
 * Python editor tab should open, and builds that list. GetCompletionProvider hands back one of the
 * editor's three providers (module names, module items or dot members) or null. The chosen
 * provider's GenerateCompletionData asks an Intellisense instance for names and wraps them as
 * DefaultCompletionData with icon indices. All providers share the base class's key handling and
 * insertion. When a provider is built with a null Intellisense, it uses the one created lazily by
 * CodeComplete.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Text;
using ICSharpCode.TextEditor;
using ICSharpCode.TextEditor.Document;
using ICSharpCode.TextEditor.Gui.CompletionWindow;
using System.Drawing;
using System.IO;
using RhinoDLR_Python;

#endregion

namespace Ripe.SharpDev
{

	static class CodeComplete
	{
		/// <summary>
		/// Only a space or a dot can open a list; any other key, an empty line, or a caret after a
		/// non-word token yields null, so no window opens.
		/// </summary>
		public static ICompletionDataProvider GetCompletionProvider(EditorTabPage editor, char key)
		{
			switch (key)
			{
				case ' ':
				case '.':
					break;
				default:
					return null;
			}
			LineSegment line = editor.Document.GetLineSegment(editor.ActiveTextAreaControl.Caret.Line);
			if (line == null)
				return null;
			List<TextWord> words = line.Words;
			if (words == null || words.Count < 1)
				return null;

			// make sure the previous word is not in a comment or text
			var x = editor.ActiveTextAreaControl.Caret.Column - 1;
			TextWord pw = line.GetWord(x);
			if (pw == null || pw.Type != TextWordType.Word)
				return null;
			// This relies on the highlighting colours to tell comments and strings apart, so
			// changing those colours in the syntax scheme changes which words are skipped.
			if (pw.Color == Color.Green || pw.Color == Color.Red)
				return null;
			// Import file names

			if (key == ' ')
			{
				TextWord tw = line.GetWord(0);
				if (tw != null)
				{
					int n = line.Words.Count;
					// When the first word is the only word, as in "import" or "from" followed by
					// the typed space, module names are offered.
					if (n == 1)
					{
						if (tw.Word.Equals("import", StringComparison.Ordinal) || tw.Word.Equals("from", StringComparison.Ordinal))
							return editor.ModuleNameProvider;
					}
					else if (n > 1)
					{
						string pword = pw.Word;
						// A comma on an import line, as in "import os," followed by a space,
						// starts another module name.
						if (tw.Word.Equals("import", StringComparison.Ordinal) && pword.Equals(",", StringComparison.Ordinal))
							return editor.ModuleNameProvider;
						// import words
						var kls = tw.Word.Equals("from", StringComparison.Ordinal);
						// On a from-line, a space after "import" or after a comma lists the items
						// inside the named module.
						if (kls)
						{
							if (pword.Equals("import", StringComparison.Ordinal) || pword.Equals(",", StringComparison.Ordinal))
								return editor.ModuleItemProvider;
						}
					}
				}
			}


			// Import class names
			if (key == '.')
			{
				TextWord tw = line.GetWord(0);
				if (tw != null)
				{
					int n = line.Words.Count;
					if (n > 1)
					{
						// A dot on a line that starts with import or from and has more than one
						// word, as in "from Rhino.", lists module items rather than object
						// members.
						if (tw.Word.Equals("import", StringComparison.Ordinal) || tw.Word.Equals("from", StringComparison.Ordinal))
							return editor.ModuleItemProvider;
					}
					// Outside import lines, a dot after a word starting with a letter asks for
					// members of that expression.
					char c = pw.Word[0];
					if (Char.IsLetter(c))
						return editor.DotProvider;
				}
			}

			return null;
		}

		/// <summary>
		/// Created on the first read of Intellisense and then reused by every provider that was
		/// given no instance of its own.
		/// </summary>
		private static Intellisense m_intellisense;

		public static Intellisense Intellisense
		{
			get { return m_intellisense ?? (m_intellisense = new Intellisense()); }
		}
	}

	abstract class CompletionProviderBase : ICompletionDataProvider
	{
		#region ICompletionDataProvider Members
		private readonly Intellisense m_intellisense;
		private RhinoDLR_Python.Controls.PythonImages m_images;

		protected CompletionProviderBase(Intellisense intellisense)
		{
			m_intellisense = intellisense;
		}

		protected Intellisense Intellisense
		{
			get { return m_intellisense ?? CodeComplete.Intellisense; }
		}

		public System.Windows.Forms.ImageList ImageList
		{
			// The image list object is built on the first request and kept for later calls.
			get { return (m_images ?? (m_images = new RhinoDLR_Python.Controls.PythonImages())).m_images_icons; }
		}

		public string PreSelection
		{
			get { return null; }
		}

		public int DefaultIndex
		{
			get { return -1; }
		}

		// Request a list of available class and function names
		public CompletionDataProviderKeyResult ProcessKey(char key)
		{
			// Letters, digits and underscores keep filtering the list as part of an identifier;
			// any other key inserts the selected entry.
			if (Char.IsLetterOrDigit(key) || key == '_')
				return CompletionDataProviderKeyResult.NormalKey;
			return CompletionDataProviderKeyResult.InsertionKey;
		}

		public bool InsertAction(ICompletionData data, TextArea textArea, int insertionOffset, char key)
		{
			// The caret is moved back to where completion started so that the chosen item is
			// inserted at that offset.
			textArea.Caret.Position = textArea.Document.OffsetToPosition(insertionOffset);
			return data.InsertAction(textArea, key);
		}

		#endregion

		/// <summary>
		/// Returning null means no list; each derived provider overrides this.
		/// </summary>
		public virtual ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
		{
			return null;
		}
	}

	// Import file names
	class ModuleNameCompletionProvider : CompletionProviderBase
	{
		public ModuleNameCompletionProvider(Intellisense intellisense)
			: base(intellisense)
		{
		}

		/// <summary>
		/// Starts from Intellisense's module list, then for a .py file adds sibling .py modules
		/// (except the edited file) and subfolder names.
		/// </summary>
		public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
		{
			List<string> files = Intellisense.GetModuleList();
			if (files == null || files.Count < 1)
				return null;
			List<ICompletionData> mycompletiondata = new List<ICompletionData>(files.Count);
			for (int i = 0; i < files.Count; i++)
			{
				string e = files[i];
				char f = e[0];
				int icon = 10;
				// The icon follows the first letter: "Rhino" gets icon 2 (class), "os" gets 10.
				// Local files and folders added below use icon 0.
				if (Char.IsUpper(f))
					icon = 2; // class
				mycompletiondata.Add(new DefaultCompletionData(e, icon));
			}
			// Add the modules found beside the current python document
			if (fileName.EndsWith(".py", StringComparison.OrdinalIgnoreCase))
			{
				string folder = Path.GetDirectoryName(fileName);
				if (String.IsNullOrWhiteSpace(folder))
					return null;

				// single modules
				string[] pyfiles = Directory.GetFiles(folder, "*.py");
				// A single .py file is taken to be the edited one, so there is nothing to add.
				if (pyfiles != null && pyfiles.Length > 1)
				{
					for (int i = 0; i < pyfiles.Length; i++)
					{
						// Help complete where module name doesn't match the class name
						// example: Dependencies.py(module) -> DependencyValidator (class)
						// import Dependencies
						// Dependencies.DependencyValidator()
						if (pyfiles[i].Equals(fileName, StringComparison.OrdinalIgnoreCase))
							continue;
						var pyfile = Path.GetFileNameWithoutExtension(pyfiles[i]);
						mycompletiondata.Add(new DefaultCompletionData(pyfile, 0));
					}
				}

				// subfolder modules
				string[] subfolders = Directory.GetDirectories(folder);
				if (subfolders != null)
				{
					for (int i = 0; i < subfolders.Length; i++)
					{
						// The folder name is the text after the last separator; a path with no
						// separator past index 0 is skipped.
						int me = subfolders[i].LastIndexOf(Path.DirectorySeparatorChar);
						if (me > 0)
						{
							string myfolder = subfolders[i].Substring(me + 1);
							mycompletiondata.Add(new DefaultCompletionData(myfolder, 0));
						}
					}
				}
			}

			return mycompletiondata.ToArray();
		}
	}

	// Get a list of class names from import mods
	class ModuleItemCompletionProvider : CompletionProviderBase
	{
		public ModuleItemCompletionProvider(Intellisense intellisense)
			: base(intellisense)
		{
		}

		/// <summary>
		/// Builds a module path from the caret's line and returns that module's items, all with
		/// icon 10.
		/// </summary>
		public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
		{
			LineSegment line = textArea.Document.GetLineSegment(textArea.Caret.Line);
			if (line == null)
				return null;

			string me = null;
			TextWord firstWord = line.GetWord(0);
			if (firstWord == null || firstWord.Type != TextWordType.Word)
				return null;

			// "from Module" 
			// "from Module import"
			bool kmport = charTyped == ' ';
			bool kdot = charTyped == '.';
			int i;
			if (kdot)
			{
				me = "";
				// Words are prepended from the end of the line back to index 1 and stop at the
				// first non-word token, such as the space after "from". So "from", space, "Rhino",
				// ".", "Geometry" gives "Rhino.Geometry".
				for (i = line.Words.Count - 1; i > 0; i--)
				{
					if (line.Words[i].Type != TextWordType.Word)
						break;
					me = me.Insert(0, line.Words[i].Word);
				}
			}
			else if (kmport && firstWord.Word.Equals("from", StringComparison.Ordinal))
			{
				for (i = 1; i < line.Words.Count; i++)
				{
					TextWord w = line.Words[i];
					if (w.Type != TextWordType.Word)
					{
						if (string.IsNullOrEmpty(me))
							continue;
						break;
					}
					if (me == null)
						me = w.Word;
					else
						me += w.Word;
				}
			}
			if (string.IsNullOrEmpty(me))
				return null;

			List<string> files = Intellisense.GetModuleItems(me);
			if (files == null || files.Count < 1)
				return null;
			List<ICompletionData> mycompletiondata = new List<ICompletionData>(files.Count);
			for (int f = 0; f < files.Count; f++)
			{
				string f1 = files[f];
				mycompletiondata.Add(new DefaultCompletionData(f1, 10));
			}
			return mycompletiondata.ToArray();

		}
	}

	class DotCompletionProvider : CompletionProviderBase
	{
		public DotCompletionProvider(Intellisense intellisense)
			: base(intellisense)
		{
		}
		/// <summary>
		/// Collects the import, from and clr lines above the caret as context, extracts the
		/// expression ending at the caret, and passes both to Intellisense.Evaluate.
		/// </summary>
		public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
		{
			int xline = textArea.Caret.Line;
			StringBuilder sb1 = new StringBuilder();

			// Start off with the imports and packages from the code
			// example import System, import Rhino, Import Rhino.Geometry
			int i;
			for (i = 0; i < xline; i++)
			{
				LineSegment line = textArea.Document.GetLineSegment(i);
				// More than two words means at least a keyword, a space and a name, as in "import
				// os".
				if (line != null && line.Words.Count > 2)
				{
					string first = line.Words[0].Word;
					if (first.Equals("import", StringComparison.Ordinal) || first.Equals("from") || first.Equals("clr"))
						sb1.AppendLine(textArea.Document.GetText(line));
				}
			}

			// Include the any other code existing before the current dot ( code efficiency => move from analyzing the whole document to this line only!)
			LineSegment xlinex = textArea.Document.GetLineSegment(xline);
			if (xlinex == null)
				return null;
			string evaluateText = "";

			// Parse back to the first character to the dot.
			// example: variable.
			// example: variable.function(
			// example: variable.function() ; second evaluation  
			// example: variable.function(9)
			// example: variable.property[0]

			// This is the fastest way to find the first character in the line (not the column)
			if (String.IsNullOrEmpty(evaluateText))
			{
				// xstart begins at the line length and loses each word's length while walking
				// backwards, so it becomes that word's start column. For "a.b" with the caret at
				// column 3, "b" starts at 2, "." at 1 and "a" at 0, giving "a.b". Words starting
				// at or after the caret are ignored.
				int xstart = xlinex.Length;
				for (int wx = xlinex.Words.Count - 1; wx >= 0; wx--)
				{
					TextWord xtextword = xlinex.Words[wx];
					xstart -= xtextword.Length;
					if (xstart < textArea.Caret.Column)
					{
						if (xtextword.Type != TextWordType.Word)
							break;
						char c = xtextword.Word[0];
						if (c != '.' && !Char.IsLetter(c))
							break;

						// This helps eliminate the confusion of the evaluator evaluating code past the caret position
						// example: public MyXClass obj; obj.MyProperty = ""; where the caret is after "obj.MyProperty"
						string word = xtextword.Word;
						// A word that spans the caret is cut at the caret: "abc" starting at
						// column 4 with the caret at 6 becomes "ab".
						if ((xstart + word.Length) >= (textArea.Caret.Column))
							word = word.Substring(0, (textArea.Caret.Column - xstart));
						evaluateText = evaluateText.Insert(0, word);
					}
				}
			}

			List<string> names;
			List<int> images;

			if (!Intellisense.Evaluate(sb1.ToString(), evaluateText, out names, out images))
				return null;
			// A list is built only when each name has a matching image index; otherwise no window
			// opens.
			if (names.Count > 0 && names.Count == images.Count)
			{
				ICompletionData[] mycompletiondata = new ICompletionData[names.Count];
				for (int fx = 0; fx < names.Count; fx++)
					mycompletiondata[fx] = new DefaultCompletionData(names[fx], images[fx]);
				return mycompletiondata;
			}
			return null;
		}
	}
}
