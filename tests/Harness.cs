using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One start of the game in this process, through the start's own scene and commands, with its output captured.
/// </summary>
public sealed class Game : IDisposable
{
	private readonly StringWriter m_Output = new StringWriter();
	private readonly TextWriter m_Console = Console.Out;
	public readonly Commands Commands = new Commands();
	public readonly string Prefs;

	public Game(string prefs, params string[] args)
	{
		Prefs = prefs ?? NewPrefs();
		Console.SetOut(m_Output);
		Scene.Build(Options.Parse(args.Concat(new[] { "--prefs", Prefs }).ToArray()));
	}

	public static string NewPrefs()
	{
		return Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");
	}

	/// <summary>
	/// Runs the commands and returns what they printed.
	/// </summary>
	public string Run(params string[] lines)
	{
		int start = m_Output.GetStringBuilder().Length;
		foreach (string line in lines)
		{
			Commands.Run(line);
		}
		return m_Output.ToString().Substring(start);
	}

	public string Show() { return Commands.Show(); }

	/// <summary>
	/// Runs until the interstitial check has ended and the first screen is open.
	/// </summary>
	public void Launch()
	{
		Until(() => UIManager.InterstitialStateComp);
		Run("wait 0.1");
	}

	public string State { get { return App.State.CurrentStateNo.ToString(); } }

	/// <summary>
	/// Runs frames until the condition holds, giving the network real time; fails after the seconds of real time.
	/// </summary>
	public string Until(Func<bool> done, double seconds = 20)
	{
		int start = m_Output.GetStringBuilder().Length;
		Stopwatch watch = Stopwatch.StartNew();
		while (!done())
		{
			Assert.True(watch.Elapsed.TotalSeconds < seconds, "timed out; screen:\n" + Show());
			Commands.Frames(1);
			System.Threading.Thread.Sleep(1);
		}
		return m_Output.ToString().Substring(start);
	}

	public string Output { get { return m_Output.ToString(); } }

	public void Dispose()
	{
		Engine.Quit();
		Console.SetOut(m_Console);
		Assert.Empty(Engine.Errors);
	}
}

/// <summary>
/// The stand-in server on a free port of this machine.
/// </summary>
public sealed class Server : IDisposable
{
	private readonly WebApplication m_App;
	public readonly string Url;

	public Server(string interstitial = "DISABLE")
	{
		m_App = StandIn.StandInServer.Create(new[] { "--urls", "http://127.0.0.1:0", "--interstitial", interstitial });
		m_App.StartAsync().Wait();
		Url = m_App.Urls.First();
	}

	public void Dispose()
	{
		m_App.StopAsync().Wait();
	}
}
