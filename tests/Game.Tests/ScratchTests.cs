using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Xunit.Abstractions;

public class ScratchTests
{
	readonly ITestOutputHelper o;
	public ScratchTests(ITestOutputHelper o) { this.o = o; }
	void St(string w)
	{
		object inp = typeof(CInput).GetField("s_Instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		string s = w;
		foreach (FieldInfo f in typeof(CInput).GetFields(BindingFlags.NonPublic | BindingFlags.Instance)) if (f.Name.Contains("Disabled") || f.Name.Contains("Enabled")) s += " " + f.Name + "=" + f.GetValue(inp);
		o.WriteLine(s + " act " + CCharacterManager.GetActiveCharIdx() + " focus " + CCameraManager.IsCameraFocusing() + " ts " + Time.timeScale + " turn " + CTurnManager.GetCurrState() + " " + string.Join("|", Program.Show().FindAll(l => l.Contains("Operator2") || l.Contains("Ghost"))));
	}
	void Tap(string t) { Program.Command(t); Engine.RunSeconds(1.0f); Program.Command(t); Engine.RunSeconds(5.0f); }

	[Fact]
	public void Lock()
	{
		TestGame.Level(null, "1 RemoteCtrlExplosives");
		Program.Command("key Alpha2"); Engine.RunSeconds(1.0f);
		Program.Command("tap 628 354"); Engine.RunSeconds(1.0f);
		Program.Command("click _GUICharInteractPanel/Camera/Anchor/ActCharPanel/ButtonRemoteMine"); Engine.RunSeconds(4.0f);
		St("laid");
		Tap("tap 640 520"); St("far1");
		Tap("tap 600 420"); St("far2");
		Tap("tap 610 390"); St("moved");
		Program.Command("click _GUIHUD/GUICamera/Anchor/EndTurn/ButtonEndTurn"); Engine.RunSeconds(1.0f);
		St("endturn");
	}
}
