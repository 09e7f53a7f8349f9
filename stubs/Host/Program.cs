// The device host: starts the app as a phone would (Phone.cs), writes its screen as text (Screen.cs)
// and takes typed commands on standard input, one a line, until "quit".
using Host;

var phone = new Phone();
var screen = new Screen(phone);
Console.WriteLine(Screen.Help);
phone.Start();
Console.Write(screen.Write());
for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
    Console.Write(screen.Do(line));
