using System;
using Renlerio.Core.Utility;

// Asks for a password at the terminal, as a caller of Renlerio.Core.Utility would.
Console.Write("Password: ");
var password = ConsoleExt.ReadSecureString();

Console.WriteLine("You typed: " + password.ConvertToUnsecureString());

var connectionString = "Server=localhost;User Id=app;Password=" + password.ConvertToUnsecureString() + ";";
Console.WriteLine("Connection string: " + StringExt.MaskKeyValueString(connectionString, new[] { "Password" }));
