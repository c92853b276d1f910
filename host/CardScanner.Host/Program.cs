// The host program: the phone's platform starts the app, then typed commands are the screen and fingers.
using CardScanner.Host;

// Printed by the "help" command; it lists every command the switch below handles.
const string Help = """
    commands (one a line; ITEM is the number shown in [ ], or its text or a part of it; "quote" a text that is a number):
      show                    the current page again
      tap ITEM                tap a button, row, menu item or snackbar action
      type ITEM TEXT          type TEXT into an entry (replaces its text)
      enter ITEM              the keyboard's Enter key in an entry
      toggle ITEM             flip a switch or check box
      pick ITEM OPTION        choose an option of a picker or choice control
      answer BUTTON           answer the open alert or action sheet
      menu                    open the flyout menu
      back                    the Back key
      scan TEXT               show a code to the scanner (camera, or the Datalogic trigger)
      scroll                  scroll the list on the screen to its end (it may load its next page)
      refresh                 pull the list on the screen down to reload it
      wait N                  let N seconds pass (timers, the sync job)
      network off|on          the phone loses / gets back its network
      sleep | resume          the app goes to the background / comes back
      quit
    """;

var options = HostOptions.FromArgs(args);
// When the platform reports that the app has ended, the host prints a notice and exits the whole
// process with code 0.
HostPlatform.Killed += () => { Console.WriteLine("** the app ended"); Environment.Exit(0); };
HostPlatform.Install(options);
Console.WriteLine($"CardScanner on a {(options.IsDatalogic ? "Datalogic Joya Touch A6" : "generic phone")}, data in {options.DataDir}, server {options.ServerUrl}. Type 'help' for commands.");
// Start runs after Install, and the first Print shows the opening page before any command is read.
HostPlatform.Start();
Print();

// ReadLine returns null at the end of input, which ends the loop and the program.
while (Console.ReadLine() is string line)
{
    // Splits into at most three parts, so "type 3 hello world" gives a1 "3" and a2 "hello world";
    // an empty line reprints the screen.
    var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
    if (parts.Length == 0 || parts[0] == "show") { Print(); continue; }
    string a1 = parts.Length > 1 ? parts[1] : "", a2 = parts.Length > 2 ? parts[2] : "";
    // The text after "tap", "answer", "scan"... is taken whole, spaces included.
    string rest = line.Trim().Split(' ', 2).ElementAtOrDefault(1) ?? "";
    // Stays true for commands that report no result (menu, back, wait, network, sleep), so only a
    // failed match or a blocked touch prints a complaint.
    bool ok = true;
    try
    {
        switch (parts[0])
        {
            // continue skips Settle and Print, so help and unknown commands do not redraw the
            // screen.
            case "help": Console.WriteLine(Help); continue;
            case "quit": return;
            case "tap": ok = Screen.Tap(rest); break;
            case "type": ok = Screen.Type(a1, a2); break;
            case "enter": ok = Screen.Enter(rest); break;
            // Switch and check box items carry a flip as their tap action, so Tap serves for
            // toggling.
            case "toggle": ok = Screen.Tap(rest); break;
            case "pick": ok = Screen.Pick(a1, a2); break;
            case "answer": ok = Screen.Answer(rest); break;
            case "menu": Screen.Menu(); break;
            case "back": Screen.Back(); break;
            case "scan": ok = Screen.Scan(rest); break;
            case "scroll": ok = Screen.Scroll(); break;
            case "refresh": ok = Screen.Refresh(); break;
            // A missing or non-numeric N makes double.Parse throw, and the catch below prints its
            // message.
            case "wait": Thread.Sleep(TimeSpan.FromSeconds(double.Parse(a1))); break;
            // Any argument other than "off" brings the network back.
            case "network": HostPlatform.Online = a1 != "off"; break;
            case "sleep": HostPlatform.Sleep(); break;
            case "resume": HostPlatform.Resume(); break;
            default: Console.WriteLine("unknown command; type 'help'"); continue;
        }
    }
    catch (Exception e) { Console.WriteLine($"!! {e.GetBaseException().Message}"); }
    // Screen actions refuse every touch while an alert is open, so the message names the alert;
    // for answer it reports that no button matched.
    if (!ok) Console.WriteLine(parts[0] != "answer" && HostPlatform.Alerts.Count > 0 ? "!! an alert is open: answer it first" : $"!! nothing matches '{line.Trim()}' on this screen");
    // Lets the app finish its work before the page is printed.
    HostPlatform.Settle();
    Print();
}

// Queued platform events print first, then the screen; Describe also renumbers the items that
// later commands refer to.
static void Print()
{
    while (HostPlatform.Events.TryDequeue(out var e)) Console.WriteLine($"** {e}");
    Console.Write(Screen.Describe());
}
