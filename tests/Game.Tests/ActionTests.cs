// The operators' actions in a level, from the player's taps (CInput -> CControls -> CLevelTapSolver -> CCharDestGhost ->
// CCharActionManager, the panels' CGUIButtons -> CControlEvents): selecting an operator, moving him, shooting, reloading, a grenade, healing,
// looting, the knife.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class ActionTests
{
	// the screen point where `show` says a tap hits the character
	internal static string TapOn(string character)
	{
		// The match includes ": ", so Operator1 never picks up a longer name that starts the same.
		// A character missing from show leaves line null, and the next line throws.
		string line = Program.Show().Find(shown => shown.StartsWith("  " + character + ": "));
		// Keeps everything after the first "tap " of the shown line, so "... tap 512 384" gives
		// "tap 512 384".
		return "tap " + line.Substring(line.IndexOf("tap ") + 4);
	}

	// the screen point where a spot of the ground shows
	internal static string TapAt(Vector3 ground)
	{
		// Only x and y of the screen point are used. "{0:0}" rounds them to whole pixels, so 411.6
		// becomes 412.
		Vector3 spot = CCameraManager.GetStrategyCamera().GetCameraComponent().WorldToScreenPoint(ground);
		return string.Format(System.Globalization.CultureInfo.InvariantCulture, "tap {0:0} {1:0}", spot.x, spot.y);
	}

	// a tap on an operator selects him; a tap on the ground shows the way and its AP cost, a second tap there walks it
	[Fact]
	public void TapSelectsAnOperatorAndTwoTapsOnTheGroundMoveHim()
	{
		TestGame.Level();
		Program.Command(TapOn("Operator2"));
		Assert.Equal(1, CCharacterManager.GetActiveCharIdx());
		CCharacter marco = CCharacterManager.GetActiveChar();
		Vector3 start = marco.transform.position;

		// The first ground tap only places the ghost with its cost label, so the position must
		// still be the start. The second tap on the same point starts the walk.
		Program.Command("tap 700 300");
		Assert.Contains(Program.Show(), line => line.StartsWith("  _GUIHUD/GUICamera/Anchor/PlacementGhostLabel: [2BFF00]1 AP"));
		Assert.Equal(start, marco.transform.position);
		Program.Command("tap 700 300");
		Engine.RunSeconds(3.0f);
		Assert.True(Vector3.Distance(start, marco.transform.position) > 3.0f);
		Assert.Equal(1, marco.GetCharDataComponent().GetCurrAP());
		Assert.Equal(ECharStates.IDLE, marco.GetCurrState());
		// Engine.Exceptions holds what was thrown during the run frames; each test ends by
		// requiring it empty.
		Assert.Empty(Engine.Exceptions);
	}

	// a tap by a crate snaps the destination to its cover envelope (CCoverEnvSilhouette); the operator ends in cover
	[Fact]
	public void TwoTapsByACrateTakeCover()
	{
		TestGame.Level();
		string tap = TapAt(new Vector3(4.0f, 0.0f, 2.3f));
		Program.Command(tap);
		Engine.RunSeconds(0.5f);
		Program.Command(tap);
		Engine.RunSeconds(4.0f);
		CCharacter ian = CCharacterManager.GetActiveChar();
		Assert.NotNull(ian.GetMovementComponent().GetCurrCoverEnv());
		Assert.Equal(1, ian.GetCharDataComponent().GetCurrAP());
		Assert.Empty(Engine.Exceptions);
	}

	const string c_Panels = "_GUICharInteractPanel/Camera/Anchor/";

	// a tap on the operator selects him, a tap on the active one opens his panel; then its button
	static void UseFromPanel(string operatorName, string button)
	{
		// A tap on an operator who is not active only selects him, so his panel needs a second
		// tap. The active one opens it with one.
		if (CCharacterManager.GetActiveChar().name != operatorName)
		{
			Program.Command(TapOn(operatorName));
			Engine.RunSeconds(1.0f);
		}
		Program.Command(TapOn(operatorName));
		Engine.RunSeconds(1.0f);
		Program.Command("click " + c_Panels + "ActCharPanel/" + button);
	}

	// a tap on a visible enemy opens his panel with the chances to hit (CCombatMath); a basic shot costs one AP and one
	// round and hurts him or misses; the active operator's panel reloads: the magazine is full again for one AP
	[Fact]
	public void ShootTheTappedEnemyThenReload()
	{
		TestGame.Level();
		CCharacter ian = CCharacterManager.GetActiveChar();
		CCharacter enemy = GameObject.Find("_Characters/Terrorist1").GetComponent<CCharacter>();
		Program.Command(TapOn("Terrorist1"));
		Engine.RunSeconds(1.0f);
		List<string> screen = Program.Show();
		Assert.Equal(enemy, CCharacterManager.GetSelectedEnemy());
		float chance = CCombatMath.GetAbilityProb(EAbilities.BASIC_SHOT, ian, enemy);
		// The panel shows the chance as a whole percent, so 0.676 gives "68%".
		Assert.Contains("  " + c_Panels + "EnemyPanel/ButtonShoot/InfoText: " + Mathf.RoundToInt(chance * 100) + "%", screen);
		Assert.Contains(screen, line => line.StartsWith("  " + c_Panels + "EnemyPanel/ButtonAimedShot/InfoText: "));

		Program.Command("click " + c_Panels + "EnemyPanel/ButtonShoot");
		Engine.RunSeconds(6.0f);
		CCharWeaponManager weapon = ian.GetWeaponManagerComponent();
		Assert.Equal(1, ian.GetCharDataComponent().GetCurrAP());
		// One round spent from a full magazine of 30; the reload below brings it back to 30.
		Assert.Equal(29, weapon.GetAmmoCount());
		// The shot may hit or miss, so either lowered HP or a MISSED line passes.
		Assert.True(enemy.GetCharDataComponent().GetHP() < 100.0f || Program.Show().Exists(line => line.EndsWith(": MISSED")));

		Program.Command("key Escape");
		Engine.RunSeconds(1.0f);
		UseFromPanel("Operator1", "ButtonReload");
		Engine.RunSeconds(1.0f);
		Assert.Contains(Program.Show(), line => line.EndsWith(": RELOADING"));
		Engine.RunSeconds(3.0f);
		Assert.Equal(30, weapon.GetAmmoCount());
		// Two AP in all: one for the shot, one for the reload.
		Assert.Equal(0, ian.GetCharDataComponent().GetCurrAP());
		Assert.Empty(Engine.Exceptions);
	}

	// a frag grenade from the operator's panel: the spot within reach, the blast hurts who stands in it, one grenade less
	[Fact]
	public void FragGrenadeThrownAtTheTappedSpotHurtsWhoIsInTheBlast()
	{
		TestGame.Level();
		CCharacter ian = CCharacterManager.GetActiveChar();
		CInvItemDef frag = CArmory.GetItemForName("FragGrenade");
		int grenades = ian.GetInventoryComponent().GetItemCount(frag);
		Assert.True(grenades > 0);
		CCharacter enemy = GameObject.Find("_Characters/Terrorist1").GetComponent<CCharacter>();
		string spot = TapOn("Terrorist1").Replace("tap ", string.Empty);
		// The enemy's two screen coordinates, used to aim the throw a few pixels beside him.
		float[] point = System.Array.ConvertAll(spot.Split(' '), float.Parse);

		UseFromPanel("Operator1", "ButtonFragGrenade");
		Engine.RunSeconds(1.0f);
		// beside the enemy, on the ground (a tap on him would select him)
		Program.Command("tap " + (point[0] - 18) + " " + (point[1] - 17));
		Engine.RunSeconds(6.0f);
		Assert.True(enemy.GetCharDataComponent().GetHP() < 100.0f);
		Assert.Equal(grenades - 1, ian.GetInventoryComponent().GetItemCount(frag));
		Assert.Equal(1, ian.GetCharDataComponent().GetCurrAP());
		Assert.Empty(Engine.Exceptions);
	}

	// the operator's panel offers what his surroundings allow: an injured operator beside him is healed with his
	// medkit; the loot box beside him gives credits (counted for the mission's end)
	[Fact]
	public void HealTheInjuredOperatorAndLootTheBoxBeside()
	{
		TestGame.Level();
		CCharacter ian = CCharacterManager.GetActiveChar();
		CCharacter marco = CCharacterManager.GetCharForIdx(1);
		// HP 50 leaves room for the heal; the check below only needs HP to rise above 50.
		marco.GetCharDataComponent().SetHP(50);
		CInvItemDef medkit = CArmory.GetItemForName("Medkit");
		int medkits = ian.GetInventoryComponent().GetItemCount(medkit);
		UseFromPanel("Operator1", "ButtonHeal");
		Engine.RunSeconds(9.0f);
		Assert.True(marco.GetCharDataComponent().GetHP() > 50.0f);
		Assert.Equal(medkits - 1, ian.GetInventoryComponent().GetItemCount(medkit));

		UseFromPanel("Operator1", "ButtonLoot");
		Engine.RunSeconds(6.0f);
		Assert.True(GameObject.Find("_Gameplay/LootBox1").GetComponent<CLootBox>().GetLooted());
		Assert.Contains(Program.Show(), line => line.Contains(": CREDITS FOUND: "));
		Assert.True(CStats.GetCreditsAcquiredInLvl() > 0);
		Assert.Equal(0, ian.GetCharDataComponent().GetCurrAP());
		Assert.Empty(Engine.Exceptions);
	}

	// the operators are selected by key (CInput: Alpha1..4) and by their HUD buttons; one without AP is not, and says so; NEXT skips him
	[Fact]
	public void KeysAndHUDButtonsSelectOperatorsThatHaveAP()
	{
		TestGame.Level();
		// Keys count from 1 and indices from 0. Alpha2 selects index 1, and the HUD's Char3
		// selects index 2.
		Program.Command("key Alpha2");
		Engine.RunSeconds(1.0f);
		Assert.Equal(1, CCharacterManager.GetActiveCharIdx());
		Program.Command("click _GUIHUD/GUICamera/Anchor/Panel HUD/Anchor BL/ActiveCharHUD/Char3 New");
		Engine.RunSeconds(1.0f);
		Assert.Equal(2, CCharacterManager.GetActiveCharIdx());
		Assert.Contains("  _GUIFloatNames/GUIFNamesCamera/Anchor/FloatName3/Label: [ffff00]STANLEY", Program.Show());

		// Operator4 is index 3. With no AP, a tap on him leaves index 2 active and shows NO AP
		// LEFT. NEXT from 2 then skips 3 and wraps to 0.
		CCharacterManager.GetCharForIdx(3).GetCharDataComponent().SetAP(0);
		Program.Command(TapOn("Operator4"));
		Engine.RunSeconds(0.5f);
		Assert.Equal(2, CCharacterManager.GetActiveCharIdx());
		Assert.Contains(Program.Show(), line => line.EndsWith(": NO AP LEFT"));
		Program.Command("click _GUIHUD/GUICamera/Anchor/Panel HUD/Anchor BL/ButtonNextChar");
		Engine.RunSeconds(1.0f);
		Assert.Equal(0, CCharacterManager.GetActiveCharIdx());
		Assert.Empty(Engine.Exceptions);
	}

	// Derek walks up to the guard by the crates; next to him the enemy panel offers the knife, whose stab kills
	[Fact]
	public void NextToAnEnemyTheKnifeKills()
	{
		TestGame.Level();
		Program.Command("key Alpha4");
		Engine.RunSeconds(1.0f);
		string tap = TapAt(new Vector3(6.0f, 0.0f, 2.0f));
		Program.Command(tap);
		Program.Command(tap);
		Engine.RunSeconds(4.0f);
		Program.Command(TapOn("Terrorist3"));
		Engine.RunSeconds(1.0f);
		Assert.Contains(Program.Show(), line => line.StartsWith("  " + c_Panels + "EnemyPanel/ButtonKnife/InfoText: "));
		Program.Command("click " + c_Panels + "EnemyPanel/ButtonKnife");
		Engine.RunSeconds(6.0f);
		Assert.Equal(ECharStates.DEAD, GameObject.Find("_Characters/Terrorist3").GetComponent<CCharacter>().GetCurrState());
		Assert.Equal(0, CCharacterManager.GetCharForIdx(3).GetCharDataComponent().GetCurrAP());
		Assert.Empty(Engine.Exceptions);
	}

	// Marco's flashbang shakes the guard within its blast and not the one beyond it (CAreaDamage); a shaken target is no
	// harder to hit (only a shaken shooter aims worse); Marco's smoke between Ian and that other guard lowers Ian's chance
	// to hit him (CTools.IsSmokeBetweenChars, CCombatMath)
	[Fact]
	public void FlashbangShakesWhoIsInTheBlastAndSmokeLowersTheChanceToHit()
	{
		TestGame.Level(null, "1 FlashBang", "1 SmokeGrenade");
		CCharacter ian = CCharacterManager.GetActiveChar();
		CCharacter near = GameObject.Find("_Characters/Terrorist1").GetComponent<CCharacter>();
		CCharacter beyond = GameObject.Find("_Characters/Terrorist2").GetComponent<CCharacter>();
		// Both chances are taken before the flashbang and the smoke, as the baselines the later
		// checks compare with.
		float chance = CCombatMath.GetAbilityProb(EAbilities.BASIC_SHOT, ian, beyond);
		float chanceNear = CCombatMath.GetAbilityProb(EAbilities.BASIC_SHOT, ian, near);

		UseFromPanel("Operator2", "ButtonFlashBang");
		Engine.RunSeconds(1.0f);
		Program.Command(TapAt(new Vector3(-1.0f, 0.0f, 9.0f)));
		Engine.RunSeconds(6.0f);
		Assert.True(near.GetStateManagerComponent().IsShaken());
		Assert.False(beyond.GetStateManagerComponent().IsShaken());
		Assert.Equal(100.0f, near.GetCharDataComponent().GetHP());
		// Equal to the earlier chance: being shaken leaves the target's chance to be hit
		// unchanged.
		Assert.Equal(chanceNear, CCombatMath.GetAbilityProb(EAbilities.BASIC_SHOT, ian, near));

		UseFromPanel("Operator2", "ButtonSmokeGrenade");
		Engine.RunSeconds(1.0f);
		Program.Command(TapAt(new Vector3(1.5f, 0.0f, 5.0f)));
		Engine.RunSeconds(6.0f);
		Assert.True(CCombatMath.GetAbilityProb(EAbilities.BASIC_SHOT, ian, beyond) < chance);
		CCharInventory marco = CCharacterManager.GetCharForIdx(1).GetInventoryComponent();
		// With one of each given to TestGame.Level, a sum of 0 means both grenades were thrown.
		Assert.Equal(0, marco.GetItemCount(CArmory.GetItemForName("FlashBang")) + marco.GetItemCount(CArmory.GetItemForName("SmokeGrenade")));
		Assert.Empty(Engine.Exceptions);
	}

	// Marco lays a remote mine and walks off; his next turn he sets it off: mine and explosives are gone, Ian who
	// stayed beside it is hurt
	[Fact]
	public void ARemoteMineGoesOffWhenItsLayerDetonatesIt()
	{
		TestGame.Level(null, "1 RemoteCtrlExplosives");
		UseFromPanel("Operator2", "ButtonRemoteMine");
		Engine.RunSeconds(4.0f);
		Assert.NotNull(GameObject.Find("RemoteMine"));
		// Marco walks off before the turn ends, so his HP must still be 100 when the mine goes
		// off.
		string away = TapAt(new Vector3(3.0f, 0.0f, -4.0f));
		Program.Command(away);
		Engine.RunSeconds(0.5f);
		Program.Command(away);
		Engine.RunSeconds(4.0f);
		Program.Command("click _GUIHUD/GUICamera/Anchor/EndTurn/ButtonEndTurn");
		TurnTests.WaitForPlayersTurn();
		Engine.RunSeconds(3.0f);
		CCharacter ian = CCharacterManager.GetCharForIdx(0);
		// HP is read after the enemies' turn, so only the blast can bring it below this value.
		float hp = ian.GetCharDataComponent().GetHP();

		UseFromPanel("Operator2", "ButtonDetonate");
		Engine.RunSeconds(3.0f);
		Assert.Null(GameObject.Find("RemoteMine"));
		Assert.True(ian.GetCharDataComponent().GetHP() < hp);   // beside the mine
		Assert.Equal(100.0f, CCharacterManager.GetCharForIdx(1).GetCharDataComponent().GetHP());
		Assert.Equal(0, CCharacterManager.GetCharForIdx(1).GetInventoryComponent().GetItemCount(CArmory.GetItemForName("RemoteCtrlExplosives")));
		Assert.Empty(Engine.Exceptions);
	}

	// an operator shot down is incapacitated; Marco's morphine gets him back on his feet
	[Fact]
	public void MorphineRevivesAnIncapacitatedOperator()
	{
		TestGame.Level(null, "1 Morphine");
		CCharacter ian = CCharacterManager.GetActiveChar();
		// A hit of 300 takes Ian down, and the state expected is INCAPACITATED, not DEAD.
		ian.Hit(300, null, Vector3.forward);
		Engine.RunSeconds(2.0f);
		Assert.Equal(ECharStates.INCAPACITATED, ian.GetCurrState());

		UseFromPanel("Operator2", "ButtonRevive");
		Engine.RunSeconds(12.0f);
		Assert.Equal(ECharStates.IDLE, ian.GetCurrState());
		Assert.True(ian.GetCharDataComponent().GetHP() > 0.0f);
		Assert.Equal(0, CCharacterManager.GetCharForIdx(1).GetInventoryComponent().GetItemCount(CArmory.GetItemForName("Morphine")));
		Assert.Empty(Engine.Exceptions);
	}

	// the silencer goes on and off Ian's rifle for no AP; extra cover costs one
	[Fact]
	public void SilencerOnAndOffThenExtraCover()
	{
		TestGame.Level();
		CCharacter ian = CCharacterManager.GetActiveChar();
		UseFromPanel("Operator1", "ButtonSilencerOn");
		Engine.RunSeconds(3.0f);
		Assert.True(ian.GetWeaponManagerComponent().HasSilencerAttached());
		UseFromPanel("Operator1", "ButtonSilencerOff");
		Engine.RunSeconds(3.0f);
		Assert.False(ian.GetWeaponManagerComponent().HasSilencerAttached());
		// Both silencer actions were free, so Ian still has 2 AP here; the cover then leaves 1.
		Assert.Equal(2, ian.GetCharDataComponent().GetCurrAP());

		UseFromPanel("Operator1", "ButtonCover");
		Engine.RunSeconds(3.0f);
		Assert.Equal(ESpecialStates.EXTRA_COVER, ian.GetStateManagerComponent().GetCurrentSpecialState());
		Assert.Equal(1, ian.GetCharDataComponent().GetCurrAP());
		Assert.Empty(Engine.Exceptions);
	}
}
