// Stand-in for ArabicSupport.ArabicFixer (Arabic Support for Unity): shapes Arabic letters into their contextual presentation forms (Unicode Arabic Presentation Forms-B) and reverses the text for left-to-right display.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ArabicSupport
{
	public class ArabicFixer
	{
		// How many forms each letter of U+0621..U+063A, then U+0641..U+064A has: 1 non-joining (hamza), 2 right-joining
		// (isolated, final), 4 dual-joining (isolated, final, initial, medial). Their presentation forms follow one
		// another in the same order from U+FE80, up to the lam-alef ligatures at U+FEF5.
		const string c_formCounts = "12222424244444222244444444" + "4444444224";
		const char c_lam = '\u0644';
		const char c_tatweel = '\u0640';
		static readonly Dictionary<char, (int isolated, int forms)> s_letters = new Dictionary<char, (int, int)>();

		static ArabicFixer()
		{
			int code = 0xFE80, i = 0;
			foreach (int c in Enumerable.Range(0x0621, 26).Concat(Enumerable.Range(0x0641, 10)))
			{
				int forms = c_formCounts[i++] - '0';
				s_letters[(char)c] = (code, forms);
				code += forms;
			}
		}

		/// <summary>Lam followed by this alef joins into one ligature (isolated form; final is the next code), 0 if none.</summary>
		static int LamAlef(char alef) => alef switch { '\u0622' => 0xFEF5, '\u0623' => 0xFEF7, '\u0625' => 0xFEF9, '\u0627' => 0xFEFB, _ => 0 };

		/// <summary>Vowel marks: transparent to joining, kept after their letter.</summary>
		static bool IsMark(char c) => (c >= '\u064B' && c <= '\u065F') || c == '\u0670';

		static bool IsRightToLeft(char c) =>
			(c >= '\u0600' && c <= '\u06FF' && !(c >= '\u0660' && c <= '\u0669') && !(c >= '\u06F0' && c <= '\u06F9'))
			|| (c >= '\uFB50' && c <= '\uFDFF') || (c >= '\uFE70' && c <= '\uFEFF');

		/// <summary>The forms a joining character has (tatweel joins both ways), 0 for anything that doesn't join.</summary>
		static int Forms(char c) => c == c_tatweel ? 4 : s_letters.TryGetValue(c, out var letter) ? letter.forms : 0;

		/// <summary>The nearest character before (step -1) or after (step 1) index i, skipping vowel marks.</summary>
		static char Neighbour(string s, int i, int step)
		{
			for (i += step; i >= 0 && i < s.Length; i += step)
				if (!IsMark(s[i]))
					return s[i];
			return '\0';
		}

		public static string Fix(string str)
		{
			if (string.IsNullOrEmpty(str) || !str.Any(s_letters.ContainsKey))
				return str;
			return string.Join("\n", str.Split('\n').Select(line => Reverse(Shape(line))));
		}

		static string Shape(string s)
		{
			var shaped = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (!s_letters.TryGetValue(c, out var letter))
				{
					shaped.Append(c);
					continue;
				}
				bool joinsPrevious = letter.forms > 1 && Forms(Neighbour(s, i, -1)) == 4;
				if (c == c_lam && i + 1 < s.Length && LamAlef(s[i + 1]) != 0)
				{
					shaped.Append((char)(LamAlef(s[++i]) + (joinsPrevious ? 1 : 0)));
					continue;
				}
				bool joinsNext = letter.forms == 4 && Forms(Neighbour(s, i, 1)) > 1;
				int form = joinsPrevious ? (joinsNext ? 3 : 1) : (joinsNext ? 2 : 0);
				shaped.Append((char)(letter.isolated + form));
			}
			return shaped.ToString();
		}

		/// <summary>Right-to-left order for left-to-right display: letters (with their marks), spaces and punctuation
		/// are reversed; runs of other text (digits, Latin words) and the literal "\n" line break keep their own order.</summary>
		static string Reverse(string s)
		{
			var tokens = new List<string>();
			for (int i = 0; i < s.Length;)
			{
				int start = i;
				if (IsLiteralBreak(s, i))
					i += 2;
				else if (IsRightToLeft(s[i]))
					for (i++; i < s.Length && IsMark(s[i]); i++) { }
				else if (char.IsWhiteSpace(s[i]))
					i++;
				else
					for (; i < s.Length && !IsRightToLeft(s[i]) && !char.IsWhiteSpace(s[i]) && !IsLiteralBreak(s, i); i++) { }
				tokens.Add(s.Substring(start, i - start));
			}
			tokens.Reverse();
			return string.Concat(tokens);
		}

		static bool IsLiteralBreak(string s, int i) => s[i] == '\\' && i + 1 < s.Length && s[i + 1] == 'n';
	}
}
