// Stand-in for the phone platform: the console entry. Starts the app on the phone host and prints
// what the user would see. Options: --prefs <file>, --data <folder>, --tablet, --link <uri>,
// --app-action <id>, --pick <file> (what the file picker returns), --seconds N (else until Ctrl+C
// or stdin closes). Lines typed on stdin: sleep, resume, back, link <uri>, action <id>, answer <text>.

using PhoneHost;

var options = new HostOptions();
string link = null, appAction = null;
int seconds = 0;
for (int i = 0; i < args.Length; i++)
{
	switch (args[i])
	{
		case "--prefs": options.PrefsFile = args[++i]; break;
		case "--data": options.DataFolder = args[++i]; break;
		case "--tablet": options.Tablet = true; break;
		case "--link": link = args[++i]; break;
		case "--app-action": appAction = args[++i]; break;
		case "--pick": Host.FilePicker.PickedFile = Path.GetFullPath(args[++i]); break;
		case "--seconds": seconds = int.Parse(args[++i]); break;
		default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
	}
}

Host.Start(options);
if (appAction != null)
	Host.FireAppAction(appAction);
if (link != null)
	Host.OpenLink(link);

if (seconds > 0)
{
	await Task.Delay(TimeSpan.FromSeconds(seconds));
	return 0;
}
string line;
while ((line = Console.ReadLine()) != null)
{
	string arg = line.Contains(' ') ? line[(line.IndexOf(' ') + 1)..] : "";
	switch (line.Split(' ')[0])
	{
		case "sleep": Host.Sleep(); break;
		case "resume": Host.Resume(); break;
		case "back": Host.Back(); break;
		case "link": Host.OpenLink(arg); break;
		case "action": Host.FireAppAction(arg); break;
		case "answer": Host.Answers.Enqueue(arg); break;
	}
}
return 0;
