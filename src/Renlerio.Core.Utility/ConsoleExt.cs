/*
 * Reads console keys without echo into a SecureString and prints maskChar in place of each
 * character. Backspace and the left and right arrows edit within the entry, and Enter ends it. The
 * cursor column minus the starting column is the position within the string.
 */
using System;
using System.Security;

namespace Renlerio.Core.Utility
{
	public static class ConsoleExt
	{
		public static SecureString ReadSecureString(char maskChar = '*')
		{
			SecureString pwd = new SecureString();

			var pwdStart = Console.CursorLeft;

			for (;;)
			{
				var keyInfo = Console.ReadKey(true);

				// Control keys other than Enter, Backspace and the two arrows are ignored.
				if (Char.IsControl(keyInfo.KeyChar))
				{
					if (keyInfo.Key == ConsoleKey.Enter)
					{
						Console.WriteLine();
						break;
					}

					if (keyInfo.Key == ConsoleKey.Backspace)
					{
						if (Console.CursorLeft > pwdStart)
						{
							if (Console.CursorLeft - pwdStart - 1 < pwd.Length)
							{
								// This removes the character left of the cursor. All masks look
								// alike, so only the last mask cell is blanked before the cursor
								// steps back a column.
								pwd.RemoveAt(Console.CursorLeft - pwdStart - 1);

								var lastLoc = Console.CursorLeft;
								Console.CursorLeft = pwdStart + pwd.Length;
								Console.Write(' ');
								Console.CursorLeft = --lastLoc;
							}
						}
					}
					else if (keyInfo.Key == ConsoleKey.RightArrow)
					{
						if (Console.CursorLeft < pwdStart + pwd.Length)
							Console.CursorLeft++;
					}
					else if (keyInfo.Key == ConsoleKey.LeftArrow)
					{
						if (Console.CursorLeft > pwdStart)
							Console.CursorLeft--;
					}
				}
				else
				{
					pwd.InsertAt(Console.CursorLeft - pwdStart, keyInfo.KeyChar);

					var lastLoc = Console.CursorLeft;
					Console.CursorLeft = pwdStart + pwd.Length - 1;
					Console.Write(maskChar);
					Console.CursorLeft = ++lastLoc;
				}
			}

			return pwd;
		}
	}
}
