// Stand-in for the ArabicSupport plugin's ArabicFixer: puts each line of Arabic text in display order (no letter shaping).
using System.Text;

namespace ArabicSupport
{
	public class ArabicFixer
	{
		// Text without Arabic letters comes back as it is. Otherwise tashkeel marks are dropped unless showTashkeel,
		// digits become Hindu digits when useHinduNumbers, and each line is reversed for a left-to-right renderer,
		// keeping runs of Latin letters and digits in their own order.
		public static string Fix(string str, bool showTashkeel, bool useHinduNumbers)
		{
			if (string.IsNullOrEmpty(str) || !HasArabic(str)) return str;
			string[] lines = str.Split('\n');
			for (int i = 0; i < lines.Length; i++) lines[i] = FixLine(lines[i], showTashkeel, useHinduNumbers);
			return string.Join("\n", lines);
		}

		static bool HasArabic(string s)
		{
			foreach (char c in s) if (IsArabic(c)) return true;
			return false;
		}

		static bool IsArabic(char c) { return (c >= '\u0600' && c <= '\u06FF' && !(c >= '\u0660' && c <= '\u0669')) || (c >= '\uFB50' && c <= '\uFEFC'); }
		static bool IsMark(char c) { return (c >= '\u064B' && c <= '\u0652') || c == '\u0670'; }
		static bool IsLtr(char c) { return char.IsLetterOrDigit(c) && !IsArabic(c); }

		static string FixLine(string line, bool showTashkeel, bool useHinduNumbers)
		{
			StringBuilder src = new StringBuilder();
			foreach (char c in line)
			{
				if (IsMark(c) && !showTashkeel) continue;
				src.Append(useHinduNumbers && c >= '0' && c <= '9' ? (char)('\u0660' + (c - '0')) : c);
			}
			StringBuilder outp = new StringBuilder();
			int i = src.Length;
			while (i > 0)
			{
				if (IsLtr(src[i - 1]))
				{
					int end = i;
					while (i > 0 && IsLtr(src[i - 1])) i--;
					outp.Append(src.ToString(i, end - i));
				}
				else outp.Append(src[--i]);
			}
			return outp.ToString();
		}
	}
}
