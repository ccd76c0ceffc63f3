using System;
using Renlerio.Core.Utility;

// Asks for a password at the terminal, as a caller of Renlerio.Core.Utility would.
Console.Write("Password: ");
var password = ConsoleExt.ReadSecureString().ConvertToUnsecureString();

// Only the length is printed here, not the typed characters.
Console.WriteLine("You typed " + password.Length + " characters.");

var connectionString = "Server=localhost;User Id=app;Password=" + password + ";";
Console.WriteLine("Connection string: " + StringExt.MaskKeyValueString(connectionString, new[] { "Password" }));
