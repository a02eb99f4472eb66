// Runs the game from its start, as a player would, against the server stand-in started in-process.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

public sealed class CGameRun : IDisposable
{
	public readonly CGameServer Server = new CGameServer();
	// Each run has its own folder: PlayerPrefs file and image cache.
	public readonly string Folder = Directory.CreateTempSubdirectory("ranch").FullName;

	// Settings the player starts with (null: unset), e.g. RANCH_FACEBOOK_ID.
	public readonly Dictionary<string, string> Settings = new Dictionary<string, string> { { "RANCH_FACEBOOK_ID", null } };

	public CGameRun()
	{
		Server.Start(0);
	}

	// Starts the player, types the commands on its console and returns what it printed.
	public string Play(params string[] a_rgCommands)
	{
		return PlayChanging(a_rgCommands, null);
	}

	// Plays a_rgFirst; with a_change, once the game has printed a "screen" after them, a_change runs
	// on the server; then a_rgThen is played. Returns all the game printed.
	public string PlayChanging(string[] a_rgFirst, Action a_change, params string[] a_rgThen)
	{
		ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Player.dll"))
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			WorkingDirectory = Folder,
		};
		start.Environment["RANCH_SERVER"] = "http://127.0.0.1:" + Server.Port;
		start.Environment["RANCH_PREFS"] = Path.Combine(Folder, "ranch.prefs");
		start.Environment["RANCH_LANGUAGE"] = "fr";
		foreach (KeyValuePair<string, string> setting in Settings)
		{
			start.Environment[setting.Key] = setting.Value;
		}
		using (Process player = Process.Start(start))
		{
			StringBuilder output = new StringBuilder();
			player.StandardInput.WriteLine(string.Join("\n", a_rgFirst));
			if (a_change != null)
			{
				player.StandardInput.WriteLine("screen");
				player.StandardInput.Flush();
				for (string line = ""; !line.StartsWith("scene \""); output.AppendLine(line))
				{
					line = player.StandardOutput.ReadLine();
				}
				a_change();
			}
			player.StandardInput.Write(string.Join("\n", a_rgThen) + "\nquit\n");
			player.StandardInput.Close();
			output.Append(player.StandardOutput.ReadToEnd());
			player.WaitForExit();
			return output.ToString();
		}
	}

	// Logs in from the Login screen, closes the news, then types the commands.
	public string PlayLoggedIn(string a_strMail, string a_strPassword, params string[] a_rgCommands)
	{
		return Play(LogIn(a_strMail, a_strPassword).Concat(a_rgCommands).ToArray());
	}

	// The news window opens over MainMenu after a login: its close button is tapped.
	public static string[] LogIn(string a_strMail, string a_strPassword)
	{
		return new[] { "wait 5", "type emailCreate " + a_strMail, "type password " + a_strPassword, "press Se connecter", "wait 15", "tap 801 132", "wait 1" };
	}

	// The last screen that the output printed.
	public static string LastScreen(string a_strOutput)
	{
		return a_strOutput.Substring(a_strOutput.LastIndexOf("scene \"", StringComparison.Ordinal));
	}

	public void Dispose()
	{
		Server.Stop();
		Directory.Delete(Folder, true);
	}
}
