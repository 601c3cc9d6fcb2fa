/*
 * Tests spending skill points in the hub's skill window for the saved hero, who starts with 3
 * points. A raised skill and its equipped slot must come back after a save and a continue.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SkillTreeTests
{
	/// <summary>
	/// Taps a 10-pixel square just right of the skill's button, where its plus button sits.
	/// </summary>
	static void Raise(Play play, string skill) { Rect r = Play.RectOf(skill); play.TapRect(new Rect(r.x + r.width, r.y, 10, 10)); }

	[Fact]
	public void SkillPointsRaiseASkillWithinTheRulesAndItStaysEquippedAfterASave()
	{
		Play play = Play.Continue().TapObject("SkillButton");
		Assert.True(play.Shows("Skill points: 3"));
		Assert.True(play.Shows("0/5"));
		// Six plus buttons show while points remain; none are left once all three are spent.
		Assert.Equal(6, GUI.drawn.Count(c => c.text == "texButtonPlus"));
		Raise(play, "multishot");
		Raise(play, "multishot");
		Assert.True(play.Shows("2/5") && play.Shows("Skill points: 1"));
		Raise(play, "bash");
		Assert.True(play.Shows("Skill points: 0"));
		Assert.DoesNotContain("texButtonPlus", play.Screen());
		// Tapping a skill and then an empty slot equips it there.
		play.TapRect(Play.RectOf("multishot")).TapRect(Play.RectOf("texSlotEmpty"));
		Assert.True(play.Shows("multishot_button"));
		play.Run("press texBtClose");
		Assert.False(play.Shows("Skill points: 0"));

		Engine.SendToAll("OnApplicationPause", true);
		play = Play.Continue(keep: true).TapObject("SkillButton");
		Assert.True(play.Shows("2/5") && play.Shows("multishot_button"));
	}
}
